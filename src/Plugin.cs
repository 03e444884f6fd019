/*
 * Loads a stronghold flow, a mansion flow and a cave audio clip from an asset bundle beside the
 * plugin DLL. Each flow is wrapped in a LethalLevelLoader extended dungeon flow, and each reads
 * its own rarity and moon-list settings to decide where it can spawn. Harmony patches are applied
 * before both flows are registered. The shared configMoons field is rebound for the mansion only
 * after the stronghold's value has been read, so the two sections must keep that order. A prefix
 * on Equals makes ItemGroup instances compare by itemSpawnTypeName.
 */
using BepInEx;
using BepInEx.Configuration;
using System.IO;
using System.Reflection;
using System;
using System.Collections.Generic;
using DunGen.Graph;
using UnityEngine;
using LethalLevelLoader;
using DunGen;
using DunGen.Adapters;
using DunGen.Tiles;
using DunGen.Generation;
using DunGen.Pooling;
using HarmonyLib;

namespace MCStronghold
{
    /// <summary>
    /// The target type is UnityEngine.Object, so this prefix runs on every Unity object's Equals
    /// call, not only on ItemGroup.
    /// </summary>
    [HarmonyPatch(typeof(UnityEngine.Object))]
    internal class ItemGroupPatch
    {
        [HarmonyPatch(nameof(ItemGroup.Equals))]
        [HarmonyPrefix]
        public static bool FixItemGroupEquals(ref bool __result, object __instance, object other)
        {
            // Unity's != null also counts a destroyed object as null; a non-ItemGroup instance
            // falls through to the original method.
            if (__instance is ItemGroup a && a != null)
            {
                if (other is ItemGroup b && b != null)
                {
                    // Two distinct ItemGroup assets with the same itemSpawnTypeName compare equal,
                    // and returning false skips the original Equals.
                    __result = a.itemSpawnTypeName == b.itemSpawnTypeName;
                    return false;
                }
            }

            // Returning true runs the original Equals, for example when other is null, destroyed,
            // or not an ItemGroup.
            return true;
        }
    }

    [BepInPlugin(PluginInfo.PLUGIN_GUID, PluginInfo.PLUGIN_NAME, PluginInfo.PLUGIN_VERSION)]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// PatchAll at the end of Awake applies every HarmonyPatch class in this assembly under
        /// this id.
        /// </summary>
        private Harmony harmony = new Harmony("stronghold");

        private ConfigEntry<int> configStrongholdRarity;
        private ConfigEntry<int> configMansionRarity;
        /// <summary>
        /// One field serves both dungeons: it is bound to StrongholdMoonsList and then rebound to
        /// MansionMoonsList.
        /// </summary>
        private ConfigEntry<string> configMoons;

