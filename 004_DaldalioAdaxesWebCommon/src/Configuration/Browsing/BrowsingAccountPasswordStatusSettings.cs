using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;

namespace Daldalio.Adaxes.Web.Common.Configuration.Browsing
{
	/// <summary>
	/// Represents WebUI settings for account and password status display.
	/// </summary>
	public class BrowsingAccountPasswordStatusSettings
	{
		/// <summary>
		/// Both periods default to 7 days, used only when the caller passes null; an explicit
		/// value, including 0 or a negative number, is kept as given.
		/// </summary>
		private const int AccountExpirationAfterDaysDefaultValue = 7;
		private const int PasswordExpirationAfterDaysDefaultValue = 7;

		private readonly bool displayStatusEnabled;

		private readonly ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM displayStatus;
		private readonly int accountExpirationAfterDays;
		private readonly int passwordExpirationAfterDays;

		/// <summary>
		/// Creates an instance of the <see cref="BrowsingAccountPasswordStatusSettings"/> class.
		/// </summary>
		/// <param name="displayStatusEnabled">
		/// <c>True</c> means that display of account/password status is enabled
		/// and certain icons are shown in the property page of a user or a user template
		/// depending on the value of the <paramref name="displayStatus"/> parameter.
		/// </param>
		/// <param name="displayStatus">
		/// The value that specifies what statuses are displayed.
		/// </param>
		/// <param name="accountExpirationAfterDays">
		/// The period in days during which a date or time that marks account expiration is shown.
		/// </param>
		/// <param name="passwordExpirationAfterDays">
		/// The period in days during which a date or time that marks password expiration is shown.
		/// </param>
		public BrowsingAccountPasswordStatusSettings(bool displayStatusEnabled,
			ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM displayStatus,
			int? accountExpirationAfterDays, int? passwordExpirationAfterDays)
		{
			this.displayStatusEnabled = displayStatusEnabled;
			this.displayStatus = displayStatus;
			// For example, null gives 7 days while 0 stays 0, so callers must pass null, not 0, to
			// get the default.
			this.accountExpirationAfterDays = accountExpirationAfterDays ?? AccountExpirationAfterDaysDefaultValue;
			this.passwordExpirationAfterDays = passwordExpirationAfterDays ?? PasswordExpirationAfterDaysDefaultValue;
		}

		/// <summary>
		/// Indicates whether display of account/password status is enabled in Self Service Interface.
		/// </summary>
		public bool DisplayStatusEnabled
		{
			get { return displayStatusEnabled; }
		}

		/// <summary>
		/// Determines what account and password status icons are shown
		/// in the Self Service Interface, if display of account/password status is enabled.
		/// </summary>
		public ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM DisplayStatus
		{
			get { return displayStatus; }
		}

		/// <summary>
		/// Defines the period in days during which a date or time that marks account expiration is shown.
		/// </summary>
		public int AccountExpirationAfterDays
		{
			get { return accountExpirationAfterDays; }
		}

		/// <summary>
		/// Defines the period in days during which a date or time that marks password expiration is shown.
		/// </summary>
		public int PasswordExpirationAfterDays
		{
			get { return passwordExpirationAfterDays; }
		}
	}
}
