using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	/// Represents string value constraint.
	/// </summary>
	[ComVisible( true ) ]
	[Guid( "8033FAD2-1891-446b-A1F2-7EB20AE56670" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmStringValueConstraint : IAdmPropertyPatternConstraint
	{
		/// <summary>
		/// Gets or sets the beginning of the string.
		/// </summary>
		/// <value>Beginning of the string.</value>
		string StartWith { get; set; }

		/// <summary>
		/// Gets or sets the beginning of the string which must not be matched.
		/// </summary>
		/// <value>Beginning of the string which must not be matched.</value>
		string NotStartWith { get; set; }

		/// <summary>
		/// Gets or sets the end of the string.
		/// </summary>
		/// <value>End of the string.</value>
		string EndWith { get; set; }

		/// <summary>
		/// Gets or sets the end of the string which must not be matched.
		/// </summary>
		/// <value>End of the string which must not be matched.</value>
		string NotEndWith { get; set; }

		/// <summary>
		/// Gets or sets the substring which must be contained in the string.
		/// </summary>
		/// <value>Substring which must be contained in the string.</value>
		string Contain { get; set; }

		/// <summary>
		/// Gets or sets the substring which must not be contained in the string.
		/// </summary>
		/// <value>Substring which must not be contained in the string.</value>
		string NotContain { get; set; }
	}
}
