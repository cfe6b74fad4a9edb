/*
 * Wraps the ADSI binding functions ADsOpenObject and ADsGetObject from activeds.dll, turns a
 * failed HRESULT into a managed exception, and casts the returned COM object to IADs.
 * AdsOpenObject binds with an explicit user name, password and flags, while AdsGetObject binds
 * under the caller's own security context.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;


namespace Daldalio.Adaxes.SpmlWebService.Common
{
	using Adsi = Daldalio.Adaxes.Interop.Adsi;
	[SuppressUnmanagedCodeSecurity]
	internal static class UnsafeNativeMethods
	{
		[DllImport("activeds.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern int ADsOpenObject(
			string path,
			string userName,
			string password,
			int flags,
			ref Guid iid,
			[MarshalAs(UnmanagedType.Interface), Out]
			out object ppObject
		);

		[DllImport("activeds.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern int ADsGetObject(
			string path,
			ref Guid iid,
			[MarshalAs(UnmanagedType.Interface), Out]
			out object ppObject
		);

		internal static Adsi.IADs AdsOpenObject(string path, string userName, string password, int flags)
		{
			// The object is requested as IUnknown, and the IADs cast does the QueryInterface, so
			// an object without IADs fails with InvalidCastException rather than an HRESULT.
			int hr = ADsOpenObject(path, userName, password, flags, ref IID_IUnknown, out object o);
			if (ComHresult.Failed(hr))
			{
				throw new ComExceptionBuilder(hr).CreateException();
			}
			return (Adsi.IADs)o;
		}

		internal static Adsi.IADs AdsGetObject(string path)
		{
			int hr = ADsGetObject(path, ref IID_IUnknown, out object obj);
			if (ComHresult.Failed(hr))
			{
				throw new ComExceptionBuilder(hr).CreateException();
			}
			return (Adsi.IADs)obj;
		}

		private static Guid IID_IUnknown = new Guid("00000000-0000-0000-c000-000000000046");
	}
}
