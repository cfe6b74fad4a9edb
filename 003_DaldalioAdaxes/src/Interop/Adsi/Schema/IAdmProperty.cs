/*
 * Combines IADsProperty with IAdmSchemaObject for a schema attribute and adds SearchFlags and two
 * read-only booleans. The booleans marshal as VARIANT_BOOL for dual-interface clients.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Daldalio.Adaxes.Interop.Adsi.Schema
{
    [ComVisible(true)]  
	[Guid("7FD8F376-14F4-4F55-971B-EC20E8D39404")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmProperty : IADsProperty, IAdmSchemaObject
	{
        int SearchFlags { get; }

        /// <summary>
        /// Removing this member would shift IsHumanReadable's vtable slot and break bound COM
        /// clients.
        /// </summary>
        [Obsolete("The property is not supported any more and always returns false.")]
        bool InGlobalCatalog { [return: MarshalAs(UnmanagedType.VariantBool)] get; }

        bool IsHumanReadable { [return: MarshalAs(UnmanagedType.VariantBool)] get; }
	}
}
