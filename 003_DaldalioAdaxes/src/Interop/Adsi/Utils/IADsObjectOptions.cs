/*
 * Imports ADSI's dual IADsObjectOptions for getting and setting per-object options keyed by
 * ADS_OPTION_ENUM. Values cross COM as VARIANTs boxed in object.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Daldalio.Adaxes.Interop.Adsi.Utils
{
    [ComImport]
	[Guid("46F14FDA-232B-11D1-A808-00C04FD8D5A8")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IADsObjectOptions
	{
		[return:MarshalAs(UnmanagedType.Struct)]
		object GetOption([In] ADS_OPTION_ENUM flagArg);
		
        void SetOption([In] ADS_OPTION_ENUM flagArg, [In][MarshalAs(UnmanagedType.Struct)] object valueArg);
	}
}
