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
	/// a block with a dialog that allows raising of forest functional level.
	/// </summary>
	public class RaiseForestLevelOperationPanel : AdditionalOperationPanel
	{
		/// <summary>
		/// Creates the presenter implementation specific to this type of <see cref="AdditionalOperationPanel"/>.
		/// </summary>
		/// <returns>The created presenter.</returns>
		protected override IPresenter CreatePresenter()
		{
			return new RaiseForestLevelOperationPanelPresenter(this);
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
			// Differs from the domain panel's ID so both buttons can sit on one page without
			// client ID clashes.
			result.ID = "RaiseFLevelRBtn";
			parentControl.Controls.Add(result);

			// Forest-level resource strings; the layout is the same as the domain panel's.
			result.Caption = global::Resources.ManageDirectoryStrings.RaiseForestLevel;
			result.CaptionLabelCssClass = AdditionalOperationLinkCssClass;
			result.HighestLevelText = global::Resources.ManageDirectoryStrings.HighestForestLevelDescription;
			result.AvailableLevelsDropDownListCaption = global::Resources.ManageDirectoryStrings.SelectForestLevel;
			result.RaiseLevelWarning = global::Resources.ManageDirectoryStrings.RaiseForestWarning;

			result.DisabledHoverBehavior = true;

			return result;
		}
	}
}
