/*
 * Opens an ADSI directory object through the native ADsOpenObject call, turns a failed HRESULT
 * into a managed exception, and casts the returned COM object to IADs.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;


namespace Daldalio.Adaxes.PowerShellModule.Directory.Interop
{
    [SuppressUnmanagedCodeSecurity]
    internal static class UnsafeNativeMethods
    {
        [DllImport("activeds.dll", EntryPoint = "ADsOpenObject", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern int ADsOpenObject(
            string path,
            string userName,
            string password,
            int flags,
            [In, Out] ref Guid iid,
            [MarshalAs(UnmanagedType.Interface)] out object ppObject);

        internal static IADs AdsOpenObject(
            string path,
            string userName,
            string password,
            int flags)
        {
            object comObj;
            // Asks only for IUnknown; the later cast to IADs makes the runtime query the COM
            // object for that interface.
            int hr = ADsOpenObject(path, userName, password, flags, ref IID_IUnknown, out comObj);

            if (ComHresult.Failed(hr))
                throw new ComExceptionBuilder(hr, null).CreateException();

            return (IADs)comObj;
        }

        /// <summary>
        /// Not readonly, because C# forbids passing a static readonly field by ref outside a static
        /// constructor.
        /// </summary>
        private static Guid IID_IUnknown = new Guid("00000000-0000-0000-C000-000000000046");

    }
}
