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
	/// a block with a dialog that allows raising of domain functional level.
	/// </summary>
	public class RaiseDomainLevelOperationPanel : AdditionalOperationPanel
	{
		/// <summary>
		/// Creates the presenter implementation specific to this type of <see cref="AdditionalOperationPanel"/>.
		/// </summary>
		/// <returns>The created presenter.</returns>
		protected override IPresenter CreatePresenter()
		{
			return new RaiseDomainLevelOperationPanelPresenter(this);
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

			RaiseFunctionalLevelRollupButton result = new RaiseFunctionalLevelRollupButton();
			// The fixed ID keeps the client IDs of child controls stable across postbacks; the
			// forest panel uses a different ID so both can sit on one page.
			result.ID = "RaiseDLevelRBtn";
			parentControl.Controls.Add(result);

			// Only the captions and texts differ from the forest panel; the rollup button is
			// shared.
			result.Caption = global::Resources.ManageDirectoryStrings.RaiseDomainLevel;
			result.CaptionLabelCssClass = AdditionalOperationLinkCssClass;
			result.HighestLevelText = global::Resources.ManageDirectoryStrings.HighestDomainLevelDescription;
			result.AvailableLevelsDropDownListCaption = global::Resources.ManageDirectoryStrings.SelectDomainLevel;
			result.RaiseLevelWarning = global::Resources.ManageDirectoryStrings.RaiseDomainWarning;

			// Hover is disabled, as on the other rollup panels here.
			result.DisabledHoverBehavior = true;

			return result;
		}
	}
}
