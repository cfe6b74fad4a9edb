/*
 * Dialog holding a single ResetPasswordControl. The control is created when the content panel is
 * populated and is exposed through a typed property and through IResetPasswordDialog. A default
 * title and validation group are filled in only when none was set. The dialog's validation group
 * is pushed down to the inner control, and the IControl events are routed to the control's own
 * events.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	using System;
	using System.Text;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Daldalio.Adaxes.Web.Common.Controls;
	using Daldalio.Adaxes.Web.ManageDirectory.Controls;
	using Daldalio.Adaxes.Web.UI.Common;
	using Daldalio.Adaxes.Web.UI.Common.Controls;
	using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
	using Daldalio.Adaxes.Web.Utils;

	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/ResetPasswordDialog.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.ResetPasswordDialog")]
	public class ResetPasswordDialog : Dialog, IResetPasswordDialog
	{
		private const string cssClass = "resetPwdDlg";
		private const string validationGroup = "ResetPassword";

		private ResetPasswordControl resetPasswordControl;

		public ResetPasswordDialog()
		{
			// Set in the constructor, so a width given in markup or later code overrides it.
			this.DialogWidth = 450;
		}

		IResetPasswordControl IResetPasswordDialog.ResetPasswordControl
		{
			get { return this.ResetPasswordControl; }
		}

		protected override void PopulateContentPanel()
		{
			this.resetPasswordControl = new ResetPasswordControl();
			this.resetPasswordControl.ID = "RPwdCtrl";
			this.ContentPanel.Controls.Add(this.resetPasswordControl);

			// Defaults apply only to empty values, so a title or group set earlier is kept.
			if (String.IsNullOrEmpty(this.Title))
			{
				this.Title = global::Resources.ManageDirectoryStrings.ResetPassword;
			}

			if (String.IsNullOrEmpty(this.ValidationGroup))
			{
				this.ValidationGroup = validationGroup;
			}
		}

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, cssClass);
		}

		protected override void UpdateValidationGroup()
		{
			base.UpdateValidationGroup();
			// Goes through the property rather than the field, so child controls are built before
			// the group is assigned.
			this.ResetPasswordControl.ValidationGroup = this.ValidationGroup;
		}

		public ResetPasswordControl ResetPasswordControl
		{
			get
			{
				// The field stays null until PopulateContentPanel has run, so child controls are
				// ensured before it is returned.
				this.EnsureChildControls();
				return this.resetPasswordControl;
			}
		}

		/// <summary>
		/// The explicit interface events simply add and remove handlers on the control's own Init,
		/// Load and PreRender events.
		/// </summary>
		event EventHandler IControl.Init
		{
			add { this.Init += value; }
			remove { this.Init -= value; }
		}

		event EventHandler IControl.Load
		{
			add { this.Load += value; }
			remove { this.Load -= value; }
		}

		event EventHandler IControl.PreRender
		{
			add { this.PreRender += value; }
			remove { this.PreRender -= value; }
		}
	}
}
