/*
 * Display defaults for password-related options: visibility, read-only state, the initial values
 * of three password flags, and a switch for single-user use.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	public class AllPasswordRelatedOptionsDto
	{
		public bool Visible
		{
			get;
			set;
		}

		public bool ReadOnly
		{
			get;
			set;
		}

		public bool MustChangePasswordDefaultValue
		{
			get;
			set;
		}

		public bool CannotChangePasswordDefaultValue
		{
			get;
			set;
		}

		public bool PasswordNeverExpiresDefaultValue
		{
			get;
			set;
		}

		public bool UseCurrentOptionsForSingleUser
		{
			get;
			set;
		}
	}
}
