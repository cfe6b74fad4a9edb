using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Represents the action that searches for directory objects and reads the requested properties
	/// of the objects found.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmSearchAction : IAdmGetPropertiesAction
	{
		/// <summary>
		/// Kept for policies of older versions; no filter is held any more.
		/// </summary>
		[Obsolete("The property is not used any more.")]
		string FilterAttr { get; }
	}
}
