using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	/// Represents regular expression constraint.
	/// </summary>
	[ComVisible( true ) ]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmRegexpConstraint : IAdmPropertyPatternConstraint
	{
		/// <summary>
		/// Gets or sets the error message shown when a value does not match the expression.
		/// </summary>
		string CustomErrorMessage { get; set; }

		/// <summary>
		/// Gets or sets the regular expression the value must match.
		/// </summary>
		string RegularExpression { get; set; }
	}
}
