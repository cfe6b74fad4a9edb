/*
 * COM-visible dual interface for a directory object. It exposes the object's name, class, GUID,
 * path, parent, schema and property list, reads values with Get and GetEx, and writes them with
 * Put and PutEx.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Interop.Adsi
{
	[GuidAttribute("03FA6376-DE9D-4791-BAF8-E95DF4D6280F")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmObjectSnapshot
	{
		string Name { get; }
		string Class { get; }
		string Guid { get; }
		string AdsPath { get; }
		string Parent { get; }
		IAdmPropertyList PropertyList { get; }
		string Schema { get; }

		/// <summary>
		/// UnmanagedType.Struct marshals the returned object as a VARIANT for COM callers.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Struct)]
		object Get([In] string nameArg);
		[return: MarshalAs(UnmanagedType.Struct)]
		object GetEx([In] string nameArg);

		void Put([In] string nameArg, [In][MarshalAs(UnmanagedType.Struct)] object propertyArg);
		/// <summary>
		/// The ADS_PROPERTY_OPERATION_ENUM control code chooses which kind of change is applied to
		/// the named property.
		/// </summary>
		void PutEx([In] ADS_PROPERTY_OPERATION_ENUM controlCodeArg, [In] string nameArg, [In][MarshalAs(UnmanagedType.Struct)] object propertyArg);

		bool IsObjectBound { get; }
	}
}
