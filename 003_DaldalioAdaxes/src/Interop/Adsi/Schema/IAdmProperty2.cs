using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Schema
{
    /// <summary>
    /// Adds to IAdmProperty whether the attribute defines an upper and a lower range bound, so
    /// callers need not read MaxRange and MinRange to find out.
    /// </summary>
    [ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmProperty2 : IAdmProperty
	{
        bool HasMaxRange { [return: MarshalAs(UnmanagedType.VariantBool)] get; }

        bool HasMinRange { [return: MarshalAs(UnmanagedType.VariantBool)] get; }
	}
}
