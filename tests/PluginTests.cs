/*
 * Runs the plugin's Awake against a settings file written just beforehand and checks what it
 * registered: both interiors from the bundle with their defaults, the stronghold's preset words
 * and manual moon list, the mansion's own settings and their write-back, and the ItemGroup
 * equality patch. Load resets the file and the registration list before every run, so each test
 * sees only the two flows its own Awake added, stronghold first and mansion second.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LethalLevelLoader;
using MCStronghold;
using Xunit;

// PatchedContent's list and the settings file are shared: the tests that load the plugin run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PluginTests
{
    /// <summary>
    /// Must match the path the BaseUnityPlugin stub builds from the plugin's GUID, or the settings
    /// written here would never be read.
    /// </summary>
    private const string ConfigPath = "BepInEx/config/MCStronghold.cfg";

    // Writes the settings file (none when null), then creates the plugin and runs its Awake as the host does.
    private static List<ExtendedDungeonFlow> Load(string settings)
    {
        // File.Delete and File.WriteAllText both throw when the folder is missing, so it is
        // created first.
        Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
        // Removes the file a previous run's Bind calls saved, so a null setting really starts from
        // defaults.
        File.Delete(ConfigPath);
        if (settings != null)
        {
            // The header puts the given lines in the General section, where the assertions below
            // expect the plugin to read them.
            File.WriteAllText(ConfigPath, "[General]\n" + settings);
        }
        // The static list keeps growing across runs, and each Awake adds two flows, so it is
        // emptied before every load.
        PatchedContent.ExtendedDungeonFlows.Clear();
        // Creating the Plugin opens the settings file in the BaseUnityPlugin constructor, so the
        // file must be written before this line; Awake is non-public and is reached through
        // reflection.
        typeof(Plugin).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new Plugin(), null);
        return PatchedContent.ExtendedDungeonFlows;
    }

    /// <summary>
    /// Formats each entry as Name@Rarity, joined by commas, for example "Lethal
    /// Company@300,Custom@300".
    /// </summary>
    private static string Names(List<StringWithRarity> list) => string.Join(",", list.Select(s => $"{s.Name}@{s.Rarity}"));

    [Fact]
    public void AwakeRegistersBothInteriorsFromTheBundle()
    {
        // With no settings file, both interiors fall back to rarity 300 for both content sources.
        List<ExtendedDungeonFlow> flows = Load(null);

        Assert.Equal(new[] { "Minecraft Stronghold", "Minecraft Woodland Mansion" }, flows.Select(f => f.dungeonDisplayName));
        Assert.Equal(new[] { "StrongholdDungeonFlow", "MansionFlow" }, flows.Select(f => f.dungeonFlow.name));
        Assert.All(flows, f => Assert.Equal("cave1", f.dungeonFirstTimeAudio.name));
        Assert.All(flows, f => Assert.Equal("Lethal Company@300,Custom@300", Names(f.manualContentSourceNameReferenceList)));
    }

    [Theory]
    [InlineData("Vanilla", "Lethal Company@5", "")]
    [InlineData("modded", "Custom@5", "")]
    [InlineData("PAID", "", "1-9999@5")]
    [InlineData("free", "", "0-0@5")]
    public void StrongholdPresetsMatchAnyCaseAtTheSetRarity(string preset, string contentSources, string routePrices)
    {
        // Preset words match in any case: "Vanilla" gives Lethal Company, "modded" gives Custom,
        // "PAID" a route price range of 1 to 9999, and "free" 0 to 0, each at the set rarity 5.
        ExtendedDungeonFlow stronghold = Load($"StrongholdRarity = 5\nStrongholdMoonsList = {preset}\n")[0];

        Assert.Equal(contentSources, Names(stronghold.manualContentSourceNameReferenceList));
        Assert.Equal(routePrices, string.Join(",", stronghold.dynamicRoutePricesList.Select(p => $"{p.Range.x}-{p.Range.y}@{p.Rarity}")));
        Assert.Empty(stronghold.manualPlanetNameReferenceList);
    }

    [Fact]
    public void StrongholdManualListKeepsWellFormedMoonsOnly()
    {
        // Traced: "Titan@250" keeps its own rarity, "Dine" takes StrongholdRarity 7, and the empty
        // entry, "Rend@x" with a non-numeric rarity and "a@b@c" with two @ signs are all dropped.
        ExtendedDungeonFlow stronghold = Load("StrongholdRarity = 7\nStrongholdMoonsList = Titan@250,,Dine,Rend@x,a@b@c\n")[0];

        Assert.Equal("Titan@250,Dine@7", Names(stronghold.manualPlanetNameReferenceList));
        Assert.Empty(stronghold.manualContentSourceNameReferenceList);
    }

    [Fact]
    public void MansionSettingsChangeTheMansionAloneAndStayInTheFile()
    {
        List<ExtendedDungeonFlow> flows = Load("MansionRarity = 42\nMansionMoonsList = Paid\n");

        // The mansion settings leave flows[0], the stronghold, at its defaults.
        Assert.Equal("Lethal Company@300,Custom@300", Names(flows[0].manualContentSourceNameReferenceList));
        Assert.Empty(flows[1].manualContentSourceNameReferenceList);
        Assert.Equal(new[] { 42 }, flows[1].dynamicRoutePricesList.Select(p => p.Rarity));
        // Each Bind rewrites the file with every value bound so far, so both the loaded mansion
        // values and the stronghold default appear.
        string file = File.ReadAllText(ConfigPath);
        Assert.Contains("MansionRarity = 42", file);
        Assert.Contains("MansionMoonsList = Paid", file);
        Assert.Contains("StrongholdRarity = 300", file);
    }

    [Fact]
    public void AfterAwakeItemGroupsCompareBySpawnTypeName()
    {
        // Awake runs first so that its patch of Equals is in place before the comparisons.
        Load(null);
        ItemGroup small = new ItemGroup { itemSpawnTypeName = "Small" };
        UnityEngine.AudioClip clip = new UnityEngine.AudioClip();

        Assert.True(small.Equals(new ItemGroup { itemSpawnTypeName = "Small" }));
        Assert.False(small.Equals(new ItemGroup { itemSpawnTypeName = "Big" }));
        // Anything that is not an ItemGroup on either side runs the original reference equality.
        Assert.False(small.Equals(clip));
        // The same clip still equals itself through reference equality.
        Assert.True(clip.Equals(clip));
    }
}
