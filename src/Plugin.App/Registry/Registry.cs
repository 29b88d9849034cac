/*
 * Reads and writes values under one fixed subkey of HKEY_LOCAL_MACHINE using Microsoft.Win32. Both
 * paths open the subkey with CreateSubKey, so the subkey is created when missing and even reading
 * needs write access. A missing value yields the supplied default.
 */
using Microsoft.Win32;

namespace Plugin.App.Registry
{
    public class Registry : IRegistry
    {
        private const string RegistryVersionControlPath = @"SOFTWARE\FpsPluginVersionControl";

        public Registry()
        {
        }

        public string ReadRegistryValue(string key, string value)
        {
            // Passes the string default through as object, and returns null when the stored value
            // is not a string.
            return ReadRegistryValue(key, (object)value) as string;
        }

        public object ReadRegistryValue(string key, object value)
        {
            object result = null;
            using (var baseKey = Microsoft.Win32.Registry.LocalMachine)
            {
                using (var subKey = baseKey.CreateSubKey(RegistryVersionControlPath))
                {
                    // Returns the given default when the subkey has no value under this name.
                    result = subKey.GetValue(key, value);

                    subKey.Flush();
                }

                baseKey.Flush();
            }

            return result;
        }

        public void WriteRegistryValue(string key, string value)
        {
            WriteRegistryValue(key, value, RegistryValueKind.String);
        }

        public void WriteRegistryValue(string key, object value, RegistryValueKind kind)
        {
            using (var baseKey = Microsoft.Win32.Registry.LocalMachine)
            {
                using (var subKey = baseKey.CreateSubKey(RegistryVersionControlPath))
                {
                    subKey.SetValue(key, value, kind);

                    subKey.Flush();
                }

                baseKey.Flush();
            }
        }
    }
}
