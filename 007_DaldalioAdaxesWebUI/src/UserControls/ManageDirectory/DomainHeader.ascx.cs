/*
 * Header for a domain page. It shows the name, icon, description and action links, a domain info
 * panel with forest, functional levels and manager link, and two panels for raising the domain and
 * forest functional levels. A DomainHeaderPresenter from CreatePresenter fills the view through
 * the IDomainHeaderControl members, which forward to the protected properties and data-binding
 * methods here. The raise buttons pass the level chosen in a drop-down back to that presenter.
 * Most child controls sit inside RollupButton templates and are found by ID, so the markup IDs
 * must match the strings used here.
 */
namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Text;
    using System.Globalization;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Web.Directory;
    using Daldalio.Adaxes.Web.ManageDirectory;
    using Daldalio.Adaxes.Web.UI.Controls;
    using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;
    using Daldalio.Adaxes.Web.Utils;

    public class DomainHeader : DirectoryObjectHeader<IDomainHeaderControl>, IDomainHeaderControl, ISimpleDirectoryObjectHeader,
        IDirectoryObjectHeader, IViewBase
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

        #region Implementation of ISimpleDirectoryObjectHeader

        /// <summary>
        /// The explicit interface members forward to the protected properties, so the presenter
        /// works through interfaces while the members stay hidden from the page.
        /// </summary>
        string ISimpleDirectoryObjectHeader.Description
        {
            get
            {
                return this.Description;
            }
            set
            {
                this.Description = value;
            }
        }

        #endregion

        #region IDirectoryObjectHeader members

        /// <summary>
        /// Fixed file name of the large icon for objects of unknown type, exposed through
        /// IDirectoryObjectHeader.
        /// </summary>
        public string UnknownObjectIcon
        {
            get
            {
                return "unknown.big.png";
            }
        }

        public void SetObjectIconInfo(string iconFileName, string altText)
        {
            // The ImageUrl from markup acts as the base path. Combine replaces its last segment
            // unless it ends in a slash.
            this.ObjectIcon.ImageUrl = VirtualPathUtility.Combine(this.ObjectIcon.ImageUrl, iconFileName);
            this.ObjectIcon.AlternateText = altText;
        }

        #endregion

        #region IDomainHeaderControl memebers

        /// <summary>
        /// Same forwarding pattern as above, one member for each value the presenter supplies.
        /// </summary>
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

        void IDomainHeaderControl.DataBindRaiseDomainLevelInfo(RaiseDomainFunctionalLevelInfo dataSource)
        {
            this.DataBindRaiseDomainLevelInfo(dataSource);
        }

        void IDomainHeaderControl.DataBindRaiseForestLevelInfo(RaiseForestFunctionalLevelInfo dataSource)
        {
            this.DataBindRaiseForestLevelInfo(dataSource);
        }

        void IDomainHeaderControl.Reload()
        {
            this.Reload();
        }

        #endregion

        #region Public Properties (1)

        public bool EditLinkVisible
        {
            get { return this.ObjectActionsLinks.EditLinkVisible; }
            set { this.ObjectActionsLinks.EditLinkVisible = value; }
        }

        #endregion

        #region Protected Properties (6)

        protected override string Name
        {
            get { return this.NameLabel.Text; }
            // The text is stored HTML-encoded, so the getter returns the encoded form: setting
            // "A&B" reads back as "A&amp;B".
            set { this.NameLabel.Text = HttpUtility.HtmlEncode(value); }
        }

        protected bool CanRaiseDomainFunctionalLevel
        {
            // Whether a level can be raised is just the visibility of its panel; OnPreRender reads
            // the same flags to mark the last panel.
            get { return this.RaiseDomainLevelPanel.Visible; }
            set { this.RaiseDomainLevelPanel.Visible = value; }
        }

        protected bool CanRaiseForestFunctionalLevel
        {
            get { return this.RaiseForestLevelPanel.Visible; }
            set { this.RaiseForestLevelPanel.Visible = value; }
        }

        protected string Description
        {
            get { return this.DescriptionLabel.Text; }
            set { this.DescriptionLabel.Text = HttpUtility.HtmlEncode(value); }
        }

        protected string DomainFunctionalLevel
        {
            get
            {
                // Each access looks the label up again by ID inside DomainInfoRollupButton;
                // nothing is cached.
                return this.FindControlInDonainInfoRollupButton<Label>("DomainFunctionalLevelLabel").Text;
            }
            set
            {
                this.FindControlInDonainInfoRollupButton<Label>("DomainFunctionalLevelLabel").Text = value;
            }
        }

        protected string Forest
        {
            get { return this.FindControlInDonainInfoRollupButton<Label>("ForestLabel").Text; }
            set { this.FindControlInDonainInfoRollupButton<Label>("ForestLabel").Text = value; }
        }

        protected string ForestFunctionalLevel
        {
            get { return this.FindControlInDonainInfoRollupButton<Label>("ForestFunctionalLevelLabel").Text; }
            set { this.FindControlInDonainInfoRollupButton<Label>("ForestFunctionalLevelLabel").Text = value; }
        }

        protected AdsPath ManagedByPath
        {
            // Reading throws NotSupportedException, so the presenter may only set this value.
            get { throw new NotSupportedException(); }
            set
            {
                HyperLink managedByLink = this.FindControlInDonainInfoRollupButton<HyperLink>("ManagedByLink");

                // A null path hides the manager link instead of showing an empty one.
                if (value == null)
                {
                    managedByLink.Visible = false;
                    return;
                }

                managedByLink.Visible = true;
                // The visible text is the object name taken from the path, HTML-encoded. The link
                // opens ViewObject.aspx with the full path as the path parameter.
                managedByLink.Text = HttpUtility.HtmlEncode(AdsiHelper.ExtractObjectName(value));
                managedByLink.NavigateUrl = UrlBuilder.BuildUrl("~/ViewObject.aspx", "path", value.ToString());
            }
        }

        protected override ObjectActionsLinks ObjectActionsLinks
        {
            get { return this.ALinks; }
        }

        #endregion

        #region Protected Methods (9)

        protected override DirectoryObjectHeaderPresenter<IDomainHeaderControl> CreatePresenter()
        {
            // The click handlers later cast Presenter back to DomainHeaderPresenter, so this
            // factory and those casts must agree on the type.
            return new DomainHeaderPresenter(this);
        }

        /// <summary>
        /// Shows exactly one outcome in the raise-domain panel: a highest-level notice, a list of
        /// domain controllers that block the change, or the drop-down of levels with its footer. A
        /// null argument throws.
        /// </summary>
        protected void DataBindRaiseDomainLevelInfo(RaiseDomainFunctionalLevelInfo dataSource)
        {
            if (dataSource == null)
            {
                throw new ArgumentNullException("dataSource");
            }

            // At the highest level nothing else is shown, so the drop-down stays unbound.
            if (dataSource.IsDomainAtHighestLevel)
            {
                this.RaiseDomainLevelRollupButton.FindControl("HighestLevelPanel").Visible = true;
                return;
            }

            if (dataSource.NotAppropriateDCs.Count != 0)
            {
                this.RaiseDomainLevelRollupButton.FindControl("NotAppropriateDCPanel").Visible = true;

                Label label = (Label)this.RaiseDomainLevelRollupButton.FindControl("NotAppropriateDCLabel");

                // The local resource template gets the comma-joined controller names as its single
                // argument, so DC1 and DC2 become "DC1, DC2".
                label.Text = string.Format(CultureInfo.CurrentCulture,
                    (string)this.GetLocalResourceObject("CanNotRaiseDomainLevelDCTemplate"),
                    JoinServerNames(dataSource.NotAppropriateDCs));
            }
            else
            {
                this.RaiseDomainLevelRollupButton.FindControl("AvailableLevelsPanel").Visible = true;
                this.RaiseDomainLevelRollupButton.FindControl("FooterPanel").Visible = true;

                DropDownList availableLevelsList = this.FindAvailableDomainLevelsList();

                // Items must expose Key and Value members, such as dictionary entries. The click
                // handler later parses the selected Key back into an int.
                availableLevelsList.DataValueField = "Key";
                availableLevelsList.DataTextField = "Value";
                availableLevelsList.DataSource = dataSource.AvailableLevels;
                availableLevelsList.DataBind();
            }
        }

        /// <summary>
        /// Same three-way choice as the domain panel. Here the raise is blocked when any of three
        /// lists is non-empty: unsuitable controllers, NT mixed-mode domains or Windows 2003
        /// interim domains.
        /// </summary>
        protected void DataBindRaiseForestLevelInfo(RaiseForestFunctionalLevelInfo dataSource)
        {
            if (dataSource == null)
            {
                throw new ArgumentNullException("dataSource");
            }

            if (dataSource.IsForestAtHighestLevel)
            {
                this.RaiseForestLevelRollupButton.FindControl("HighestLevelPanel").Visible = true;
                return;
            }

            if (dataSource.NotAppropriateDCs.Count != 0 || dataSource.NTMixedModeDomains.Count != 0
                || dataSource.Windows2003InterimDomains.Count != 0)
            {
                this.RaiseForestLevelRollupButton.FindControl("LevelCanNotBeRaisePanel").Visible = true;

                Panel reasonPanel = (Panel)this.RaiseForestLevelRollupButton.FindControl("CanNotRaiseReasonPanel");
                
                // The message holds line-break markup and goes in as a LiteralControl, so it is
                // rendered exactly as built.
                reasonPanel.Controls.Add(
                    new LiteralControl(this.BuildCanNotRaiseForestLevelMessage(dataSource)));
            }
            else
            {
                this.RaiseForestLevelRollupButton.FindControl("AvailableLevelsPanel").Visible = true;
                this.RaiseForestLevelRollupButton.FindControl("FooterPanel").Visible = true;

                DropDownList availableLevelsList = this.FindAvailableForestLevelsList();

                availableLevelsList.DataValueField = "Key";
                availableLevelsList.DataTextField = "Value";
                availableLevelsList.DataSource = dataSource.AvailableLevels;
                availableLevelsList.DataBind();
            }
        }

        protected override void MakeForPrintView()
        {
            base.MakeForPrintView();

            // Print view also hides the additional links panel, on top of what the base hides.
            this.AdditionalLinks.Visible = false;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The buttons live inside rollup templates, so they are found by ID and wired in
            // OnInit. That is early enough for postback click events to reach the handlers.
            Button raiseDomainLevelButton = (Button)this.RaiseDomainLevelRollupButton.FindControl("RaiseDomainLevelButton");
            raiseDomainLevelButton.Click += this.RaiseDomainLevelButton_Click;

            Button raiseForestLevelButton = (Button)this.RaiseForestLevelRollupButton.FindControl("RaiseForestLevelButton");
            raiseForestLevelButton.Click += this.RaiseForestLevelButton_Click;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Only one panel gets the extra " last" CSS class: the forest panel if visible, else
            // the domain panel, else the info panel. With the forest panel hidden and the domain
            // panel shown, the domain panel is marked.
            if (this.RaiseForestLevelPanel.Visible)
            {
                this.RaiseForestLevelPanel.CssClass += " last";
                return;
            }

            if (this.RaiseDomainLevelPanel.Visible)
            {
                this.RaiseDomainLevelPanel.CssClass += " last";
                return;
            }

            this.DomainInfoPanel.CssClass += " last";
        }

        protected void Reload()
        {
            // Redirects to the current raw URL, so the page is fetched afresh and shows the
            // updated levels; by default Response.Redirect ends the current response.
            Response.Redirect(Request.RawUrl);
        }

        #endregion

        #region Private Methods (6)

        /// <summary>
        /// Starts with a general reason and two line breaks, then describes only the first
        /// non-empty cause, checked in the order controllers, NT mixed-mode domains, 2003 interim
        /// domains.
        /// </summary>
        private string BuildCanNotRaiseForestLevelMessage(RaiseForestFunctionalLevelInfo dataSource)
        {
            StringBuilder builder = new StringBuilder();

            builder.Append((string)this.GetLocalResourceObject("CanNotRaiseForestLevelReason"));
            builder.Append("<br/><br/>");

            if (dataSource.NotAppropriateDCs.Count != 0)
            {
                builder.Append(BuildCanNotRaiseForestLevelMessagePart(dataSource.NotAppropriateDCs,
                    (string)this.GetLocalResourceObject("DCNotAppropriateWindowsTemplate"),
                    (string)this.GetLocalResourceObject("DCsNotAppropriateWindowsTemplate")));
            }
            else if (dataSource.NTMixedModeDomains.Count != 0)
            {
                builder.Append(BuildCanNotRaiseForestLevelMessagePart(dataSource.NTMixedModeDomains,
                    (string)this.GetLocalResourceObject("DomainAtWin2000MixedTemplate"),
                    (string)this.GetLocalResourceObject("DomainsAtWin2000MixedTemplate")));
            }
            else if (dataSource.Windows2003InterimDomains.Count != 0)
            {
                builder.Append(BuildCanNotRaiseForestLevelMessagePart(dataSource.Windows2003InterimDomains,
                    (string)this.GetLocalResourceObject("DomainAtWin2003InterimTemplate"),
                    (string)this.GetLocalResourceObject("DomainsAtWin2003InterimTemplate")));
            }

            return builder.ToString();
        }

        /// <summary>
        /// A count of 1 uses the singular template with that one name; any other count uses the
        /// plural template with the joined names. For example, ["a"] gives oneMessage with "a", and
        /// ["a","b"] gives manyMessage with "a, b".
        /// </summary>
        private static string BuildCanNotRaiseForestLevelMessagePart(ReadOnlyCollection<string> serversOrDomains,
            string oneMessage, string manyMessage)
        {
            if (serversOrDomains.Count == 1)
            {
                return string.Format(CultureInfo.CurrentCulture, oneMessage, serversOrDomains[0]);
            }

            return string.Format(CultureInfo.CurrentCulture, manyMessage, JoinServerNames(serversOrDomains));
        }

        /// <summary>
        /// Generic lookup inside the domain info rollup. The cast throws InvalidCastException if
        /// the ID belongs to another control type.
        /// </summary>
        private T FindControlInDonainInfoRollupButton<T>(string id) where T: Control
        {
            return (T)this.DomainInfoRollupButton.FindControl(id);
        }

        private DropDownList FindAvailableDomainLevelsList()
        {
            return (DropDownList)this.RaiseDomainLevelRollupButton.FindControl("AvailableDomainLevelDropDown");
        }

        private DropDownList FindAvailableForestLevelsList()
        {
            return (DropDownList)this.RaiseForestLevelRollupButton.FindControl("AvailableForestLevelDropDown");
        }

        /// <summary>
        /// Puts ", " between names but not after the last. An empty list yields an empty string,
        /// and a single name is returned unchanged.
        /// </summary>
        private static string JoinServerNames(IList<string> servers)
        {
            StringBuilder names = new StringBuilder();

            for (int i = 0; i < servers.Count; i++)
            {
                names.Append(servers[i]);

                if (i != servers.Count - 1) //it is not the last server
                {
                    names.Append(", ");
                }
            }

            return names.ToString();
        }

        private void RaiseDomainLevelButton_Click(object sender, EventArgs e)
        {
            // Nothing is raised when page validation failed.
            if (!this.Page.IsValid)
            {
                return;
            }

            string selectedValue = this.FindAvailableDomainLevelsList().SelectedValue;

            int level;
            // The selected value is the Key bound in DataBindRaiseDomainLevelInfo. A value that
            // does not parse as an invariant-culture integer, such as an empty selection, makes
            // the click do nothing.
            if (!int.TryParse(selectedValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out level))
            {
                return;
            }

            ((DomainHeaderPresenter)this.Presenter).RaiseDomainFunctionalLevel(level);
        }

        /// <summary>
        /// Same steps as the domain handler, using the forest drop-down and the presenter's forest
        /// method.
        /// </summary>
        private void RaiseForestLevelButton_Click(object sender, EventArgs e)
        {
            if (!this.Page.IsValid)
            {
                return;
            }

            string selectedValue = this.FindAvailableForestLevelsList().SelectedValue;

            int level;
            if (!int.TryParse(selectedValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out level))
            {
                return;
            }

            ((DomainHeaderPresenter)this.Presenter).RaiseForestFunctionalLevel(level);
        }

        #endregion
    }
}
