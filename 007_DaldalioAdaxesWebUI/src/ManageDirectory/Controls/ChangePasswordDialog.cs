using System;
using Resources;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.UI.ValueProcessors;
using HtmlUtils = Daldalio.Adaxes.Web.Utils.HtmlUtils;
using IControl = Daldalio.Adaxes.Web.Common.Controls.IControl;
using IDialog = Daldalio.Adaxes.Web.Common.Controls.IDialog;
using IDialogBase = Daldalio.Adaxes.Web.Common.Controls.IDialogBase;
using IWebControl = Daldalio.Adaxes.Web.Common.Controls.IWebControl;
using VerticalAlign = System.Web.UI.WebControls.VerticalAlign;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// A change password dialog.
	/// </summary>
	[ClientScriptComponentType("Daldalio.Adaxes.ChangePasswordDialog")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/ChangePasswordDialog.js")]
	public class ChangePasswordDialog : Dialog, IChangePasswordDialog
	{
		#region constants

		private const string cssClass = "changePwdDlg";
		private const string validationGroup = "ChangePassword";

		#endregion

		private ChangePasswordControl changePasswordControl;

		/// <summary>
		/// Initializes a new instance of <see cref="ChangePasswordDialog"/> class.
		/// </summary>
		public ChangePasswordDialog()
		{
			// Fixed dialog width in pixels.
			DialogWidth = 470;
		}

		/// <summary>
		/// Gets <see cref="IChangePasswordControl"/> created for this dialog.
		/// </summary>
		public IChangePasswordControl ChangePasswordControl
		{
			get
			{
				EnsureChildControls();

				return changePasswordControl;
			}
		}

		/// <summary>
		/// Builds the CSS class for this control.
		/// </summary>
		/// <param name="cssClassBuilder">A <see cref="System.Text.StringBuilder"/> object that is used to build CSS class for this control.</param>
		/// <exception cref="T:System.ArgumentNullException"><paramref name="cssClassBuilder"/> is <see langword="null"/>.</exception>
		protected override void BuildCssClass(System.Text.StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, cssClass);
		}

		/// <summary>
		/// When overridden populates the <see cref="Dialog.ContentPanel"/> with child controls.
		/// </summary>
		protected override void PopulateContentPanel()
		{
			changePasswordControl = new ChangePasswordControl();
			changePasswordControl.ID = "CPwdCtrl";
			ContentPanel.Controls.Add(changePasswordControl);

			// Title and ValidationGroup are set here only if the page has left them empty, so
			// values set in markup are kept.
			if (string.IsNullOrEmpty(Title))
			{
				Title = ManageDirectoryStrings.ChangePassword;
			}

			if (string.IsNullOrEmpty(ValidationGroup))
			{
				// Setting ValidationGroup probably causes UpdateValidationGroup to run, which
				// passes the group down to the child control created above.
				ValidationGroup = validationGroup;
			}
		}

		/// <summary>
		/// Updates <see cref="Dialog.ValidationGroup"/> on child controls.
		/// </summary>
		protected override void UpdateValidationGroup()
		{
			// The group can be set before children exist, so they are created first to make sure
			// changePasswordControl is not null.
			EnsureChildControls();

			changePasswordControl.ValidationGroup = ValidationGroup;
		}
	}
}
