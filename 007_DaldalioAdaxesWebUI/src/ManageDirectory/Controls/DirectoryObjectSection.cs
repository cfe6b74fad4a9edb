using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls; 
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Security.Permissions;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;


namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// Class defining the section of Directory Object Console (Directory Object Management page).
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level=AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level=AspNetHostingPermissionLevel.Minimal)]
    [ParseChildren(true)]
	abstract public class DirectoryObjectSection:  System.Web.UI.WebControls.CompositeControl, IDirectoryObjectSection 
	{
        /// <summary>
        /// CSS class name.
        /// </summary>
        private const string cssClass = "section";

        /// <summary>
        /// CSS class name for section's navigation links panel.
        /// </summary>
        private const string navigationLinksPanelCssClass = "section-navLinks";

        #region Controls
        private System.Web.UI.WebControls.Panel sectionPane;
        private System.Web.UI.WebControls.Panel headerPanel;
        private System.Web.UI.HtmlControls.HtmlGenericControl titleH2;
        private System.Web.UI.WebControls.Label titleLabel;
        private System.Web.UI.WebControls.Label descriptionLabel;
        private Panel navigationLinksPanel;
        #endregion

        #region IControl properties
        IHttpContext IControl.Context
        {
            get
            {
                return HttpContextImpl.GetCurrent(Context);
            }
        }

        IPage IControl.Page
        {
            get
            {
                return (IPage)Page;
            }
        }
        #endregion

        #region IDirectoryObjectSection properties
        string IDirectoryObjectSection.Title
        {
            get
            {
                return Title;
            }
            set
            {
                Title = value;
            }
        }
        #endregion

        #region WebCOntrol properties
        /// <summary>
        /// Gets a value indicating an <see cref="System.Web.UI.HtmlTextWriterTag"/>
        /// that corresponds to this Web server control.
        /// </summary>
        /// <value>The value of the <see cref="System.Web.UI.HtmlTextWriterTag"/>.</value>
        /// <seealso cref="System.Web.UI.HtmlTextWriterTag"/>
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }
        #endregion

        /// <summary>
		/// Initializes child controls in the <see cref="DirectoryObjectSection"/>.
		/// </summary>
		protected override void CreateChildControls()
		{
            navigationLinksPanel = new Panel();
            Controls.Add(navigationLinksPanel);
            navigationLinksPanel.CssClass = navigationLinksPanelCssClass + " clear";
            // The links are hidden by default and switched on by the navigation menu through
            // DisplayNavigationLinks.
            navigationLinksPanel.Visible = false;

            sectionPane = new System.Web.UI.WebControls.Panel();
            sectionPane.ID = "SPane";
            Controls.Add(sectionPane);
            sectionPane.CssClass = "pane defaultPane";
            
            // A virtual call made while child controls are being created; overrides run before any
            // field set later in this method.
            PopulateSectionPane();
            
            // Removes any view state the new child controls may have picked up, so that only state
            // loaded later on the page applies.
            ClearChildViewState();
		}
        /// <summary>
        /// Configures the section.
        /// </summary>
        /// <param name="configElement">Configuration element.</param>
        /// <param name="objectTypeElementFacade">DirectoryObjectTypeElementFacade.</param>
        public virtual void Configure(DirectoryObjectSectionElement configElement, DirectoryObjectTypeElementFacade objectTypeElementFacade)
        {
            // A null element leaves the title and description unchanged, with no error.
            if(configElement == null) return;

            Title = ConfigurationHelper.GetResourceString(configElement.Title);
            Description = ConfigurationHelper.GetResourceString(configElement.Description);
        }

        /// <summary>
        /// Render override.
        /// </summary>
        /// <param name="writer">HtmlTextWriter.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            if(navigationLinksPanel.Visible)
            {
                // visible section limit is controlled on menu level, 
                // no inner limits here (0 sections display nothing)

                Panel menuPanel = new Panel();
                // The links are added during Render, so they never enter view state and are
                // rebuilt on every request.
                navigationLinksPanel.Controls.Add(menuPanel);
                menuPanel.CssClass = "menu";

                //add Top link
                Panel topLinkPanel = new Panel();
                menuPanel.Controls.Add(topLinkPanel);
                topLinkPanel.CssClass = "item";
                // TopLinkAnchor and the resource text are inserted without encoding, so they have
                // to be valid for direct use in an href and in HTML.
                topLinkPanel.Controls.Add(new LiteralControl("<a href=\"#" + TopLinkAnchor + "\">" + global::Resources.Strings.Top + "</a>"));
                //add Bottom link
                Panel bottomLinkPanel = new Panel();
                menuPanel.Controls.Add(bottomLinkPanel);
                bottomLinkPanel.CssClass = "item last";
                bottomLinkPanel.Controls.Add(new LiteralControl("<a href=\"#" + BottomLinkAnchor + "\">" + global::Resources.Strings.Bottom + "</a>"));
            }

            StringBuilder cssClassBuilder = new StringBuilder();
            cssClassBuilder.Append(CssClass);
            BuildCssClass(cssClassBuilder);
            // The built class is stored back into CssClass, so every render appends "section" to
            // the stored value again.
            CssClass = cssClassBuilder.ToString();

            base.Render(writer);
        }

        #region IDirectoryObjectSection properties
        /// <summary>
        /// Gets or sets a value indicating whether to
        /// display navigation links.
        /// </summary>
        public bool DisplayNavigationLinks
        {
            get
            {
                this.EnsureChildControls();
                return this.navigationLinksPanel.Visible;
            }
            set
            {
                this.EnsureChildControls();
                this.navigationLinksPanel.Visible = value;
            }
        }
        /// <summary>
		/// Gets or sets the title of the section.
		/// </summary>
		public string Title
		{
			get
			{
				EnsureChildControls();
				return titleLabel.Text;
			}
			set
			{
				EnsureChildControls();
                // Setting the header's visibility from the title means an empty title hides the
                // description as well, since the description sits inside the header panel.
                headerPanel.Visible = !String.IsNullOrEmpty(value);
				titleLabel.Text = value;
			}
		}

        /// <summary>
        /// Gets or sets the description of the section.
        /// </summary>
        public string Description
        {
            get
            {
                EnsureChildControls();
                return descriptionLabel.Text;
            }
            set
            {
                EnsureChildControls();
                descriptionLabel.Text = value;
                descriptionLabel.Visible = !String.IsNullOrEmpty(value);
            }
        }
        /// <summary>
        /// Gets the inner box for Directory Object Properties.
        /// </summary>
        public Panel SectionPane
        {
            get
            {
                this.EnsureChildControls();
                return this.sectionPane;
            }
        }

        /// <summary>
        /// Gets or sets the 'top link' anchor.
        /// </summary>
        public string TopLinkAnchor
        {
            get
            {
                // The default anchor is "top" until a value is set, and "bottom" is the equivalent
                // default for the bottom link.
                object bufferAnchor = ViewState["TopLinkAnchor"];
                if(bufferAnchor == null)
                {
                    return "top";
                }
                return (string)bufferAnchor;
            }
            set
            {
                ViewState["TopLinkAnchor"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the 'bottom link' anchor.
        /// </summary>
        public string BottomLinkAnchor
        {
            get
            {
                object bufferAnchor = ViewState["BottomLinkAnchor"];
                if(bufferAnchor == null)
                {
                    return "bottom";
                }
                return (string)bufferAnchor;
            }
            set
            {
                ViewState["BottomLinkAnchor"] = value;
            }
        }
        #endregion

        #region protected properties
        /// <summary>
        /// Gets inner h2 element of the section title.
        /// </summary>
        protected HtmlGenericControl TitleH2
		{
			get
			{
				EnsureChildControls();
				return titleH2;
			}
		}
		#endregion


        #region Protected methods
        /// <summary>
        /// Build up DirectoryObjectSection CSS class.
        /// </summary>
        /// <param name="cssClassBuilder">Initial (parent) CSS class StringBuilder.</param>
        protected virtual void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if(cssClassBuilder == null) throw new ArgumentNullException("cssClassBuilder");

            Daldalio.Adaxes.Web.Utils.HtmlUtils.AddCssClass(cssClassBuilder, cssClass);
        }

        /// <summary>
        /// General Section layout.
        /// </summary>
        protected virtual void PopulateSectionPane()
        {
            //add header panel
            headerPanel = new Panel();
            // The header starts hidden and is shown only when Title is set to a non-empty value.
            sectionPane.Controls.Add(headerPanel);
            headerPanel.Visible = false;
            headerPanel.CssClass = "pane-header";

            //add h2 and title
            titleH2 = new HtmlGenericControl("h2");
            headerPanel.Controls.Add(titleH2);
            titleH2.Attributes.Add("class", "pane-title");
            // Called after titleH2 is assigned, because overrides reach it through TitleH2, which
            // would otherwise return null.
            PopulateTitleH2();

            //add description
            descriptionLabel = new Label();
            headerPanel.Controls.Add(descriptionLabel);
            descriptionLabel.CssClass = "pane-description";
            descriptionLabel.Visible = false;
        }

		/// <summary>
		/// Override this method if you want to
		/// populate TitleH2 tag with additional controls.
		/// </summary>
		protected virtual void PopulateTitleH2()
		{
			// Title reads and writes titleLabel directly, so an override of this method has to
			// create titleLabel or call the base implementation.
			titleLabel = new Label();
			TitleH2.Controls.Add(titleLabel);
		}
		#endregion

        #region IControl members

        event EventHandler IControl.Init
        {
            add
            {
                base.Init += value;
            }
            remove
            {
                base.Init -= value;
            }
        }

        event EventHandler IControl.Load
        {
            add
            {
                base.Load += value;
            }
            remove
            {
                base.Load -= value;
            }
        }

        event EventHandler IControl.PreRender
        {
            add
            {
                base.PreRender += value;
            }
            remove
            {
                base.PreRender -= value;
            }
        }

        string IControl.ResolveUrl(string relativeUrl)
        {
            return ResolveUrl(relativeUrl);
        }

        #endregion
    }

    /// <summary>
	/// Class defining the section of Directory Object Console (Directory Object Management page).
	/// that is customizable.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level=AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level=AspNetHostingPermissionLevel.Minimal)]
	abstract public class DirectoryObjectCustomSection: DirectoryObjectSection, IDirectoryObjectCustomSection 
	{
		#region IDirectoryObjectCustomSection methods
		void IDirectoryObjectCustomSection.InitSection(DirectoryObjectInfo targetObject)
		{
			InitSection(targetObject);
		}
		#endregion


        #region public abstract methods
        /// <summary>
        /// Initializes the section with the target object.
        /// </summary>
        /// <param name="targetObject">The directory object displayed by the section.</param>
        public abstract void InitSection(DirectoryObjectInfo targetObject);

        /// <summary>
        /// Prepares the section for the print view.
        /// </summary>
        public abstract void MakeForPrintView();
        #endregion


        #region public virtual methods
        /// <summary>
		/// Add any section defined modifications to be applied.
		/// </summary>
		/// <param name="modificationMap">Predefined modification collection to be updated.</param>
		public virtual void AddSectionModifications(System.Collections.Generic.IDictionary<string, PropertyModification> modificationMap)
		{
		}
		
		/// <summary>
		/// Binds the section to the specified properties.
		/// </summary>
        public virtual void DataBind(System.Collections.Generic.Dictionary<string, PropertyInfo> properties)
		{
		}
        #endregion


        #region public properties
        /// <summary>
		/// Override this property to specify that section contains editable controls.
		/// </summary>
		public virtual bool ContainsEditableControls 
		{
			get
			{
				// Derived sections that add editable fields return true here so the page handles
				// them as editable.
				return false;
			}
		}
		#endregion
	}
}
