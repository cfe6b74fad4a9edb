using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	/// Represents the interface of the property pattern merger.
	/// </summary>
	[ComVisible( true ) ]
	[Guid( "E9D9623E-D370-4439-8456-6B55AF607A62" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmPropertyPatternMerger
	{
		/// <summary>
		/// Adds the pattern to the list of those that must be merged.
		/// </summary>
		/// <param name="propertyPatternArg">IAdmPropertyPatternInfo for the added pattern.</param>
		void Add(IAdmPropertyPatternInfo propertyPatternArg);

		/// <summary>
		/// Merges attribute patterns and returns the result as an array consisting of merge rules.
		/// </summary>
		/// <returns>Array of merge results.</returns>
		IAdmPropertyPatternItemMergeResult[] GetResult();
	}
}
