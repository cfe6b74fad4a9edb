/*
 * Turns TOTP enrollment application enum values into display names from the resources and joins
 * them into one comma-separated string, optionally passing each name through an
 * OperationNameFormatter.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using System.Collections.Generic;
using System.Text;

namespace Daldalio.Adaxes.Utils
{
	internal static class TotpApplicationNameHelper
	{
		/// <summary>
		/// Values not in the switch map to an empty string, so an unknown value still takes a slot
		/// in a joined list: GOOGLE followed by an unknown value gives the Google name followed by
		/// ", ".
		/// </summary>
		public static string GetApplicationName(ADM_TOTPENROLLMENTAPPLICATION_ENUM application) => application switch
		{
			ADM_TOTPENROLLMENTAPPLICATION_ENUM.ADM_TOTPENROLLMENTAPPLICATION_GOOGLE => Strings.GoogleAuthenticatorApplicationName,
			ADM_TOTPENROLLMENTAPPLICATION_ENUM.ADM_TOTPENROLLMENTAPPLICATION_AUTHY => Strings.AuthyApplicationName,
			ADM_TOTPENROLLMENTAPPLICATION_ENUM.ADM_TOTPENROLLMENTAPPLICATION_MICROSOFT => Strings.MicrosoftAuthenticatorApplicationName,
			ADM_TOTPENROLLMENTAPPLICATION_ENUM.ADM_TOTPENROLLMENTAPPLICATION_OKTA => Strings.OktaVerifyApplicationName,
			ADM_TOTPENROLLMENTAPPLICATION_ENUM.ADM_TOTPENROLLMENTAPPLICATION_ONELOGIN => Strings.OneloginProtectApplicationName,
			ADM_TOTPENROLLMENTAPPLICATION_ENUM.ADM_TOTPENROLLMENTAPPLICATION_DUO => Strings.DuoMobileApplicationName,
			ADM_TOTPENROLLMENTAPPLICATION_ENUM.ADM_TOTPENROLLMENTAPPLICATION_AUTH0 => Strings.Auth0GuardianApplicationName,
			_ => string.Empty,
		};

		public static string GetApplicationNames(
			IList<ADM_TOTPENROLLMENTAPPLICATION_ENUM> applications, OperationNameFormatter? formatter = null)
		{
			if (applications.IsNullOrEmpty())
			{
				return string.Empty;
			}

			StringBuilder buffer = new();

			for (int i = 0; i < applications.Count; i++)
			{
				// The separator goes before every item but the first, so n names yield n−1
				// separators.
				if (i != 0)
				{
					buffer.Append(", ");
				}

				string applicationName = GetApplicationName(applications[i]);
				// Each name is enclosed on its own before joining, so the separators stay outside
				// the formatted values.
				if (formatter is not null)
				{
					applicationName = formatter.EnclosePropertyValue(applicationName);
				}
				buffer.Append(applicationName);
			}

			return buffer.ToString();
		}
	}
}
