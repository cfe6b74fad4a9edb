/*
 * Turns the TimeSpan or DateTime parameter of Set-AdmAccountExpiration into an
 * AccountExpirationDate entry. That entry is added to the property dictionary the base parameter
 * set builds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule.Resources;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
	// Introduced for documentation completeness
	// Parameters are documented through dynamic parameters
	public class SetAdmAccountExpirationParameterSet : PropertyParameterSet
	{
		#region Instance members

		/// <summary>
		/// Exactly one of the two inputs is required. A zero TimeSpan counts as not given, so
		/// passing -TimeSpan 0 alone fails the first check.
		/// </summary>
		internal override Dictionary<string, object> GetProperties()
		{
			if (timeSpan == TimeSpan.Zero && !dateTime.HasValue)
			{
				throw new System.Management.Automation.ParameterBindingException(String.Format(
					CultureInfo.CurrentCulture,
					Strings.ErrorOneParameterRequiredTemplate,
					"TimeSpan, DateTime"
				));
			}
			if (timeSpan != TimeSpan.Zero && dateTime.HasValue)
			{
				throw new System.Management.Automation.ParameterBindingException(String.Format(
					CultureInfo.CurrentCulture,
					Strings.ErrorBothParamsCanNotSpecifiedTemplate,
					"TimeSpan", "DateTime"
				));
			}

			DateTime expirationDate;
			if (dateTime.HasValue)
			{
				expirationDate = dateTime.Value;
			}
			else
			{
				// Relative expiry is measured from local now; for example, a TimeSpan of 60 days
				// gives a date 60 days from the moment GetProperties runs, not from when the
				// parameter was bound.
				expirationDate = System.DateTime.Now.Add(timeSpan);
			}

			var result = base.GetProperties();

			result.Add("AccountExpirationDate", expirationDate);
			
			return result;
		}

		#endregion

		#region Instance properties

		/// <summary>
		/// Gets sets time from the current date.
		/// </summary>
		[Parameter(Mandatory = false), ValidateNotNull]
		public TimeSpan TimeSpan
		{
			get { return timeSpan; }
			set { timeSpan = value; }
		}
		
		/// <summary>
		/// Gets or sets the expiration date of the account in format {YYYY-MM-DD}.
		/// </summary>
		[Parameter(Mandatory = false, Position = 2)]
		public DateTime? DateTime
		{
			get { return dateTime; }
			set { dateTime = value; }
		}

		#endregion

		#region Instance fields

		/// <summary>
		/// Zero and null here mean not supplied, and GetProperties relies on that.
		/// </summary>
		private TimeSpan timeSpan;
		private DateTime? dateTime;

		#endregion
	}
}
