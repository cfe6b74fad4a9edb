using System.Reflection;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.Migration.UI.Utils
{
    /// <summary>
    /// Persists the most recently used Adaxes host.
    /// </summary>
    public static class AdaxesHostPersistenceHelper
    {
        /// <summary>
        /// Key to Registry item (appropriate to current Assembly).
        /// </summary>
        private const string registryKey = "RecentAdaxesHost";

        /// <summary>
        /// Stores the value as string, HKCU.
        /// </summary>
        public static string RecentAdaxesHost
        {
            get
            {
                // Returns null when nothing has been stored yet; the cast fails if a non-string
                // value is found under the key.
                return (string)RegistryHelper.GetApplicationRegistryValue(registryKey);
            }
            set
            {
                // The value is always written as a registry string.
                RegistryHelper.SetApplicationRegistryValue(registryKey, value, Microsoft.Win32.RegistryValueKind.String);
            }
        }
    }
}
