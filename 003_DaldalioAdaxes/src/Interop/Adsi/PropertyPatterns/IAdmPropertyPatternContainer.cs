using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	///   Represents property pattern container(parent object of all patterns).
	/// </summary>
	[ComVisible( true ) ]
	[Guid( "353796DD-3B06-4344-AD1C-A4C13C186186" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmPropertyPatternContainer : IAdmTop
	{
		/// <summary>
		/// Gets the patterns.
		/// </summary>
		/// <param name="targetObjectArg">The target object arg.</param>
		/// <returns>Collection of patterns.</returns>
		[return: MarshalAs( UnmanagedType.Struct )]
		object GetEffectivePropertyPatterns( IAdmTop targetObjectArg );

		/// <summary>
		/// Gets the patterns.
		/// </summary>
		/// <param name="targetObjectPathsArg">Paths to target objects.</param>
		/// <returns>Collection of patterns.</returns>
		[return: MarshalAs( UnmanagedType.Struct )]
		object GetEffectivePropertyPatternsEx( string[] targetObjectPathsArg );

		/// <summary>
		/// Gets property constraints.
		/// </summary>
		/// <param name="admObjectArg">Targeted adsi object.</param>
		/// <param name="propertyNameArg">Name of property.</param>
		/// <returns>Array of constraints which must be applied to this property.</returns>
		IAdmPropertyPatternConstraint[ ] GetPropertyConstraints(
			IAdmTop admObjectArg, string propertyNameArg );
	}
}
