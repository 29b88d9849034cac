/*
 * Plugin settings read from config.json. Extended logging defaults to true when its key is absent.
 */
using Newtonsoft.Json;

namespace Plugin.App.Models
{
    public class PluginConfig : IPluginConfig
    {
        [JsonProperty("enabled_extended_logging")]
        public bool IsEnabledExtendedLogging { get; set; } = true;
        [JsonProperty("update_server")]
        public string UpdateServer { get; set; }
    }
}
