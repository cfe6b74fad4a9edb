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
	/// a block with a list of Exchange tasks.
	/// </summary>
	public class ExchangeTaskOperationPanel : AdditionalOperationPanel
	{
		/// <summary>
		/// Creates the presenter implementation specific to this type of <see cref="AdditionalOperationPanel"/>.
		/// </summary>
		/// <returns>The created presenter.</returns>
		protected override IPresenter CreatePresenter()
		{
			return new ExchangeTaskOperationPanelPresenter(this);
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

			// Added to the parent before the caption class is set, so the child joins the control
			// tree first.
			ExchangeTasksRollupButton result = new ExchangeTasksRollupButton();
			parentControl.Controls.Add(result);

			result.CaptionLabelCssClass = AdditionalOperationLinkCssClass;
			// Hover is disabled on this rollup button, as on the other rollup panels here.
			result.DisabledHoverBehavior = true;

			return result;
		}
	}
}
