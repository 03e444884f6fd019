// Stand-in for the Unity engine: only the members that the plugin, the example and the tests use.
using System.IO;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        // Reference equality, as Unity's; declared here so that Harmony can patch it for ItemGroup.
        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class AudioClip : Object { }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public class AssetBundle : Object
    {
        // Null when no file is there, as Unity's.
        public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? new AssetBundle() : null;

        // The placeholder bundle holds no data: each asset is a blank one named after its file.
        public T LoadAsset<T>(string name) where T : Object, new() => new T { name = Path.GetFileNameWithoutExtension(name) };
    }
}
