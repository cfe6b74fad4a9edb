using Daldalio.Adaxes.Interop;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Adsi.Utils
{
	/// <summary>
	/// Represents additional functions that might be used while working with lorverio scripts
	/// </summary>
	[ComVisible(true)]
	[Guid("80B60AF9-26B3-4C2C-91A3-05504639BB00")]
	[ProgId("Adaxes.AdmScriptUtils")]
	public class AdmScriptUtils : IAdmScriptUtils
	{
		/// <summary>
		/// Converts the specified value to a value that can be easily used in
		/// scripts. For example, this function can be used to convert a byte
		/// array to a string.
		/// </summary>
		/// <param name="valueArg">Value that needs to be converted</param>
		/// <returns>Converted value</returns>
		public object ToScriptable(object valueArg)
		{
			// The value is passed through unchanged, so a byte array still comes back as a byte
			// array. This is the hook where script-friendly conversion would go.
			return valueArg;
		}
	}
}