        void Awake()
        {
            string sAssemblyLocation = Assembly.GetExecutingAssembly().Location;
            // The bundle file named mcstronghold must sit in the same folder as the plugin
            // assembly; the asset paths below must match the paths stored in that bundle.
            AssetBundle assetBundle = AssetBundle.LoadFromFile(Path.Combine(Path.GetDirectoryName(sAssemblyLocation), "mcstronghold"));
            DungeonFlow df = assetBundle.LoadAsset<DungeonFlow>("Assets/Mods/MCStronghold/data/Stronghold/StrongholdDungeonFlow.asset");
            DungeonFlow df2 = assetBundle.LoadAsset<DungeonFlow>("Assets/Mods/MCStronghold/data/Mansion/MansionFlow.asset");
            // One clip serves as the first-time audio for both dungeons.
            AudioClip ac = assetBundle.LoadAsset<AudioClip>("Assets/Mods/MCStronghold/snd/cave1.ogg");

            ExtendedDungeonFlow extendedDungeonFlowStronghold = ScriptableObject.CreateInstance<ExtendedDungeonFlow>();
            extendedDungeonFlowStronghold.dungeonFlow = df;
            extendedDungeonFlowStronghold.dungeonFirstTimeAudio = ac;
            extendedDungeonFlowStronghold.dungeonDisplayName = "Minecraft Stronghold";

            ExtendedDungeonFlow extendedDungeonFlowMansion = ScriptableObject.CreateInstance<ExtendedDungeonFlow>();
            extendedDungeonFlowMansion.dungeonFlow = df2;
            extendedDungeonFlowMansion.dungeonFirstTimeAudio = ac;
            extendedDungeonFlowMansion.dungeonDisplayName = "Minecraft Woodland Mansion";

            // Bind returns the value already stored in the config file, or creates the entry with
            // a default of 300.
            configStrongholdRarity = Config.Bind("General", "StrongholdRarity", 300, new ConfigDescription("Higher values increases the chance of spawning. Vanillas' main dungeons use a value of 300.", null));
            configMoons = Config.Bind("General", "StrongholdMoonsList", "all", new ConfigDescription("The moon(s) that the stronghold can spawn on, in the form of a comma " +
                "separated list of selectable level names and optionally a weight value by using an '@' and weight value after it (e.g. \"Titan@300,Dine,Rend@10\")\n" +
                        "The name matching is lenient and should pick it up if you use the terminal name or internal mod name. If no rarity is specified, the Rarity parameter is used.\n" +
                        "The following strings: \"all\", \"vanilla\", \"modded\", \"paid\", \"free\" are dynamic presets which add the dungeon to that specified group (string must only contain one of these, or a manual moon name list).\n", null));

            // Lowercasing applies only to matching the preset words; a manual list is split from
            // the original-case value.
            string v = configMoons.Value.ToLower();
            if (v == "all")
            {
                // The all preset adds both content sources, "Lethal Company" and "Custom", each
                // with the configured rarity.
                extendedDungeonFlowStronghold.manualContentSourceNameReferenceList.Add(new StringWithRarity("Lethal Company", configStrongholdRarity.Value));
                extendedDungeonFlowStronghold.manualContentSourceNameReferenceList.Add(new StringWithRarity("Custom", configStrongholdRarity.Value));
            }
            else if (v == "vanilla")
            {
                extendedDungeonFlowStronghold.manualContentSourceNameReferenceList.Add(new StringWithRarity("Lethal Company", configStrongholdRarity.Value));
            }
            else if (v == "modded")
            {
                extendedDungeonFlowStronghold.manualContentSourceNameReferenceList.Add(new StringWithRarity("Custom", configStrongholdRarity.Value));
            }
            else if (v == "paid")
            {
                // The paid preset matches moons whose route price falls in 1 to 9999; the free
                // preset below matches a price range of 0 to 0.
                extendedDungeonFlowStronghold.dynamicRoutePricesList.Add(new Vector2WithRarity(new Vector2(1, 9999), configStrongholdRarity.Value));
            }
            else if (v == "free")
            {
                extendedDungeonFlowStronghold.dynamicRoutePricesList.Add(new Vector2WithRarity(new Vector2(0, 0), configStrongholdRarity.Value));
            }
            else
            {
                // Example: "Titan@300,Dine,Rend@10" yields ("Titan",300), ("Dine",
                // StrongholdRarity) and ("Rend",10).
                string[] parts = configMoons.Value.Split(',', StringSplitOptions.RemoveEmptyEntries);

                List<StringWithRarity> planetOverride = new List<StringWithRarity>();

                for (int i = 0; i < parts.Length; i++)
                {
                    string[] parts2 = parts[i].Split('@', StringSplitOptions.RemoveEmptyEntries);

                    // An entry with more than one weight, such as "A@1@2", is dropped.
                    if (parts2.Length > 2)
                    {
                        continue;
                    }

                    if (parts2.Length == 1)
                    {
                        // An entry with no weight gets the configured stronghold rarity.
                        planetOverride.Add(new StringWithRarity(parts[i], configStrongholdRarity.Value));
                        continue;
                    }

                    // An entry whose weight is not an integer, such as "Rend@x", is skipped.
                    if (int.TryParse(parts2[1], out int result))
                    {
                        planetOverride.Add(new StringWithRarity(parts2[0], result));
                        continue;
                    }
                }

                // The parsed list replaces any existing planet list instead of adding to it.
                extendedDungeonFlowStronghold.manualPlanetNameReferenceList = planetOverride;
            }



            // The mansion section repeats the stronghold logic with its own keys and rarity.
            configMansionRarity = Config.Bind("General", "MansionRarity", 300, new ConfigDescription("Higher values increases the chance of spawning. Vanillas' main dungeons use a value of 300.", null));
            configMoons = Config.Bind("General", "MansionMoonsList", "all", new ConfigDescription("The moon(s) that the Mansion can spawn on, in the form of a comma " +
                "separated list of selectable level names and optionally a weight value by using an '@' and weight value after it (e.g. \"Titan@300,Dine,Rend@10\")\n" +
                        "The name matching is lenient and should pick it up if you use the terminal name or internal mod name. If no rarity is specified, the Rarity parameter is used.\n" +
                        "The following strings: \"all\", \"vanilla\", \"modded\", \"paid\", \"free\" are dynamic presets which add the dungeon to that specified group (string must only contain one of these, or a manual moon name list).\n", null));

            // configMoons now holds the MansionMoonsList entry, so this reads the mansion's
            // setting.
            v = configMoons.Value.ToLower();
            if (v == "all")
            {
                extendedDungeonFlowMansion.manualContentSourceNameReferenceList.Add(new StringWithRarity("Lethal Company", configMansionRarity.Value));
                extendedDungeonFlowMansion.manualContentSourceNameReferenceList.Add(new StringWithRarity("Custom", configMansionRarity.Value));
            }
            else if (v == "vanilla")
            {
                extendedDungeonFlowMansion.manualContentSourceNameReferenceList.Add(new StringWithRarity("Lethal Company", configMansionRarity.Value));
            }
            else if (v == "modded")
            {
                extendedDungeonFlowMansion.manualContentSourceNameReferenceList.Add(new StringWithRarity("Custom", configMansionRarity.Value));
            }
            else if (v == "paid")
            {
                extendedDungeonFlowMansion.dynamicRoutePricesList.Add(new Vector2WithRarity(new Vector2(1, 9999), configMansionRarity.Value));
            }
            else if (v == "free")
            {
                extendedDungeonFlowMansion.dynamicRoutePricesList.Add(new Vector2WithRarity(new Vector2(0, 0), configMansionRarity.Value));
            }
            else
            {
                string[] parts = configMoons.Value.Split(',', StringSplitOptions.RemoveEmptyEntries);

                List<StringWithRarity> planetOverride = new List<StringWithRarity>();

                for (int i = 0; i < parts.Length; i++)
                {
                    string[] parts2 = parts[i].Split('@', StringSplitOptions.RemoveEmptyEntries);

                    if (parts2.Length > 2)
                    {
                        continue;
                    }

                    if (parts2.Length == 1)
                    {
                        planetOverride.Add(new StringWithRarity(parts[i], configMansionRarity.Value));
                        continue;
                    }

                    if (int.TryParse(parts2[1], out int result))
                    {
                        planetOverride.Add(new StringWithRarity(parts2[0], result));
                        continue;
                    }
                }

                extendedDungeonFlowMansion.manualPlanetNameReferenceList = planetOverride;
            }

            // Patches are applied before the flows are registered below.
            harmony.PatchAll();

       
            // Each flow is handed to LethalLevelLoader, which then decides where it spawns from
            // the lists filled above.
            PatchedContent.RegisterExtendedDungeonFlow(extendedDungeonFlowStronghold);
            PatchedContent.RegisterExtendedDungeonFlow(extendedDungeonFlowMansion);

            Logger.LogInfo($"Plugin {PluginInfo.PLUGIN_GUID} is loaded!");
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The runtime recognises this attribute by its name and namespace; each use names one assembly
    /// whose non-public members this assembly may access.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal sealed class IgnoresAccessChecksToAttribute : Attribute
    {
        /// <summary>
        /// The constructor stores nothing because only the attribute's presence and argument in
        /// metadata matter.
        /// </summary>
        public IgnoresAccessChecksToAttribute(string assemblyName) { }
    }
}
