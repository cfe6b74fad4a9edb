/***
 * The CryptProtectMemory system function encrypts data to prevent 
 * disclosure of sensitive information.
 * For example, this function can encrypt passwords, encryption keys, 
 * or any other private information.
 * 
 * Note, CryptProtectMemory and CryptUnprotectMemory do not perform 
 * user interface operations. You must perform all UI operations in your code.
 * 
 */

using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Globalization;

using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// Wraps the Win32 CryptProtectMemory and CryptUnprotectMemory calls, which encrypt and decrypt
    /// a byte array in place, after checking the array's length.
    /// </summary>
    internal static class ProtectedMemory
    {
        /// <summary>
        /// Both native calls accept only lengths that are multiples of this size. A 20-byte array
        /// therefore fails Check, while a 32-byte array passes.
        /// </summary>
        const int blockSize = 16;

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report the native failure code in the thrown
        /// CryptographicException.
        /// </summary>
        [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Auto,
             CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity()]
        private static extern bool CryptProtectMemory(byte[] pData, uint cbData, uint dwFlags);

        [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Auto,
             CallingConvention = CallingConvention.StdCall)]
        [SuppressUnmanagedCodeSecurity()]
        private static extern bool CryptUnprotectMemory(byte[] pData, uint cbData, uint dwFlags);


        public static void Protect(byte[] userData, MemoryProtectionScope scope)
        {
            if (userData == null)
            {
                throw new ArgumentNullException("userData");
            }

            Check(userData.Length);

            // The numeric value of the scope is passed straight through as the native flags
            // argument.
            uint uiScope = (uint)scope;

            uint uiSize = (uint)userData.Length;
            if (!CryptProtectMemory(userData, uiSize, uiScope))
            {
                throw new CryptographicException(Marshal.GetLastWin32Error());
            }
        }

        /// <summary>
        /// The scope must match the one used in Protect for the data to come back as it was.
        /// </summary>
        public static void Unprotect(byte[] encryptedData, MemoryProtectionScope scope)
        {
            if (encryptedData == null)
            {
                throw new ArgumentNullException("encryptedData");
            }

            Check(encryptedData.Length);

            uint uiScope = (uint)scope;

            uint uiSize = (uint)encryptedData.Length;
            if (!CryptUnprotectMemory(encryptedData, uiSize, uiScope))
            {
                throw new CryptographicException(Marshal.GetLastWin32Error());
            }
        }

        /// <summary>
        /// Runs before the native call, so a bad length gives a formatted message rather than a
        /// native error code.
        /// </summary>
        private static void Check(int size)
        {
            if (size % blockSize != 0)
            {
                throw new CryptographicException(
                    String.Format(CultureInfo.CurrentCulture,
                    Strings.ErrorArraySizeNotMultipleTemplate, blockSize));
            }
        }
    }
}
