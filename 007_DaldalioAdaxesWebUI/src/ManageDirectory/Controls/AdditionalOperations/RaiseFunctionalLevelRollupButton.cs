/*
 * Builds the content of a rollup button for raising a functional level. The content has three
 * sections: a highest-level message, a cannot-raise warning with an icon, and a drop-down of
 * available levels with its own warning. A footer below them holds the Raise button. The sections,
 * drop-down and button are exposed through interface properties, and the interface's Init, Load
 * and PreRender events map to the control's own, so code holding the interface can fill them and
 * choose what shows. Nothing here decides which section is visible.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using DropDownList = Daldalio.Adaxes.Web.UI.Common.Controls.DropDownList;
using Button = Daldalio.Adaxes.Web.UI.Common.Controls.Button;
using Image = System.Web.UI.WebControls.Image;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.AdditionalOperations
{
	/// <summary>
	/// The <see cref="RollupButton"/> implementation responsible for displaying
	/// a block with a dialog that allows raising of functional level.
	/// </summary>
	public class RaiseFunctionalLevelRollupButton : RollupButton, IRaiseFunctionalLevelRollupButton
	{
		/// <summary>
		/// The root class is appended in BuildCssClass; the other classes are put on the section
		/// panels as they are built.
		/// </summary>
		private const string defaultCssClass = "raiseFLevelRBtn";
		private const string highestLevelPanelCssClass = "raiseFLevelRBtn-highestLevelPnl";
		private const string notAppropriateDCPanelCssClass = "raiseFLevelRBtn-canNotRaiseReasonPnl";
		private const string warningIconPanelCssClass = "raiseFLevelRBtn-warningIconPnl";
		private const string warningTextPanelCssClass = "raiseFLevelRBtn-warningTextPnl";
		private const string availableLevelsPanelCssClass = "raiseFLevelRBtn-availableLevelsPnl";
		private const string availableLevelsListPanelCssClass = "raiseFLevelRBtn-availableLevelsLinkPnl";
		private const string availableLevelsWarningPanelCssClass = "raiseFLevelRBtn-availableLevelsWarningPnl";

		private Panel highestLevelPanel;
		private Label highestLevelLabel;

		private Panel canNotRaiseReasonPanel;
		private Label canNotRaiseReasonLabel;

		private Panel availableLevelsPanel;
		private Label availableLevelsDropDownListLabel;
		private DropDownList availableLevelsDropDownList;
		private Label raiseLevelWarningLabel;

		private Panel footerPanel;
		private Button raiseLevelButton;

		/// <summary>
		/// These getters return the fields as they are, without EnsureChildControls, unlike the
		/// text properties below, so they give null if read before the content has been populated.
		/// </summary>
		public IPanel HighestLevelPanel
		{
			get { return highestLevelPanel; }
		}

		public IPanel CanNotRaiseReasonPanel
		{
			get { return canNotRaiseReasonPanel; }
		}

		public ILabel CanNotRaiseReasonLabel
		{
			get { return canNotRaiseReasonLabel; }
		}

		public IPanel AvailableLevelsPanel
		{
			get { return availableLevelsPanel; }
		}

		public IDropDownList AvailableLevelsDropDownList
		{
			get { return availableLevelsDropDownList; }
		}

		public IPanel FooterPanel
		{
			get { return footerPanel; }
		}

		public IButton RaiseLevelButton
		{
			get { return raiseLevelButton; }
		}

		/// <summary>
		/// The base adds its classes first and raiseFLevelRBtn is appended after them, so the root
		/// carries both; a null builder throws before the base runs.
		/// </summary>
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
		/// ContentPanel gets two siblings: an inner panel holding the highest-level, cannot-raise
		/// and available-levels sections in that order, then a footer with the Raise button.
		/// </summary>
		protected override void PopulateContentPanel()
		{
			Panel innerContentPanel = new Panel();
			ContentPanel.Controls.Add(innerContentPanel);

			innerContentPanel.CssClass = ContentPanelContentCssClass;

			CreateHighestLevelPanel(innerContentPanel);
			CreateNotAppropriateDCPanel(innerContentPanel);
			CreateAvailableLevelsPanel(innerContentPanel);

			footerPanel = new Panel();
			ContentPanel.Controls.Add(footerPanel);
			footerPanel.CssClass = ContentPanelFooterCssClass;

			raiseLevelButton = new Button();
			footerPanel.Controls.Add(raiseLevelButton);
			raiseLevelButton.CssClass = "button defaultButton";
			raiseLevelButton.ValidationGroup = "RaiseDomainLevel";
			raiseLevelButton.Text = global::Resources.ManageDirectoryStrings.Raise;

			// This must come after CreateAvailableLevelsPanel, which assigns availableLevelsPanel;
			// run earlier, FormParentElement would be null. The component pairs the footer's
			// button with the levels panel as its form element.
			FormSubmitComponent fsc = new FormSubmitComponent();
			ContentPanel.Controls.Add(fsc);
			fsc.SubmitButton = raiseLevelButton;
			fsc.FormParentElement = availableLevelsPanel;
		}

		public string HighestLevelText
		{
			get
			{
				// highestLevelLabel is assigned only while the content is populated, so
				// EnsureChildControls builds the child controls first; this is why the operation
				// panels can set this text right after creating the button.
				EnsureChildControls();
				return highestLevelLabel.Text;
			}
			set
			{
				EnsureChildControls();
				highestLevelLabel.Text = value;
			}
		}

		/// <summary>
		/// Same pattern: the caption next to the drop-down is stored on a label that only exists
		/// once the child tree is built.
		/// </summary>
		public string AvailableLevelsDropDownListCaption
		{
			get
			{
				EnsureChildControls();
				return availableLevelsDropDownListLabel.Text;
			}
			set
			{
				EnsureChildControls();
				availableLevelsDropDownListLabel.Text = value;
			}
		}

		public string RaiseLevelWarning
		{
			get
			{
				EnsureChildControls();
				return raiseLevelWarningLabel.Text;
			}
			set
			{
				EnsureChildControls();
				raiseLevelWarningLabel.Text = value;
			}
		}

		/// <summary>
		/// The label starts empty; its text comes only from HighestLevelText.
		/// </summary>
		private void CreateHighestLevelPanel(Panel mainPanel)
		{
			highestLevelPanel = new Panel();
			mainPanel.Controls.Add(highestLevelPanel);

			highestLevelPanel.CssClass = highestLevelPanelCssClass;

			highestLevelLabel = new Label();
			highestLevelPanel.Controls.Add(highestLevelLabel);
		}

		/// <summary>
		/// Layout: a panel classed clear holds an icon panel with a 16 by 16 warning image and a
		/// text panel whose label, exposed as CanNotRaiseReasonLabel, carries the reason.
		/// </summary>
		private void CreateNotAppropriateDCPanel(Panel mainPanel)
		{
			canNotRaiseReasonPanel = new Panel();
			mainPanel.Controls.Add(canNotRaiseReasonPanel);

			canNotRaiseReasonPanel.CssClass = notAppropriateDCPanelCssClass;

			Panel tablePanel = new Panel();
			canNotRaiseReasonPanel.Controls.Add(tablePanel);

			tablePanel.CssClass = "clear";

			Panel warningIconPanel = new Panel();
			tablePanel.Controls.Add(warningIconPanel);

			warningIconPanel.CssClass = warningIconPanelCssClass;	

			Image warningIcon = new Image();			
			warningIconPanel.Controls.Add(warningIcon);

			warningIcon.ImageUrl = CommonImages.BuildMessageTypeIconUrl("warning.small.png");
			warningIcon.Width = new Unit(16.0, UnitType.Pixel);
			warningIcon.Height = new Unit(16.0, UnitType.Pixel);

			Panel warningTextPanel = new Panel();
			tablePanel.Controls.Add(warningTextPanel);

			warningTextPanel.CssClass = warningTextPanelCssClass;

			canNotRaiseReasonLabel = new Label();
			warningTextPanel.Controls.Add(canNotRaiseReasonLabel);
		}

		/// <summary>
		/// A list panel holds the caption label and a 310-pixel drop-down; below it, a warning
		/// panel repeats the icon-plus-text layout of the cannot-raise section around
		/// raiseLevelWarningLabel.
		/// </summary>
		private void CreateAvailableLevelsPanel(Panel mainPanel)
		{
			availableLevelsPanel = new Panel();
			mainPanel.Controls.Add(availableLevelsPanel);

			availableLevelsPanel.CssClass = availableLevelsPanelCssClass;

			Panel availableLevelsListPanel = new Panel();
			availableLevelsPanel.Controls.Add(availableLevelsListPanel);

			availableLevelsListPanel.CssClass = availableLevelsListPanelCssClass;

			availableLevelsDropDownListLabel = new Label();
			availableLevelsListPanel.Controls.Add(availableLevelsDropDownListLabel);

			availableLevelsDropDownList = new DropDownList();			
			// With a fixed ID, the drop-down's name does not depend on its position among its
			// siblings.
			availableLevelsDropDownList.ID = "ALevelList";
			availableLevelsListPanel.Controls.Add(availableLevelsDropDownList);

			availableLevelsDropDownList.Width = new Unit(310.0, UnitType.Pixel);

			Panel availableLevelsWarningPanel = new Panel();
			availableLevelsPanel.Controls.Add(availableLevelsWarningPanel);

			availableLevelsWarningPanel.CssClass = availableLevelsWarningPanelCssClass + " clear";

			Panel warningIconPanel = new Panel();
			availableLevelsWarningPanel.Controls.Add(warningIconPanel);

			warningIconPanel.CssClass = warningIconPanelCssClass;

			Image warningIcon = new Image();
			warningIconPanel.Controls.Add(warningIcon);

			warningIcon.ImageUrl = CommonImages.BuildMessageTypeIconUrl("warning.small.png");
			warningIcon.Width = new Unit(16.0, UnitType.Pixel);
			warningIcon.Height = new Unit(16.0, UnitType.Pixel);

			Panel warningTextPanel = new Panel();
			availableLevelsWarningPanel.Controls.Add(warningTextPanel);

			warningTextPanel.CssClass = warningTextPanelCssClass;

			raiseLevelWarningLabel = new Label();
			warningTextPanel.Controls.Add(raiseLevelWarningLabel);
		}

		/// <summary>
		/// These explicit IControl events forward to the control's own Init, Load and PreRender, so
		/// subscribers holding the interface receive the page lifecycle events.
		/// </summary>
		event EventHandler IControl.Init
		{
			add { Init += value; }
			remove { Init -= value; }
		}

		event EventHandler IControl.Load
		{
			add { Load += value; }
			remove { Load -= value; }
		}

		event EventHandler IControl.PreRender
		{
			add { PreRender += value; }
			remove { PreRender -= value; }
		}
	}
}
