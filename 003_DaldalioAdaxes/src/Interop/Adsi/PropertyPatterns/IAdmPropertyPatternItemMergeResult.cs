using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	/// Represents the result of merging property pattern items.
	/// </summary>
	[ComVisible( true ) ]
	[Guid( "0E7D6008-2D52-47EA-B045-F429DF4BCFD5" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmPropertyPatternItemMergeResult
	{
		/// <summary>
		/// Merged item.
		/// </summary>
		IAdmPropertyPatternItemInfo MergedItem { get; }

		/// <summary>
		/// List of pattern containing the attribute.
		/// </summary>
		IAdmPropertyPatternInfo[ ] UsedPropertyPatterns { get; }
	}
}
