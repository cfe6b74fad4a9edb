using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	/// Property pattern constraint category.
	/// </summary>
	[ComVisible( true ) ]
	public enum ADM_PROPERTYCONSTRAINTCATEGORY_ENUM
	{
		/// <summary>
		/// Constraint check value length.
		/// </summary>
		ADM_PROPERTYCONSTRAINTCATEGORY_VALUELENGTH,

		/// <summary>
		/// Constraint check value format.
		/// </summary>
		ADM_PROPERTYCONSTRAINTCATEGORY_VALUEFORMAT,
	}
}
