/*
 * Imports ADSI's dual IADsDeleteOps, so a bound object can be deleted through DeleteObject with
 * ADM_DELETEOBJECTFLAGS_ENUM flags.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;


namespace Daldalio.Adaxes.Interop.Adsi.Utils
{
    [ComImport]
	[Guid("B2BD0902-8878-11D1-8C21-00C04FD8D503")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IADsDeleteOps
	{
		void DeleteObject([In] Daldalio.Adaxes.Interop.Adsi.ADM_DELETEOBJECTFLAGS_ENUM flags);
	}
}
