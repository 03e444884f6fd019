// Stand-in for the game's ItemGroup asset, with the one field the plugin reads.
public class ItemGroup : UnityEngine.ScriptableObject
{
    public string itemSpawnTypeName;
}
