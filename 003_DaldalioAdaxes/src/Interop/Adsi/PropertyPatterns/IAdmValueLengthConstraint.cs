using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	/// Represents value length constraint.
	/// </summary>
	[ComVisible( true ) ]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmValueLengthConstraint : IAdmPropertyPatternConstraint
	{
		/// <summary>
		/// Gets or sets the maximum length of the value.
		/// </summary>
		int MaxLength { get; set; }

		/// <summary>
		/// Gets or sets the minimum length of the value.
		/// </summary>
		int MinLength { get; set; }
	}
}
