using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Reports.Document
{
    #region Public enums

	/// <summary>
	/// Defines image alignment in exported report.
	/// </summary>
	[
	ComVisible(true)
	]
	public enum ADM_DOCUMENTIMAGEALIGNMENT_ENUM
	{
		/// <summary>
		/// Member order fixes the COM values: LEFT is 0, CENTER is 1 and RIGHT is 2.
		/// </summary>
		ADM_DOCUMENTIMAGEALIGNMENT_LEFT,		//!< Left
		ADM_DOCUMENTIMAGEALIGNMENT_CENTER,	//!< Center
		ADM_DOCUMENTIMAGEALIGNMENT_RIGHT		//!< Right
	}

	/// <summary>
	/// Defines document orientation.
	/// </summary>
	[
	ComVisible(true)
	]
	public enum ADM_DOCUMENTORIENTATION_ENUM
	{
		/// <summary>
		/// PORTRAIT is 0, so it is the value of an orientation that was never set.
		/// </summary>
		ADM_DOCUMENTORIENTATION_PORTRAIT,	//!< Portrait
		ADM_DOCUMENTORIENTATION_LANDSCAPE,	//!< Landscape
		ADM_DOCUMENTORIENTATION_AUTO = 2
	}

	/// <summary>
	/// Defines available line break formats.
	/// </summary>
	[
	ComVisible(true)
	]
	public enum ADM_LINEBREAK_ENUM
	{
		/// <summary>
		/// NONE is meant for HTML output, where line breaks are not emitted as characters.
		/// </summary>
		ADM_LINEBREAK_NONE,					//!< No line breaks (for HTML)
		/// <summary>
		/// CRLF writes the two characters CR then LF; LF and CR each write a single character.
		/// </summary>
		ADM_LINEBREAK_CRLF,					//!< CR+LF
		ADM_LINEBREAK_LF,						//!< LF
		ADM_LINEBREAK_CR,						//!< CR
		ADM_LINEBREAK_NOT_SET					//!< No line break chosen
	}
	#endregion
}
