using System;
using System.Text;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Label=Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using TextBox=Daldalio.Adaxes.Web.UI.Common.Controls.TextBox;
using Daldalio.Adaxes.Web.UI.ValueProcessors;
using Daldalio.Adaxes.Web.Utils;
using Table = Daldalio.Adaxes.Web.UI.Common.Controls.Table;
using TableRow = Daldalio.Adaxes.Web.UI.Common.Controls.TableRow;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// A control for changing a user password.
	/// </summary>
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/ChangePasswordControl.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.ChangePasswordControl")]
	public class ChangePasswordControl : PasswordManagementControl,
										 IChangePasswordControl
	{
		#region constants

		private const string defaultCssClass = "changePwdCtrl";

		private const string passwordEditorsTableCssClass = "changePwdCtrl-editorsTbl";
		private const string oldPasswordRowCssClass = "changePwdCtrl-oldPwdRow";
		private const string newPasswordRowCssClass = "changePwdCtrl-newPwdRow";

		private const string labelsCssClass = "changePwdCtrl-labelsCell";
		private const string editorCssClass = "changePwdCtrl-editorCell";

		private const string newPasswordLabelCssClass = "changePwdCtrl-newPwdLbl";

		#endregion

		#region controls

		private PasswordEditor newPasswordEditor;

		private TextBox oldPasswordTextBox;

		#endregion

		#region IChangePasswordControl Members

		/// <summary>
		/// Gets the old user password entered by an administrator.
		/// </summary>
		public string OldPassword
		{
			get
			{
				// Child controls are created on demand, so the presenter can read the entered
				// values before the normal creation phase has run.
				EnsureChildControls();

				return oldPasswordTextBox.Text;
			}
		}

		/// <summary>
		/// Gets the new password entered by an administrator.
		/// </summary>
		public string NewPassword
		{
			get
			{
				EnsureChildControls();

				return newPasswordEditor.Value;
			}
		}

		/// <summary>
		/// Gets or sets the path to the target object whose password should be changed.
		/// </summary>
		public string TargetObjectPath
		{
			get
			{
				EnsureChildControls();

				// The path is passed on to the new-password editor, so it is only stored once the
				// child controls exist.
				return newPasswordEditor.TargetObjectPath;
			}
			set
			{
				EnsureChildControls();

				newPasswordEditor.TargetObjectPath = value;
			}
		}

		#endregion

		/// <summary>
		/// Builds the CSS class for this control.
		/// </summary>
		/// <param name="cssClassBuilder">A <see cref="System.Text.StringBuilder"/> object that is used to build CSS class for this control.</param>
		/// <exception cref="T:System.ArgumentNullException"><paramref name="cssClassBuilder"/> is <see langword="null"/>.</exception>
		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
		}

		/// <summary>
		/// Creates the presenter for this control.
		/// </summary>
		/// <returns>The <see cref="IPresenter"/> object.</returns>
		protected override IPresenter CreatePresenter()
		{
			return new ChangePasswordControlPresenter(this);
		}

		/// <summary>
		/// Populates the <see cref="PasswordManagementControl.ContentPanel"/> with child controls.
		/// </summary>
		protected override void PopulateContentPanel()
		{
			Table currentPasswordTable = new Table();
			ContentPanel.Controls.Add(currentPasswordTable);
			currentPasswordTable.CssClass = passwordEditorsTableCssClass;

			TableRow oldPasswordRow = new TableRow();
			currentPasswordTable.Rows.Add(oldPasswordRow);
			oldPasswordRow.CssClass = oldPasswordRowCssClass;

			TableCell oldPasswordLabelsCell = new TableCell();
			oldPasswordRow.Cells.Add(oldPasswordLabelsCell);
			oldPasswordLabelsCell.CssClass = labelsCssClass;

			Label oldPasswordLabel = new Label();
			oldPasswordLabelsCell.Controls.Add(oldPasswordLabel);
			oldPasswordLabel.Text = ManageDirectoryStrings.OldPasswordColon;
			oldPasswordLabel.CssClass = "fieldName";

			TableCell oldPasswordEditorCell = new TableCell();
			oldPasswordRow.Cells.Add(oldPasswordEditorCell);
			oldPasswordEditorCell.CssClass = editorCssClass;

			// The ID is set so the show/hide extender below can find this box through
			// TargetControlID.
			oldPasswordTextBox = new SecurePasswordBox();
			oldPasswordTextBox.ID = "OldPwd";
			oldPasswordEditorCell.Controls.Add(oldPasswordTextBox);
			oldPasswordTextBox.CssClass = "textBox";

			// The extender must be in the same naming container as the box for TargetControlID to
			// resolve, so it is added to the same cell.
			ShowHidePasswordExtender showHideOldPasswordExtender = new ShowHidePasswordExtender();
			oldPasswordEditorCell.Controls.Add(showHideOldPasswordExtender);
			showHideOldPasswordExtender.TargetControlID = oldPasswordTextBox.ID;

			TableRow newPasswordRow = new TableRow();
			currentPasswordTable.Rows.Add(newPasswordRow);
			newPasswordRow.CssClass = newPasswordRowCssClass;

			TableCell newPasswordLabelsCell = new TableCell();
			newPasswordRow.Cells.Add(newPasswordLabelsCell);
			newPasswordLabelsCell.CssClass = labelsCssClass;

			Label newPasswordLabel = new Label();
			newPasswordLabelsCell.Controls.Add(newPasswordLabel);
			newPasswordLabel.CssClass = "changePwdCtrl-newPwdLbl fieldName";
			newPasswordLabel.Text = ManageDirectoryStrings.NewPasswordColon;

			// Both labels share one cell because PasswordEditor renders the new password field and
			// its confirmation field together in the next cell.
			Label passwordConfirmationLabel = new Label();
			newPasswordLabelsCell.Controls.Add(passwordConfirmationLabel);
			passwordConfirmationLabel.Text = ManageDirectoryStrings.ConfirmationColon;
			passwordConfirmationLabel.CssClass = "fieldName";

			TableCell newPasswordEditorCell = new TableCell();
			newPasswordRow.Cells.Add(newPasswordEditorCell);
			newPasswordEditorCell.CssClass = editorCssClass;

			newPasswordEditor = new PasswordEditor();
			newPasswordEditorCell.Controls.Add(newPasswordEditor);
		}

		/// <summary>
		/// Gets or sets the group of controls to be validated against each other when control validation is performed during form/page execution.
		/// </summary>
		/// <returns>The name of a control validation group. The default value is an empty <see cref="T:System.String"/>.</returns>
		public string ValidationGroup
		{
			get
			{
				EnsureChildControls();

				// Only the new password editor takes part in the validation group; the old
				// password box is not given one.
				return newPasswordEditor.ValidationGroup;
			}
			set
			{
				EnsureChildControls();

				newPasswordEditor.ValidationGroup = value;
			}
		}
	}
}
