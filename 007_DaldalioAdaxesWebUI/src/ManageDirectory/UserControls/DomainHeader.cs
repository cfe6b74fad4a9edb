/*
 * Renders the header of a domain page: name, description and icon, a collapsible block of domain
 * information (forest, domain and forest functional levels, managed-by link), and two collapsible
 * blocks for raising the domain and forest functional levels. A DomainHeaderPresenter, created in
 * CreatePresenter, fills the header through the explicit IDomainHeaderControl members, which
 * forward to protected properties that write into labels found by ID inside the rollup buttons.
 * Each DataBindRaise method reveals exactly one sub-panel: a highest-level notice, a reason the
 * level cannot be raised, or a dropdown of available levels with its footer. Button clicks, wired
 * in OnInit, parse the chosen level as an integer and hand it back to the presenter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using DropDownList = Daldalio.Adaxes.Web.UI.Common.Controls.DropDownList;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    public class DomainHeader : DirectoryObjectHeader<IDomainHeaderControl>, IDomainHeaderControl
    {
        protected ImageWithoutID ObjectIcon;
        protected LabelWithoutID NameLabel;
        protected ObjectActionsLinks ALinks;
        protected LabelWithoutID DescriptionLabel;
        protected PanelWithoutID AdditionalLinks;
        protected PanelWithoutID DomainInfoPanel;
        protected RollupButton DomainInfoRollupButton;
        protected PanelWithoutID RaiseDomainLevelPanel;
        protected RollupButton RaiseDomainLevelRollupButton;
        protected PanelWithoutID RaiseForestLevelPanel;
        protected RollupButton RaiseForestLevelRollupButton;

        private AdsPath managedByPath;

        public bool EditLinkVisible
        {
            // Visibility of the edit link lives in the action links control returned by the
            // ObjectActionsLinks override, so no state is kept here.
            get { return this.ObjectActionsLinks.EditPanelVisible; }
            set { this.ObjectActionsLinks.EditPanelVisible = value; }
        }
        protected override string Name
		{
            get { return NameLabel.Text; }
            // The value is HTML-encoded before it is stored, so the getter returns encoded text:
            // setting "A&B" reads back as "A&amp;B".
            set { NameLabel.Text = HttpUtility.HtmlEncode(value); }
        }
        /// <summary>
        /// Indicates whether controls related to raising functional level 
        /// of domain should be visible.
        /// </summary>
        protected bool CanRaiseDomainFunctionalLevel
        {
            get { return this.RaiseDomainLevelPanel.Visible; }
            set { this.RaiseDomainLevelPanel.Visible = value; }
        }
        /// <summary>
        /// Indicates whether controls related to raising functional level 
        /// of forest should be visible.
        /// </summary>
        protected bool CanRaiseForestFunctionalLevel
        {
            get { return this.RaiseForestLevelPanel.Visible; }
            set { this.RaiseForestLevelPanel.Visible = value; }
        }
        protected string Description
        {
            get { return DescriptionLabel.Text; }
            // Encoded on the way in like Name, so reading it back does not return the raw value.
            set { DescriptionLabel.Text = HttpUtility.HtmlEncode(value); }
        }
        /// <summary>
        /// Gets or sets the domain's functional level.
        /// </summary>
        protected string DomainFunctionalLevel
        {
            // The label sits inside DomainInfoRollupButton and is looked up by ID on every get and
            // set, so the markup must contain a Label with this ID. Unlike Name, the text is not
            // HTML-encoded here.
            get { return this.FindControlInDonainInfoRollupButton<Label>("DomainFunctionalLevelLabel").Text; }
            set { this.FindControlInDonainInfoRollupButton<Label>("DomainFunctionalLevelLabel").Text = value; }
        }
        protected string Forest
        {
            get { return this.FindControlInDonainInfoRollupButton<Label>("ForestLabel").Text; }
            set { this.FindControlInDonainInfoRollupButton<Label>("ForestLabel").Text = value; }
        }
        /// <summary>
        /// Gets or sets the forest functional level.
        /// </summary>
        protected string ForestFunctionalLevel
        {
            get { return this.FindControlInDonainInfoRollupButton<Label>("ForestFunctionalLevelLabel").Text; }
            set { this.FindControlInDonainInfoRollupButton<Label>("ForestFunctionalLevelLabel").Text = value; }
        }
        /// <summary>
        /// Gets or sets the managed by ADS path.
        /// </summary>
        protected AdsPath ManagedByPath
        {
            get { return this.managedByPath; }
            // A null path hides the link. Otherwise the link text becomes the object name taken
            // from the path, HTML-encoded, and the link points to ViewObject.aspx with the full
            // path in the "path" query parameter.
            set
            {
                this.managedByPath = value;
                HyperLink managedByLink = this.FindControlInDonainInfoRollupButton<HyperLink>("ManagedByLink");
                if (value == null)
                {
                    managedByLink.Visible = false;
                }
                else
                {
                    managedByLink.Visible = true;
                    managedByLink.Text = HttpUtility.HtmlEncode(AdsiHelper.ExtractObjectName(value));
                    managedByLink.NavigateUrl = UrlBuilder.BuildUrl(
                        "~/ViewObject.aspx", "path", value.ToString());
                }
            }
        }
        protected override ObjectActionsLinks ObjectActionsLinks
		{
            // The base header class reaches the action links through this override, and
            // EditLinkVisible goes through it too.
            get { return this.ALinks; }
        }
        /// <summary>
        /// The explicit interface members expose the protected properties to the presenter without
        /// making them public on the control.
        /// </summary>
        string ISimpleDirectoryObjectHeader.Description
        {
            get { return this.Description; }
            set { this.Description = value; }
        }
        bool IDomainHeaderControl.CanRaiseDomainFunctionalLevel
        {
            get { return this.CanRaiseDomainFunctionalLevel; }
            set { this.CanRaiseDomainFunctionalLevel = value; }
        }
        bool IDomainHeaderControl.CanRaiseForestFunctionalLevel
        {
            get { return this.CanRaiseForestFunctionalLevel; }
            set { this.CanRaiseForestFunctionalLevel = value; }
        }
        string IDomainHeaderControl.DomainFunctionalLevel
        {
            get { return this.DomainFunctionalLevel; }
            set { this.DomainFunctionalLevel = value; }
        }
        string IDomainHeaderControl.Forest
        {
            get { return this.Forest; }
            set { this.Forest = value; }
        }
        string IDomainHeaderControl.ForestFunctionalLevel
        {
            get { return this.ForestFunctionalLevel; }
            set { this.ForestFunctionalLevel = value; }
        }
        AdsPath IDomainHeaderControl.ManagedByPath
        {
            get { return this.ManagedByPath; }
            set { this.ManagedByPath = value; }
        }
        /// <summary>
        /// Forwarding keeps the validation and panel selection in the protected method, which
        /// handles both calls through the interface and calls from derived classes.
        /// </summary>
        void IDomainHeaderControl.DataBindRaiseDomainLevelInfo(RaiseDomainFunctionalLevelInfo dataSource)
        {
            this.DataBindRaiseDomainLevelInfo(dataSource);
        }
        void IDomainHeaderControl.DataBindRaiseForestLevelInfo(RaiseForestFunctionalLevelInfo dataSource)
        {
            this.DataBindRaiseForestLevelInfo(dataSource);
        }
        protected override DirectoryObjectHeaderPresenter<IDomainHeaderControl> CreatePresenter()
        {
            // The click handlers cast Presenter to DomainHeaderPresenter, so they depend on this
            // override returning that type.
            return new DomainHeaderPresenter(this);
        }
        public void SetObjectIconInfo(string iconFileName, string altText)
        {
            // Only the file name is passed in; GlobalConstants.BuildObjectTypeIconUrl turns it
            // into the image URL.
            ObjectIcon.ImageUrl = GlobalConstants.BuildObjectTypeIconUrl(iconFileName);
            ObjectIcon.AlternateText = altText;
        }
        protected void DataBindRaiseDomainLevelInfo(RaiseDomainFunctionalLevelInfo dataSource)
        {
            // A null source throws before any panel changes, so no partial state is shown.
            if (dataSource == null)
            {
                throw new ArgumentNullException("dataSource");
            }

            // The checks run in a fixed order, and the first match returns. A domain already at
            // its highest level shows only that notice, even if some domain controllers do not
            // qualify.
            if (dataSource.IsDomainAtHighestLevel)
            {
                RaiseDomainLevelRollupButton.FindControl("HighestLevelPanel").Visible = true;
                return;
            }
            // For example, NotAppropriateDCs {"DC1", "DC2"} puts "DC1, DC2" into the
            // CanNotRaiseDomainLevelDCTemplate resource, formatted with the current culture.
            if (dataSource.NotAppropriateDCs.Count > 0)
            {
                this.RaiseDomainLevelRollupButton.FindControl("NotAppropriateDCPanel").Visible = true;
                Label messageLabel = (Label)this.RaiseDomainLevelRollupButton.FindControl("NotAppropriateDCLabel");
                messageLabel.Text = string.Format(CultureInfo.CurrentCulture,
                    (string)GetLocalResourceObject("CanNotRaiseDomainLevelDCTemplate"),
                    JoinServerNames(dataSource.NotAppropriateDCs));
                return;
            }

            RaiseDomainLevelRollupButton.FindControl("AvailableLevelsPanel").Visible = true;
            RaiseDomainLevelRollupButton.FindControl("FooterPanel").Visible = true;

            DropDownList availableDomainLevels = FindAvailableDomainLevelsList();
            // Items bind through properties named Key and Value. The submitted SelectedValue is
            // the Key, which RaiseDomainLevelButton_Click parses as an integer.
            availableDomainLevels.DataValueField = "Key";
            availableDomainLevels.DataTextField = "Value";
            availableDomainLevels.DataSource = dataSource.AvailableLevels;
            availableDomainLevels.DataBind();
        }
        protected void DataBindRaiseForestLevelInfo(RaiseForestFunctionalLevelInfo dataSource)
        {
            if (dataSource == null)
            {
                throw new ArgumentNullException("dataSource");
            }

            // Same precedence as the domain version: highest level first, then blocking reasons,
            // then the list of levels.
            if (dataSource.IsForestAtHighestLevel)
            {
                RaiseForestLevelRollupButton.FindControl("HighestLevelPanel").Visible = true;
                return;
            }
            // Any one non-empty list blocks the raise: domain controllers that do not qualify, NT
            // mixed-mode domains, or Windows 2003 interim domains.
            if (dataSource.NotAppropriateDCs.Count > 0 ||
                dataSource.NTMixedModeDomains.Count > 0 ||
                dataSource.Windows2003InterimDomains.Count > 0)
            {
                RaiseForestLevelRollupButton.FindControl("LevelCanNotBeRaisePanel").Visible = true;
                Panel reasonPanel = (Panel)this.RaiseForestLevelRollupButton.FindControl("CanNotRaiseReasonPanel");
                // The message contains "<br/>" markup, so it is added as a LiteralControl and
                // renders as HTML inside CanNotRaiseReasonPanel.
                reasonPanel.Controls.Add(new LiteralControl(BuildCanNotRaiseForestLevelMessage(dataSource)));
                return;
            }
            RaiseForestLevelRollupButton.FindControl("AvailableLevelsPanel").Visible = true;
            RaiseForestLevelRollupButton.FindControl("FooterPanel").Visible = true;

            DropDownList availableForestLevel = FindAvailableForestLevelsList();
            // As on the domain side, Key becomes the item value that RaiseForestLevelButton_Click
            // parses as the target level.
            availableForestLevel.DataValueField = "Key";
            availableForestLevel.DataTextField = "Value";
            availableForestLevel.DataSource = dataSource.AvailableLevels;
            availableForestLevel.DataBind();
        }
        protected override void MakeForPrintView()
        {
            base.MakeForPrintView();

            // In print view the base class adjusts its own parts first; this header then also
            // hides AdditionalLinks.
            AdditionalLinks.Visible = false;
        }
        protected override void OnInit(EventArgs e)
        {
            // Handlers are attached during Init so they are in place before ASP.NET raises the
            // postback Click events later in the page lifecycle.
            base.OnInit(e);

            // The buttons live inside the rollup templates, so they are found by ID. The markup
            // must contain Buttons named RaiseDomainLevelButton and RaiseForestLevelButton.
            Button raiseDomainLevelButton = (Button)this.RaiseDomainLevelRollupButton.FindControl("RaiseDomainLevelButton");
            raiseDomainLevelButton.Click += new EventHandler(RaiseDomainLevelButton_Click);

            Button raiseForestLevelButton = (Button)this.RaiseForestLevelRollupButton.FindControl("RaiseForestLevelButton");
            raiseForestLevelButton.Click += new EventHandler(RaiseForestLevelButton_Click);
        }
        protected override void OnPreRender(EventArgs e)
        {
            // This runs after the presenter has set panel visibility, so " last" goes to the
            // lowest visible block. For example, with the forest panel hidden and the domain panel
            // shown, only RaiseDomainLevelPanel gets the class; with both hidden, DomainInfoPanel
            // gets it.
            base.OnPreRender(e);
            if (RaiseForestLevelPanel.Visible)
            {
                RaiseForestLevelPanel.CssClass += " last";
            }
            else if (RaiseDomainLevelPanel.Visible)
            {
                RaiseDomainLevelPanel.CssClass += " last";
            }
            else
            {
                DomainInfoPanel.CssClass += " last";
            }
        }

        /// <summary>
        /// The message is the CanNotRaiseForestLevelReason text, two line breaks, then one detail
        /// line. Only the first non-empty list is described, in the order: domain controllers,
        /// mixed-mode domains, interim domains.
        /// </summary>
        private string BuildCanNotRaiseForestLevelMessage(RaiseForestFunctionalLevelInfo dataSource)
        {
            StringBuilder res = new StringBuilder();

            res.Append((string)this.GetLocalResourceObject("CanNotRaiseForestLevelReason"));
            res.Append("<br/><br/>");

            if (dataSource.NotAppropriateDCs.Count > 0)
            {
                res.Append(BuildCanNotRaiseForestLevelMessagePart(
                    dataSource.NotAppropriateDCs,
                    (string)this.GetLocalResourceObject("DCNotAppropriateWindowsTemplate"),
                    (string)this.GetLocalResourceObject("DCsNotAppropriateWindowsTemplate")));
            }
            else if (dataSource.NTMixedModeDomains.Count > 0)
            {
                res.Append(BuildCanNotRaiseForestLevelMessagePart(
                    dataSource.NTMixedModeDomains,
                    (string)this.GetLocalResourceObject("DomainAtWin2000MixedTemplate"),
                    (string)this.GetLocalResourceObject("DomainsAtWin2000MixedTemplate")));
            }
            else if (dataSource.Windows2003InterimDomains.Count > 0)
            {
                res.Append(BuildCanNotRaiseForestLevelMessagePart(
                    dataSource.Windows2003InterimDomains,
                    (string)this.GetLocalResourceObject("DomainAtWin2003InterimTemplate"),
                    (string)this.GetLocalResourceObject("DomainsAtWin2003InterimTemplate")));
            }

            return res.ToString();
        }

        /// <summary>
        /// A single item fills the singular template with the item itself. Any other count fills
        /// the plural template with the comma-joined list. Callers pass only non-empty lists.
        /// </summary>
        private static string BuildCanNotRaiseForestLevelMessagePart(
            ReadOnlyCollection<string> serversOrDomains, string oneMessage, string manyMessage)
        {
            if (serversOrDomains.Count == 1)
            {
                return string.Format(CultureInfo.CurrentCulture,
                                oneMessage, serversOrDomains[0]);
            }
            return string.Format(CultureInfo.CurrentCulture,
                manyMessage, JoinServerNames(serversOrDomains));
        }

        private T FindControlInDonainInfoRollupButton<T>(string id) where T : Control
        {
            // The result is cast to T, so a control with this ID but of another type throws
            // InvalidCastException.
            return ((T)DomainInfoRollupButton.FindControl(id));
        }

        private DropDownList FindAvailableDomainLevelsList()
        {
            // Looked up again on each call rather than cached, so binding and the click handler
            // both reach the same templated dropdown by ID.
            return (DropDownList)this.RaiseDomainLevelRollupButton.FindControl("AvailableDomainLevelDropDown");
        }
        private DropDownList FindAvailableForestLevelsList()
        {
            return (DropDownList)this.RaiseForestLevelRollupButton.FindControl("AvailableForestLevelDropDown");
        }
        /// <summary>
        /// Separates names with ", " and adds nothing after the last one: {"a", "b", "c"} gives "a,
        /// b, c", a single name is returned as is, and an empty list gives "".
        /// </summary>
        private static string JoinServerNames(IList<string> servers)
        {
            StringBuilder res = new StringBuilder();
            for (int i = 0; i < servers.Count; i++)
            {
                res.Append(servers[i]);
                if (i != servers.Count - 1)
                {
                    res.Append(", ");
                }
            }
            return res.ToString();
        }
        private void RaiseDomainLevelButton_Click(object sender, EventArgs e)
        {
            // Nothing is raised when page validation failed.
            if (this.Page.IsValid == false)
            {
                return;
            }
            string selectedValue = FindAvailableDomainLevelsList().SelectedValue;
            int selectedLevel;
            // A selected value that is not an integer, such as an empty value when the list has no
            // items, is ignored silently. Parsing uses the invariant culture to match the bound
            // Key values.
            if (int.TryParse(selectedValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out selectedLevel) == false)
            {
                return;
            }
            ((DomainHeaderPresenter)this.Presenter).RaiseDomainFunctionalLevel(selectedLevel);
        }
        private void RaiseForestLevelButton_Click(object sender, EventArgs e)
        {
            // The same validation and integer parsing as the domain handler, applied to the forest
            // dropdown and RaiseForestFunctionalLevel.
            if (this.Page.IsValid == false)
            {
                return;
            }
            string selectedValue = FindAvailableForestLevelsList().SelectedValue;
            int selectedLevel;
            if (int.TryParse(selectedValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out selectedLevel) == false)
            {
                return;
            }
            ((DomainHeaderPresenter)this.Presenter).RaiseForestFunctionalLevel(selectedLevel);
        }
    }
}
