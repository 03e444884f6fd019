// Stand-in for BepInEx: the plugin attribute, the plugin base class with its settings file and
// logger, and a plain settings file of "[Section]" headers, "Key = Value" lines and "#" comments.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
        }
    }

    public abstract class BaseUnityPlugin
    {
        public ConfigFile Config { get; }
        public ManualLogSource Logger { get; }

        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
            Logger = new ManualLogSource(info.Name);
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName) => this.sourceName = sourceName;

        public void LogInfo(object data) => Console.WriteLine($"[Info: {sourceName}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public class ConfigDescription
    {
        public string Description { get; }

        /// <summary>
        /// acceptableValues is ignored here, so no value is checked against it, unlike BepInEx,
        /// which keeps it and applies it to the entry's values.
        /// </summary>
        public ConfigDescription(string description, object acceptableValues) => Description = description;
    }

    public class ConfigEntry<T>
    {
        /// <summary>
        /// Setting Value here writes nothing, unlike BepInEx, where a set saves the file while
        /// SaveOnConfigSet is on.
        /// </summary>
        public T Value { get; set; }
    }

    public class ConfigFile
    {
        private readonly string path;
        // Every value the file held when it was opened, by section and key.
        private readonly Dictionary<(string, string), string> fileValues = new Dictionary<(string, string), string>();
        private readonly List<(string Section, string Key, string Value, ConfigDescription Description)> bound = new List<(string, string, string, ConfigDescription)>();

        public ConfigFile(string path)
        {
            this.path = path;
            if (!File.Exists(path))
            {
                return;
            }

            string section = "";
            foreach (string line in File.ReadAllLines(path).Select(l => l.Trim()))
            {
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                }
                else if (!line.StartsWith("#") && equals > 0)
                {
                    fileValues[(section, line.Substring(0, equals).Trim())] = line.Substring(equals + 1).Trim();
                }
            }
        }

        /// <summary>
        /// Binding the same section and key twice adds and writes a second line here, where BepInEx
        /// returns the existing entry.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            T value = fileValues.TryGetValue((section, key), out string text)
                ? (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture)
                : defaultValue;
            bound.Add((section, key, Convert.ToString(value, CultureInfo.InvariantCulture), configDescription));
            Save();
            return new ConfigEntry<T> { Value = value };
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using StreamWriter writer = new StreamWriter(path);
            foreach (var group in bound.GroupBy(b => b.Section))
            {
                writer.WriteLine($"[{group.Key}]");
                foreach (var setting in group)
                {
                    writer.WriteLine();
                    foreach (string line in setting.Description.Description.TrimEnd().Split('\n'))
                    {
                        writer.WriteLine("# " + line);
                    }
                    writer.WriteLine($"{setting.Key} = {setting.Value}");
                }
                writer.WriteLine();
            }
        }
    }
}
