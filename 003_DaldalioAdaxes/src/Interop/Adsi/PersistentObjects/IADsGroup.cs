/*
 * Declares the dual COM interface for a directory group, imported from an existing COM type by its
 * GUID. General object members come first, then Description and the membership calls. Members
 * returns a collection, and IsMember, Add and Remove each take the member as a string.
 */
using System;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	[ComImport]
	[Guid("27636B00-410F-11CF-B1FF-02608C9E7553")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IADsGroup : IADs
	{
		#region Public Properties

		/// <summary>
		/// For a ComImport interface, declaration order is vtable order. These general members must
		/// therefore stay ahead of the group-specific ones, and inserting or moving any member
		/// shifts every later slot.
		/// </summary>
		string Name { get; }

		string Class { get; } 

		string GUID { get; }

		string ADsPath {get;}

		string Parent { get; }

		string Schema { get; }

		void GetInfo ();

		void SetInfo ();

		[return: MarshalAs(UnmanagedType.Struct)]
		object Get ([In] string nameArg);

		void Put ([In] string nameArg, [In, MarshalAs(UnmanagedType.Struct)] object propertyArg);

		[return: MarshalAs(UnmanagedType.Struct)]
		object GetEx ([In] string nameArg);
		
		void PutEx ([In] ADS_PROPERTY_OPERATION_ENUM controlCodeArg, [In] string nameArg, [In, MarshalAs(UnmanagedType.Struct)] object propertyArg);

		void GetInfoEx ([In, MarshalAs(UnmanagedType.Struct)] object propsArg, [In] int reservedArg);

		string Description { get; set; }

		IADsMembers Members ();

		bool IsMember ([In] string member);

		void Add ([In] string newObject);

		void Remove ([In] string objectToRemove);

		#endregion
	}
}
