/*
 * Reads and writes plugin values in the Windows registry. It has string overloads and object
 * overloads, and the object write also takes the RegistryValueKind to store.
 */
using Microsoft.Win32;

namespace Plugin.App.Registry
{
    /// <summary>
    /// Значения плагина в реестре
    /// </summary>
    public interface IRegistry
    {
        string ReadRegistryValue(string key, string value);
        object ReadRegistryValue(string key, object value);
        void WriteRegistryValue(string key, string value);
        void WriteRegistryValue(string key, object value, RegistryValueKind kind);
    }
}
