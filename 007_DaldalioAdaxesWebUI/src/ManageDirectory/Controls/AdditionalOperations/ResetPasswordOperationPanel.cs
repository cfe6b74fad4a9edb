using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.AdditionalOperations
{
	/// <summary>
	/// The <see cref="AdditionalOperationPanel"/> implementation responsible for displaying
	/// a block with a dialog that allows resetting password.
	/// </summary>
	public class ResetPasswordOperationPanel : AdditionalOperationPanel
	{
		/// <summary>
		/// Creates the presenter implementation specific to this type of <see cref="AdditionalOperationPanel"/>.
		/// </summary>
		/// <returns>The created presenter.</returns>
		protected override IPresenter CreatePresenter()
		{
			return new ResetPasswordOperationPanelPresenter(this);
		}

		/// <summary>
		/// Creates the main control of panel using the provided parent control.
		/// </summary>
		/// <param name="parentControl">The panel's parent control.</param>
		/// <returns>The panel's main control.</returns>
		protected override Control CreateMainControl(Control parentControl)
		{
			if (parentControl == null)
			{
				throw new ArgumentNullException("parentControl");
			}

			DialogHyperLink result = new DialogHyperLink();			
			parentControl.Controls.Add(result);

			result.LinkText = global::Resources.ManageDirectoryStrings.ResetPassword;
			result.LinkCssClass = AdditionalOperationLinkCssClass;

			// The dialog is given its own ID and handed to the link, which owns showing it.
			ResetPasswordDialog dialog = new ResetPasswordDialog();
			dialog.ID = "ResetPwdDlg";
			result.Dialog = dialog;

			return result;
		}
	}
}
