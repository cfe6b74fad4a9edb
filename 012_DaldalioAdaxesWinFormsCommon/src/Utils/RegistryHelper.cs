using System.Windows.Forms;
using Microsoft.Win32;

namespace Daldalio.Adaxes.WinForms.Common.Utils
{
    /// <summary>
    /// Reads and writes values of the running application under HKEY_CURRENT_USER, in the key
    /// that WinForms gives the application's user data (Software\company\product\version of the
    /// entry assembly).
    /// </summary>
    public static class RegistryHelper
    {
        /// <summary>
        /// Returns null when nothing is stored under the name.
        /// </summary>
        public static object GetApplicationRegistryValue(string name)
        {
            using (RegistryKey key = Application.UserAppDataRegistry)
            {
                return key.GetValue(name);
            }
        }

        public static void SetApplicationRegistryValue(string name, object value, RegistryValueKind kind)
        {
            using (RegistryKey key = Application.UserAppDataRegistry)
            {
                key.SetValue(name, value, kind);
            }
        }
    }
}
