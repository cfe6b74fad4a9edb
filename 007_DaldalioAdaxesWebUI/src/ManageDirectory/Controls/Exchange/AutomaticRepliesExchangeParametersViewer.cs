/*
 * Shows a mailbox's automatic-reply settings and hands the data work to
 * AutomaticRepliesExchangeParametersViewerPresenter, created in CreatePresenter. LoadParameters
 * passes the loaded parameters straight to that presenter. The presenter reaches the child
 * controls only through the explicit interface properties, and each of those calls
 * EnsureChildControls first, so it may touch them before ASP.NET builds the tree. The one value
 * that flows the other way is ExternalAudience. It is stored and only applied in OnPreRender,
 * where it fills the reply-to text and styles the outside-organization title.
 */
using System;
using System.Text;

using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

using ILabel = Daldalio.Adaxes.Web.Common.Controls.ILabel;
using IPanel = Daldalio.Adaxes.Web.Common.Controls.IPanel;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using Table = System.Web.UI.WebControls.Table;
using TableRow = System.Web.UI.WebControls.TableRow;
using TableCell = System.Web.UI.WebControls.TableCell;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	public class AutomaticRepliesExchangeParametersViewer
		: ExchangeParametersViewer,
		  AutomaticRepliesExchangeParametersViewerPresenter._IAutomaticRepliesExchangeParametersViewer
	{
		#region Constants

		/// <summary>
		/// BuildCssClass appends this class to the root element; the other classes below mark parts
		/// of the tree built in CreateChildControls.
		/// </summary>
		private const string defaultCssClass = "autoRepliesViewer";
		private const string messageAreaCssClass = "autoRepliesViewer-messageArea";
		private const string autoReplyToTitleCssClass = "autoRepliesViewer-autoReplyToTitle";
		private const string disabledTitleCssClass = "autoRepliesViewer-disabledTitle";
		private const string titleTipPanelCssClass = "autoRepliesViewer-titleTip";

		#endregion

		#region Fields

		/// <summary>
		/// Shown when automatic replies are off; CreateChildControls sets its message once.
		/// </summary>
		private DisabledParameterPanel disabledOofPanel;
		/// <summary>
		/// Holds the date-range row and both the inside-organization and outside-organization
		/// sections.
		/// </summary>
		private Panel enabledOofPanel;
		private Label dateRangeLabel;
		private Panel insideOrgPanel;
		private Label insideOrgMsgLabel;
		private ExchangePropertiesTable outsideOrgTitleTable;
		/// <summary>
		/// Starts with the "titlePanel" class; OnPreRender appends a further class chosen by
		/// externalAudience.
		/// </summary>
		private IconLink outsideOrgTitleLabel;
		/// <summary>
		/// Holds the "(Off)" style label beside the outside-organization title and is created
		/// hidden.
		/// </summary>
		private Panel outsideOrgTitleTipPanel;
		private Panel outsideOrgPanel;
		private Panel outsideOrgMsgPanel;
		private Label outsideOrgMsgLabel;
		private Panel autoReplyToPanel;
		private Label autoReplyToLabel;
		private Panel outsideOrgSeparatorPanel;

		/// <summary>
		/// Set only through the interface setter and read only in OnPreRender. If the setter never
		/// runs, the field keeps the enum's default value, and only the KNOWN, ALL and NONE members
		/// change the output.
		/// </summary>
		private ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM externalAudience;

		#endregion

		#region AutomaticRepliesExchangeParametersViewerPresenter._IAutomaticRepliesExchangeParametersViewer implementation

		/// <summary>
		/// Each interface getter calls EnsureChildControls before returning its field, so the field
		/// has already been assigned even when the presenter runs before the control tree is built.
		/// </summary>
		IPanel AutomaticRepliesExchangeParametersViewerPresenter._IAutomaticRepliesExchangeParametersViewer.DisabledOofPanel
		{
			get
			{
				EnsureChildControls();
				return disabledOofPanel;
			}
		}

		IPanel AutomaticRepliesExchangeParametersViewerPresenter._IAutomaticRepliesExchangeParametersViewer.EnabledOofPanel
		{
			get
			{
				EnsureChildControls();
				return enabledOofPanel;
			}
		}

		ILabel AutomaticRepliesExchangeParametersViewerPresenter._IAutomaticRepliesExchangeParametersViewer.DateRangeLabel
		{
			get
			{
				EnsureChildControls();
				return dateRangeLabel;
			}
		}

		IPanel AutomaticRepliesExchangeParametersViewerPresenter._IAutomaticRepliesExchangeParametersViewer.InsideOrgPanel
		{
			get
			{
				EnsureChildControls();
				return insideOrgPanel;
			}
		}

		IPanel AutomaticRepliesExchangeParametersViewerPresenter._IAutomaticRepliesExchangeParametersViewer.OutsideOrgTitleTipPanel
		{
			get
			{
				EnsureChildControls();
				return outsideOrgTitleTipPanel;
			}
		}

		ILabel AutomaticRepliesExchangeParametersViewerPresenter._IAutomaticRepliesExchangeParametersViewer.InsideOrgMsgLabel
		{
			get
			{
				EnsureChildControls();
				return insideOrgMsgLabel;
			}
		}

		IPanel AutomaticRepliesExchangeParametersViewerPresenter._IAutomaticRepliesExchangeParametersViewer.OutsideOrgPanel
		{
			get
			{
				EnsureChildControls();
				return outsideOrgPanel;
			}
		}

		IPanel AutomaticRepliesExchangeParametersViewerPresenter._IAutomaticRepliesExchangeParametersViewer.AutoReplyToPanel
		{
			get
			{
				EnsureChildControls();
				return autoReplyToPanel;
			}
		}

		IPanel AutomaticRepliesExchangeParametersViewerPresenter._IAutomaticRepliesExchangeParametersViewer.OutsideOrgMsgPanel
		{
			get
			{
				EnsureChildControls();
				return outsideOrgMsgPanel;
			}
		}

		ILabel AutomaticRepliesExchangeParametersViewerPresenter._IAutomaticRepliesExchangeParametersViewer.OutsideOrgMsgLabel
		{
			get
			{
				EnsureChildControls();
				return outsideOrgMsgLabel;
			}
		}

		IPanel AutomaticRepliesExchangeParametersViewerPresenter._IAutomaticRepliesExchangeParametersViewer.OutsideOrgSeparatorPanel
		{
			get
			{
				EnsureChildControls();
				return outsideOrgSeparatorPanel;
			}
		}

		/// <summary>
		/// Write-only: the value is just stored and takes effect when OnPreRender runs, so setting
		/// it at any time before rendering is enough.
		/// </summary>
		ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM AutomaticRepliesExchangeParametersViewerPresenter._IAutomaticRepliesExchangeParametersViewer.ExternalAudience
		{
			set
			{
				externalAudience = value;
			}
		}

		#endregion

		#region ControlBase members

		/// <summary>
		/// The presenter receives this control as its view, and it reaches the child controls
		/// through the interface members above.
		/// </summary>
		protected override IPresenter CreatePresenter()
		{
			return new AutomaticRepliesExchangeParametersViewerPresenter(this);
		}

		/// <summary>
		/// The cast assumes Presenter is the instance made by CreatePresenter.
		/// </summary>
		protected override void LoadParameters(IAdmExchangeMailParameters parameters)
		{
			((AutomaticRepliesExchangeParametersViewerPresenter)Presenter).LoadParameters(parameters);
		}

		/// <summary>
		/// Builds two sibling panels, one for replies off and one for replies on. The enabled panel
		/// holds a properties table with the date-range row, then the inside-organization section
		/// (title and message pane), then the outside-organization section (title row with the
		/// reply-to audience, message pane and separator).
		/// </summary>
		protected override void CreateChildControls()
		{
			// Base children are added first, so the controls below follow them in the child order.
			base.CreateChildControls();

			this.enabledOofPanel = new Panel();
			Controls.Add(enabledOofPanel);

			this.disabledOofPanel = new DisabledParameterPanel();
			Controls.Add(disabledOofPanel);
			disabledOofPanel.Message = global::Resources.ManageDirectoryStrings.AutomaticRepliesDisabled;

			ExchangePropertiesTable enabledOofTable = new ExchangePropertiesTable();
			enabledOofPanel.Controls.Add(enabledOofTable);

			dateRangeLabel = new Label();
			ExchangePropertyRow dateRangeRow = enabledOofTable.AddRow(global::Resources.ManageDirectoryStrings.AutomaticRepliesEnabled, dateRangeLabel, false, true);
			dateRangeRow.CssClass = "firstRow";

			insideOrgPanel = new Panel();
			enabledOofPanel.Controls.Add(insideOrgPanel);
			insideOrgPanel.CssClass = PropertySetPanelCssClass;

			var titleTable = new Table();
			insideOrgPanel.Controls.Add(titleTable);

			var titleRow = new TableRow();
			titleTable.Rows.Add(titleRow);

			var titleColumnCell = new TableCell();
			titleRow.Cells.Add(titleColumnCell);

			var titleIconLink = new IconLink(global::Resources.ManageDirectoryStrings.InsideMyOrganization, 0, 16, "exPropertyAutoReplies-icon");
			titleIconLink.CssClass = "coloredTitle titlePanel";
			titleColumnCell.Controls.Add(titleIconLink);

			var insideOrgMsgPanel = new Panel();
			insideOrgPanel.Controls.Add(insideOrgMsgPanel);
			insideOrgMsgPanel.CssClass = "defaultPane  pane " + messageAreaCssClass;

			insideOrgMsgLabel = new Label();
			insideOrgMsgPanel.Controls.Add(insideOrgMsgLabel);

			outsideOrgPanel = new Panel();
			enabledOofPanel.Controls.Add(outsideOrgPanel);
			outsideOrgPanel.CssClass = PropertySetPanelCssClass;

			outsideOrgTitleTable = new ExchangePropertiesTable();
			outsideOrgPanel.Controls.Add(outsideOrgTitleTable);

			outsideOrgTitleLabel = new IconLink(global::Resources.ManageDirectoryStrings.OutsideOrganization, 1, 16, "exPropertyAutoReplies-icon");
			outsideOrgTitleLabel.CssClass = "titlePanel";
			Panel outsideOrgTitleContainer = new Panel();
			outsideOrgTitleContainer.Controls.Add(outsideOrgTitleLabel);
			outsideOrgTitleTipPanel = new Panel();
			outsideOrgTitleContainer.Controls.Add(outsideOrgTitleTipPanel);
			outsideOrgTitleTipPanel.CssClass = "inline-block "+titleTipPanelCssClass;

			// Wraps the localized Off text in parentheses. The tip stays hidden until something
			// makes it visible through OutsideOrgTitleTipPanel.
			outsideOrgTitleTipPanel.Controls.Add(new Label { Text = String.Format("({0})", global::Resources.ManageDirectoryStrings.Off) });
			outsideOrgTitleTipPanel.Visible = false;

			autoReplyToPanel = new Panel();
			// The title container and the reply-to panel become one property row, which goes into
			// the outside-organization title table and not into enabledOofTable.
			ExchangePropertyRow autoReplyToRow = ExchangeParametersViewer.CreatePropertyViewRow(outsideOrgTitleContainer, autoReplyToPanel, false);
			outsideOrgTitleTable.AddRow(autoReplyToRow, false);
			Label autoReplyToTitleLabel = new Label();
			autoReplyToPanel.Controls.Add(autoReplyToTitleLabel);
			autoReplyToTitleLabel.Text = global::Resources.ManageDirectoryStrings.AutoReplyTo;
			autoReplyToTitleLabel.CssClass = autoReplyToTitleCssClass;
			// Left empty here; OnPreRender fills it only for the KNOWN and ALL audiences.
			autoReplyToLabel = new Label();
			autoReplyToPanel.Controls.Add(autoReplyToLabel);

			outsideOrgMsgPanel = new Panel();
			outsideOrgPanel.Controls.Add(outsideOrgMsgPanel);
			outsideOrgMsgPanel.CssClass = "defaultPane  pane " + messageAreaCssClass;

			outsideOrgMsgLabel = new Label();
			outsideOrgMsgPanel.Controls.Add(outsideOrgMsgLabel);

			this.outsideOrgSeparatorPanel = new Panel();
			this.outsideOrgPanel.Controls.Add(outsideOrgSeparatorPanel);
			this.outsideOrgSeparatorPanel.CssClass = "separatorPanel";

			// Both sections start hidden and show only if they are made visible through the
			// InsideOrgPanel and OutsideOrgPanel interface getters.
			insideOrgPanel.Visible = false;
			outsideOrgPanel.Visible = false;

			// Added after all other children, so the edit button comes last in the child order.
			AddEditButton();
		}

		/// <summary>
		/// The base classes add their classes first, then autoRepliesViewer is appended; a null
		/// builder throws.
		/// </summary>
		protected override void BuildCssClass(System.Text.StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);

			HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
		}

		/// <summary>
		/// Applies the stored audience just before rendering. KNOWN and ALL set the reply-to text
		/// and add "coloredTitle". NONE adds the disabled title class and leaves the reply-to text
		/// empty. Any other value changes nothing. Classes are appended with +=, so they join the
		/// "titlePanel" class set at creation.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			if (externalAudience == ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_KNOWN)
			{
				this.autoReplyToLabel.Text = global::Resources.ManageDirectoryStrings.SendersInContactsList;
				this.outsideOrgTitleLabel.CssClass += " coloredTitle";
			}
			else if (externalAudience == ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ALL)
			{
				this.autoReplyToLabel.Text = global::Resources.ManageDirectoryStrings.AllSenders;
				this.outsideOrgTitleLabel.CssClass += " coloredTitle";
			}
			else if(externalAudience == ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_NONE)
			{
				this.outsideOrgTitleLabel.CssClass += " " + disabledTitleCssClass;
			}
			
			// The base call comes after these changes, so anything it triggers sees the updated
			// texts and classes.
			base.OnPreRender(e);
		}

		#endregion

		#region IControl Members

		/// <summary>
		/// Forwards the IControl events to the control's own Init, Load and PreRender events, so a
		/// handler attached through the interface is attached to the same ASP.NET event.
		/// </summary>
		event EventHandler Daldalio.Adaxes.Web.Common.Controls.IControl.Init
		{
			add
			{
				Init += value;
			}
			remove
			{
				Init -= value;
			}
		}

		event EventHandler Daldalio.Adaxes.Web.Common.Controls.IControl.Load
		{
			add
			{
				Load += value;
			}
			remove
			{
				Load -= value;
			}
		}

		event EventHandler Daldalio.Adaxes.Web.Common.Controls.IControl.PreRender
		{
			add
			{
				PreRender += value;
			}
			remove
			{
				PreRender -= value;
			}
		}

		#endregion
	}
}
