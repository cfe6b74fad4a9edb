using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Represents properties of the shortcut.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	[GuidAttribute("1DE955F8-63CC-4EA7-A3DB-6F77A7B1E6AA")]
	public interface IAdmPredefinedObject
	{
		/// <summary>
		/// Determines the display text of the shortcut.
		/// </summary>
		string DisplayText { get; set; }
		/// <summary>
		/// Determines the reference of a container or query that corresponds to the shortcut.
		/// </summary>
		IAdmObjectReference ObjectReference { get; set; }

		/// <summary>
		/// Determines whether the shortcut should be automatically selected on startup.
		/// </summary>
		bool UseByDefault { get; set; }
	}
}
