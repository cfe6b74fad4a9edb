/*
 * COM-visible interface whose single method resolves value references against a target object and
 * returns any warnings through an out string array.
 */
using System;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Interop.Adsi
{
	[GuidAttribute("8D97641B-0D96-4D36-A2EC-0318E28C19D4")]
	[ComVisible(true)]
	[CLSCompliant(false)]
	[System.Runtime.InteropServices.InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmValueReferenceHolder
	{
		void ResolveValueReferences(IAdmTop targetObjectArg, out string[] warnings);
	}
}
