using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
    /// <summary>
    /// The Windows API functions the configurator calls: the delayed file move and the registry reads;
    /// the computer name comes from the client core's functions.
    /// </summary>
    internal static class SafeNativeMethods
    {
        [Flags]
        internal enum MoveFileFlags
        {
            MOVEFILE_REPLACE_EXISTING = 0x1,
            MOVEFILE_COPY_ALLOWED = 0x2,
            MOVEFILE_DELAY_UNTIL_REBOOT = 0x4,
            MOVEFILE_WRITE_THROUGH = 0x8,
        }

        internal static string GetComputerName(ExtendedNameFormat nameFormat)
        {
            return Daldalio.Adaxes.Interop.SafeNativeMethods.GetComputerName(nameFormat);
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, MoveFileFlags dwFlags);

        /// <summary>Returns false on success (ERROR_SUCCESS), true on any error code.</summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool RegOpenKeyEx(UIntPtr hKey, string subKey, int ulOptions, int samDesired, out UIntPtr hkResult);

        /// <summary>Returns false on success (ERROR_SUCCESS), true on any error code.</summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool RegQueryValueEx(UIntPtr hKey, string lpValueName, IntPtr lpReserved, ref RegistryValueKind lpType, ref uint lpData, ref int lpcbData);

        [DllImport("advapi32.dll")]
        internal static extern int RegCloseKey(UIntPtr hKey);
    }
}
