// Stand-in for DunGen: the dungeon flow asset, and one empty type for each namespace the plugin names.
namespace DunGen.Graph
{
    public class DungeonFlow : UnityEngine.ScriptableObject { }
}

namespace DunGen
{
    public class Dungeon { }
}

namespace DunGen.Adapters
{
    public class BaseAdapter { }
}

namespace DunGen.Tiles
{
    public class TileSet { }
}

namespace DunGen.Generation
{
    public class GenerationStatus { }
}

namespace DunGen.Pooling
{
    public class TilePool { }
}
