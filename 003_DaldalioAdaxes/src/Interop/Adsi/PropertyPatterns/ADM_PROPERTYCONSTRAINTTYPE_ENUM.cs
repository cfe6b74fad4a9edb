using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	/// Property pattern constraint type.
	/// </summary>
	[ComVisible( true ) ]
	public enum ADM_PROPERTYCONSTRAINTTYPE_ENUM
	{
		/// <summary>
		/// Regular expression constraint.
		/// </summary>
		ADM_PROPERTYCONSTRAINTTYPE_REGEXP,

		/// <summary>
		/// Value length constraint.
		/// </summary>
		ADM_PROPERTYCONSTRAINTTYPE_VALUELENGTH,

		/// <summary>
		/// Value range constraint.
		/// </summary>
		ADM_PROPERTYCONSTRAINTTYPE_VALUERANGE,

		/// <summary>
		/// String value constraint.
		/// </summary>
		ADM_PROPERTYCONSTRAINTTYPE_STRINGVALUE,
	}
}
