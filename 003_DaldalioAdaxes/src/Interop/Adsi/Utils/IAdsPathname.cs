/*
 * Imports ADSI's dual IADsPathname for parsing and building directory paths. Set loads a path,
 * read as its ADS_SETTYPE_ENUM value says, and Retrieve renders it in a chosen format.
 * GetNumElements and GetElement walk its parts, while AddLeafElement and RemoveLeafElement edit
 * the leaf end. CLSCompliant(false) is needed because the public members use uint.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Permissions;

namespace Daldalio.Adaxes.Interop.Adsi.Utils
{
	/// <summary>
	/// IDispatch interface for Pathname.
	/// </summary>
	[ComImport]
	[CLSCompliant(false)]  
	[Guid("D592AED4-F420-11D0-A36E-00C04FB950DC")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IADsPathname
	{
		void Set([In] string adsPathArg, [In]Daldalio.Adaxes.Interop.Adsi.Utils.ADS_SETTYPE_ENUM setType);

		void SetDisplayType([In] Daldalio.Adaxes.Interop.Adsi.Utils.ADS_DISPLAY_ENUM displayType);

		string Retrieve([In] ADS_FORMAT_ENUM formatType);

		uint GetNumElements();

		string GetElement(
			[In] uint elementIndex);

		void AddLeafElement(
			[In] string leafElement);


		void RemoveLeafElement();

		[return:MarshalAs(UnmanagedType.IDispatch)]
		object CopyPath();

		string GetEscapedElement(
			[In] uint reserved,
			[In] string input);

		Daldalio.Adaxes.Interop.Adsi.Utils.ADS_ESCAPE_MODE_ENUM EscapedMode
		{
			get;
			set;
		}
	}
}
