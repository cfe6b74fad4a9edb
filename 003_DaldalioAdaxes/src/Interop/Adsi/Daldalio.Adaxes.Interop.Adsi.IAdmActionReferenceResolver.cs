/*
 * Declares a dual COM-visible interface whose one method takes an IAdmTop object and returns
 * warnings through an out string array.
 */
namespace Daldalio.Adaxes.Interop.Adsi
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// COM clients identify this interface by this GUID, so changing it breaks callers compiled
	/// against it.
	/// </summary>
	[Guid("8D97641B-0D96-4D36-A2EC-0318E28C19D4")]
	[ComVisible(true)]
	[CLSCompliant(false)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmActionReferenceResolver
	{
		void ResolveValueReferences(IAdmTop targetObjectArg, out string[] warnings);
	}
}
