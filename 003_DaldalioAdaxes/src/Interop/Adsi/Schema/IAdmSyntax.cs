/*
 * Extends IADsSyntax with a syntax's object identifier, XomSyntax number and XomClass string. It
 * adds a VARIANT_BOOL IsHumanReadable flag and a Qualifiers collection, matching
 * IAdmMatchingRule's shape.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Schema
{
    [ComVisible(true)]  
	[Guid("EDE0952C-2E4B-42e3-9169-1E65CD2D6878")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmSyntax : IADsSyntax
	{
		string ObjectIdentifier{get;}

		int XomSyntax{get;}

		string XomClass{get;}

		bool IsHumanReadable 
        {
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }

        Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IADsCollection Qualifiers();
	}
}
