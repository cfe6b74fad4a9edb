/*
 * Password change variant of the password management presenter, supplying the change-password
 * custom message as the text its base shows above the control.
 */
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Home;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	public class ChangePasswordControlPresenter : PasswordManagementControlPresenter
	{
		#region Constructors

		/// <summary>
		/// The public constructor uses the shared PasswordManagementInfo.Instance; the internal one
		/// accepts any instance.
		/// </summary>
		public ChangePasswordControlPresenter(PasswordManagementControlPresenter._IPasswordManagementControl view)
			: this(view, PasswordManagementInfo.Instance)
		{ }

		internal ChangePasswordControlPresenter(PasswordManagementControlPresenter._IPasswordManagementControl view, PasswordManagementInfo passwordManagementInfo)
			: base(view, passwordManagementInfo)
		{ }

		#endregion

		#region Methods

		protected override string GetCustomMessage()
		{
			return PasswordManagementInfo.ChangePasswordCustomMessage;
		}

		#endregion
	}
}
