using System;
using System.Web.UI;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.AdditionalOperations
{
	/// <summary>
	/// The <see cref="AdditionalOperationPanel"/> implementation responsible for displaying
	/// a link to the Edit User dialog Advanced tab.
	/// </summary>
	public class EditUserAdvancedParametersOperationPanel : AdditionalOperationPanel
	{
		/// <summary>
		/// Creates the presenter implementation specific to this type of <see cref="AdditionalOperationPanel"/>.
		/// </summary>
		/// <returns>The created presenter.</returns>
		protected override IPresenter CreatePresenter()
		{
			return new EditUserAdvancedParametersOperationPanelPresenter(this);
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

			// No URL is set here; the link is left without a target in this code.
			HyperLink result = new HyperLink();
			parentControl.Controls.Add(result);

			result.Text = global::Resources.ManageDirectoryStrings.AdvancedLink;
			result.CssClass = AdditionalOperationLinkCssClass;

			return result;
		}
	}
}
