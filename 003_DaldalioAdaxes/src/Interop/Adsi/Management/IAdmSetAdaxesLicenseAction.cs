/*
 * An action whose License value is passed as a VARIANT, and whose Operation holds an ADSI property
 * operation code that says how to apply it.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System;
	using System.Runtime.InteropServices;

	using Daldalio.Adaxes.Interop.Adsi.Cache;

	[ComVisible(true),
	 InterfaceType(ComInterfaceType.InterfaceIsDual),
	 Guid("43B2A2FB-E4F7-44C9-AB33-DE9EAE2308CC")]
	public interface IAdmSetAdaxesLicenseAction : IAdmAction
	{
		object License { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }
		ADS_PROPERTY_OPERATION_ENUM Operation { get; set; }
	}
}
