// Stand-in for LethalLevelLoader: the interior it is given, and a list of what was registered.
using System.Collections.Generic;
using DunGen.Graph;
using UnityEngine;

namespace LethalLevelLoader
{
    public class ExtendedDungeonFlow : ScriptableObject
    {
        public DungeonFlow dungeonFlow;
        public AudioClip dungeonFirstTimeAudio;
        public string dungeonDisplayName;
        public List<StringWithRarity> manualContentSourceNameReferenceList = new List<StringWithRarity>();
        public List<StringWithRarity> manualPlanetNameReferenceList = new List<StringWithRarity>();
        public List<Vector2WithRarity> dynamicRoutePricesList = new List<Vector2WithRarity>();
    }

    public class StringWithRarity
    {
        public string Name;
        public int Rarity;

        public StringWithRarity(string name, int rarity)
        {
            Name = name;
            Rarity = rarity;
        }
    }

    public class Vector2WithRarity
    {
        public Vector2 Range;
        public int Rarity;

        public Vector2WithRarity(Vector2 range, int rarity)
        {
            Range = range;
            Rarity = rarity;
        }
    }

    public static class PatchedContent
    {
        public static List<ExtendedDungeonFlow> ExtendedDungeonFlows = new List<ExtendedDungeonFlow>();

        /// <summary>
        /// Registration here only appends to the public list that the tests and example read back.
        /// </summary>
        public static void RegisterExtendedDungeonFlow(ExtendedDungeonFlow extendedDungeonFlow) => ExtendedDungeonFlows.Add(extendedDungeonFlow);
    }
}
