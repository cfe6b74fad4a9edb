using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	/// Patterns property unfo mode.
	/// </summary>
	[ComVisible( true ) ]
	public enum ADM_PROPERTYPATTERNINFOMODE_ENUM
	{
		/// <summary>
		/// Show attribute help.
		/// </summary>
		ADM_PROPERTYPATTERNINFOMODE_PATTERNINFO,

		/// <summary>
		/// Show custom pattern help.
		/// </summary>
		ADM_PROPERTYPATTERNINFOMODE_HELP,

		/// <summary>
		/// Do not show.
		/// </summary>
		ADM_PROPERTYPATTERNINFOMODE_NONE,
	}
}
