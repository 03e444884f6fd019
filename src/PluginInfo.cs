/*
 * Constant identity strings used by the plugin's BepInPlugin attribute and log line.
 */
namespace MCStronghold
{
    public static class PluginInfo
    {
        public const string PLUGIN_GUID = "MCStronghold";
        public const string PLUGIN_NAME = "MCStronghold";
        public const string PLUGIN_VERSION = "0.0.1";
    }
}
