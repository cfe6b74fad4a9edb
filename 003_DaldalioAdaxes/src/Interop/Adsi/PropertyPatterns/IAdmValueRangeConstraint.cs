using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	/// Represents value range constraint.
	/// </summary>
	[ComVisible( true ) ]
	[Guid( "3D0457F9-8404-4771-AE63-37204256C4F8" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmValueRangeConstraint : IAdmPropertyPatternConstraint
	{
		/// <summary>
		/// Gets or sets array of available values.
		/// </summary>
		/// <value>Array of available values.</value>
		object Values
		{
			// Values crosses COM as a VARIANT holding an array; AreValuesDenied decides whether
			// the list allows values or rejects them.
			[return: MarshalAs( UnmanagedType.Struct )]
			get;
			// Assigning Values does not change AreValuesDenied, so an allow list stays an allow
			// list after its values are replaced.
			[param: MarshalAs( UnmanagedType.Struct )]
			set;
		}

		/// <summary>
		/// Gets or sets value indicating whether the values must be allowed or denied.
		/// </summary>
		/// <value>
		///   <see langword="true"/> if the values must not be allowed; otherwise, <see langword="false"/>.
		/// </value>
		bool AreValuesDenied { get; set; }
	}
}
