/*
 * Reads and writes one string value under a fixed key in the current user's registry hive.
 */
using Microsoft.Win32;

namespace Zenvonex.COMM
{
    /// <summary>The licence code, kept in the current user's registry.</summary>
    public class RegistryEditor
    {
        const string KeyPath = @"Software\Zenvonex\SMSGateway";
        const string ValueName = "License";

        public string GetValue()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                // Returns null when the key is missing, or when the value is absent or not a
                // string.
                return key?.GetValue(ValueName) as string;
            }
        }

        public void SetValue(string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                key.SetValue(ValueName, value);
            }
        }
    }
}
