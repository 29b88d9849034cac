/*
 * Extended logging lowers the log level from Warning to Information.
 */
namespace Plugin.App.Models
{
    /// <summary>
    /// Настройки плагина
    /// </summary>
    public interface IPluginConfig
    {
        bool IsEnabledExtendedLogging { get; }
        string UpdateServer { get; }
    }
}
