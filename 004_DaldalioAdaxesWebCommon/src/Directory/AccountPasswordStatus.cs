/*
 * Wraps a combination of account and password status flags from the web UI browsing interop. Each
 * property reports one flag as a read-only boolean. The raw value stays available, unchanged,
 * through Flags.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;

using ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM =
	Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing.ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class AccountPasswordStatus
	{
		/// <summary>
		/// More than one bit can be set at once. For example, an account can be disabled and have
		/// an expired password at the same time.
		/// </summary>
		private ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM flags;

		public AccountPasswordStatus(ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM flags)
		{
			this.flags = flags;
		}

		public bool IsAccountDisabled
		{
			get
			{
				// Masks out all other bits and compares the rest with the constant. The result is
				// true only when every bit of that constant is set, whatever other flags are
				// present.
				return (this.flags & ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM.ADM_WEBUI_ACCOUNT_PSTAT_ACCT_DISABLED) 
					== ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM.ADM_WEBUI_ACCOUNT_PSTAT_ACCT_DISABLED;
			}
		}

		public bool IsAccountLockedOut
		{
			get
			{
				return (this.flags & ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM.ADM_WEBUI_ACCOUNT_PSTAT_ACCT_LOCKED_OUT) 
					== ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM.ADM_WEBUI_ACCOUNT_PSTAT_ACCT_LOCKED_OUT;
			}
		}

		public bool IsAccountExpiried
		{
			get
			{
				return (this.flags & ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM.ADM_WEBUI_ACCOUNT_PSTAT_ACCT_EXPIRED)
					== ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM.ADM_WEBUI_ACCOUNT_PSTAT_ACCT_EXPIRED;
			}
		}

		public bool IsAccountExpiringSoon
		{
			get
			{
				return (this.flags & ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM.ADM_WEBUI_ACCOUNT_PSTAT_ACCT_EXPIRING_SOON)
					== ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM.ADM_WEBUI_ACCOUNT_PSTAT_ACCT_EXPIRING_SOON;
			}
		}

		public bool IsPasswordExpired
		{
			get
			{
				return (this.flags & ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM.ADM_WEBUI_ACCOUNT_PSTAT_PWD_EXPIRED)
					== ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM.ADM_WEBUI_ACCOUNT_PSTAT_PWD_EXPIRED;
			}
		}

		public bool IsPasswordExpiringSoon
		{
			get
			{
				return (this.flags & ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM.ADM_WEBUI_ACCOUNT_PSTAT_PWD_EXPIRING_SOON)
					== ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM.ADM_WEBUI_ACCOUNT_PSTAT_PWD_EXPIRING_SOON;
			}
		}

		/// <summary>
		/// The value exactly as passed to the constructor, for callers that test combinations or
		/// pass it on.
		/// </summary>
		public ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM Flags
		{
			get { return this.flags; }
		}
	}
}
