/*
 * Turns an Exchange version value into an AdmVersion. It converts the value to a string and parses
 * the number between the first opening bracket and the next closing bracket. Conversion back to
 * PowerShell is not supported, and the converter is exposed through a shared instance.
 */
using System;
using System.Globalization;
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Management;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	/// <summary>
	/// Converts Exchange version values read from PowerShell properties to <see cref="AdmVersion"/>.
	/// </summary>
	internal class ExchangeVersionPSPropertyConverter : PSPropertyConverter
	{
		private static readonly ExchangeVersionPSPropertyConverter instance = new ExchangeVersionPSPropertyConverter();

		#region Instance

		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static ExchangeVersionPSPropertyConverter Instance
		{
			get { return instance; }
		}

		#endregion

		public override object ConvertToPowerShell(object value)
		{
			throw new NotSupportedException();
		}

		public override object ConvertFromPowerShell(object psValue)
		{
			if (psValue == null)
				return null;

			// Invariant culture keeps the string form independent of the current locale.
			var exchangeVersionString = (string)LanguagePrimitives.ConvertTo(psValue, typeof(string), CultureInfo.InvariantCulture);
			var openingBracketPos = exchangeVersionString.IndexOf('(');
			// Without brackets there is no number to read, so null is returned.
			if (openingBracketPos < 0)
				return null;

			var closingBracketPos = exchangeVersionString.IndexOf(')', openingBracketPos);
			if (closingBracketPos < 0)
				return null;

			var exchangeVersionNumberString = exchangeVersionString.Substring(openingBracketPos+1, closingBracketPos - openingBracketPos - 1);

			// Any parse failure, such as text that is not a dotted number, yields null instead of
			// an exception.
			try
			{
				return new AdmVersion(new Version(exchangeVersionNumberString));
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
