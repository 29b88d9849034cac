/*
 * Reads config.json from the folder of the executing assembly and deserializes it with
 * Newtonsoft.Json, once as PluginConfig and once as FpsConfig. Both settings objects therefore
 * come from the same file, each picking out its own JSON keys. A missing file throws
 * FileNotFoundException instead of giving defaults.
 */
using Newtonsoft.Json;
using Plugin.App.Models;
using System.IO;
using System.Reflection;

namespace Plugin.App.Helpers
{
    static class ConfigLoader
    {
        public const string ConfigFileName = "config.json";

        public static IPluginConfig PluginConfigLoad()
        {
            var path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), ConfigFileName);
            if (File.Exists(path))
            {
                return JsonConvert.DeserializeObject<PluginConfig>(File.ReadAllText(path));
            }

            throw new FileNotFoundException($"File {path} not exists");
        }

        public static IFpsConfig FpsConfigLoad()
        {
            var path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), ConfigFileName);
            if (File.Exists(path))
            {
                return JsonConvert.DeserializeObject<FpsConfig>(File.ReadAllText(path));
            }

            throw new FileNotFoundException($"File {path} not exists");
        }
    }
}
