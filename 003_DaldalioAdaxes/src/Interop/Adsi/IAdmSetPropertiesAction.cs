/*
 * Action interface that exposes a property list and returns an XML description of how one property
 * entry is modified.
 */
using System;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Interop.Adsi
{
	[GuidAttribute("E6B23305-00F3-48ba-9943-5739B2CF09C8")]
	[ComVisible(true)]
	[CLSCompliant(false)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmSetPropertiesAction : IAdmAction
	{
		IAdmPropertyList PropertyList { get; }

		/// <summary>
		/// maskArg defaults to 0, so callers may leave it out.
		/// </summary>
		string GetModificationDescriptionXml(IADsPropertyEntry entryArg, int maskArg = 0);
	}
}
