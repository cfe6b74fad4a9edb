/*
 * Carries three optional password flags for a reset; each is nullable so a caller can set it true,
 * set it false, or leave it null.
 */
namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class ResetPasswordOptions
	{
		/// <summary>
		/// Each field is read and written only through its matching property, with no validation or
		/// rule linking them.
		/// </summary>
		bool? cannotChangePassword;
		bool? mustChangePassword;
		bool? passwordNeverExpires;

		/// <summary>
		/// Initializes a new instance of the ADSI Web <see cref="ResetPasswordOptions"/> class.
		/// </summary>
		public ResetPasswordOptions(bool? cannotChangePassword, bool? mustChangePassword, bool? passwordNeverExpires)
		{
			this.cannotChangePassword = cannotChangePassword;
			this.mustChangePassword = mustChangePassword;
			this.passwordNeverExpires = passwordNeverExpires;
		}

		public bool? CannotChangePassword
		{
			get { return cannotChangePassword; }
			set { cannotChangePassword = value; }
		}
		
		public bool? MustChangePassword
		{
			get { return mustChangePassword; }
			set { mustChangePassword = value; }
		}

		public bool? PasswordNeverExpires
		{
			get { return passwordNeverExpires; }
			set { passwordNeverExpires = value; }
		}
	}
}
