/*
 * A COM-visible dual interface that extends IADs to describe a schema matching rule. It has
 * read-write strings for the object identifier, display name and syntax, plus a Qualifiers
 * collection.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Permissions;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Interop.Adsi.Schema
{
    [ComVisible(true)]  
	[Guid("49EB314F-2C67-4b68-8EB0-17FCD0E5A08D")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmMatchingRule : IADs
	{
		string ObjectIdentifier { get; set; }
		string DisplayName { get; set;}
		string Syntax { get; set;}
        IADsCollection Qualifiers();
	}
}
