// Example host doing BepInEx's part: creates the plugin, calls its Awake as Unity would, and
// prints what the stand-in LethalLevelLoader received.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LethalLevelLoader;

MCStronghold.Plugin plugin = new MCStronghold.Plugin();
typeof(MCStronghold.Plugin).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(plugin, null);

static string List(IEnumerable<StringWithRarity> list) => string.Join(", ", list.Select(s => $"{s.Name} {s.Rarity}"));

foreach (ExtendedDungeonFlow flow in PatchedContent.ExtendedDungeonFlows)
{
    Console.WriteLine($"{flow.dungeonDisplayName}: flow {flow.dungeonFlow.name}, audio {flow.dungeonFirstTimeAudio.name}");
    Console.WriteLine($"  content sources: {List(flow.manualContentSourceNameReferenceList)}");
    Console.WriteLine($"  moons: {List(flow.manualPlanetNameReferenceList)}");
    Console.WriteLine($"  route prices: {string.Join(", ", flow.dynamicRoutePricesList.Select(p => $"{p.Range.x} to {p.Range.y} {p.Rarity}"))}");
}

// Compares item groups as the game does when it places scrap.
ItemGroup small = new ItemGroup { itemSpawnTypeName = "Small" };
ItemGroup otherSmall = new ItemGroup { itemSpawnTypeName = "Small" };
ItemGroup big = new ItemGroup { itemSpawnTypeName = "Big" };
Console.WriteLine($"Item groups Small and Small equal: {small.Equals(otherSmall)}; Small and Big equal: {small.Equals(big)}");
