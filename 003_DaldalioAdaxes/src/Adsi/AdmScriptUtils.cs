using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// COM-visible helper for scripts; ToScriptable currently returns its argument unchanged, so
	/// values reach scripts as they are.
	/// </summary>
	[ComVisible(true)]
	[Guid("80B60AF9-26B3-4C2C-91A3-05504639BB00")]
	[ProgId("Adaxes.AdmScriptUtils")]
	public class AdmScriptUtils : Interop.IAdmScriptUtils
	{
		#region Constructors

		public AdmScriptUtils()
		{
		}

		#endregion

		#region Implement Interfaces

		#region - IAdmScriptUtils -

		/// <param name="valueArg">
		/// A .NET Framework property value that needs to be converted.
		/// </param>
		/// <returns>
		/// The value that is passed through the valueArg parameter.
		/// </returns>
		public object ToScriptable(object valueArg)
		{
			// No conversion happens here; callers get back the same reference they passed in.
			return valueArg;
		}

		#endregion

		#endregion
	}
}
