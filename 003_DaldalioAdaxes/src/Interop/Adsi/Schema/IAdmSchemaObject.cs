/*
 * Read-only members shared by schema objects; IAdmProperty inherits them. SystemOnly marshals as
 * VARIANT_BOOL, and DirectoryType returns a DirectoryTypes value.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Daldalio.Adaxes.Directory;

namespace Daldalio.Adaxes.Interop.Adsi.Schema
{
    [ComVisible(true)]  
	[Guid("E2C4C13D-6BAC-4dc2-AD39-53D5D3583390")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmSchemaObject
	{
		string SchemaGuid{get;}

		string LdapDisplayName{get;}

		string AdminDisplayName{get;}

		int SystemFlags{get;}

		bool SystemOnly{[return: MarshalAs(UnmanagedType.VariantBool)] get;}

        DirectoryTypes DirectoryType { get; }
	}
}
