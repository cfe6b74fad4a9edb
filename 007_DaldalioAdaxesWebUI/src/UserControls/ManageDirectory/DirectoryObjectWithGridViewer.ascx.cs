/*
 * Shows a container-like object as a header plus a grid of its children; there is no details view.
 * Reading Header loads the header control on first use, picked by object class, then keeps it in a
 * field and adds it under HeaderContainer. Init applies print mode, or else favorites support, and
 * sets the default grid columns on first load only. Load points the grid at the target's direct
 * children, with a filter built from the configured object type names. It also hides the
 * create-new links when no domain is found in the target's path.
 */
namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
    using System;
    using System.Web.UI;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Ldap;
    using Daldalio.Adaxes.Web.Utils;

    public class DirectoryObjectWithGridViewer : DirectoryObjectViewer
    {
        /// <summary>
        /// Null until EnsureHeader loads it. Afterwards it is reused, so the control is added to
        /// HeaderContainer only once.
        /// </summary>
        private DirectoryObjectHeaderBase header;

        protected UpdateProgress GridUpdateProgress;
        protected CreateNewRepeater CreateNewRepeater;
        protected System.Web.UI.WebControls.Panel HeaderContainer;
        protected UpdatePanel GridPanel;
        protected DirectoryObjectGrid Grid;

        #region Protected Properties (2)

        /// <summary>
        /// Overriden to dynamically add header control depending on the object type
        /// </summary>
        protected override ManageDirectory.DirectoryObjectHeaderBase Header
        {
            get
            {
                EnsureHeader();

                return this.header;
            }
        }

        //overrided to not display details of a container
        protected override UI.Controls.ManageDirectory.DirectoryObjectDetailsView ObjectDetailsView
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region Protected Methods (3)

        protected override void MakeForPrintView()
        {
            base.MakeForPrintView();

            // Same effect as the ForPrintView branch of OnInit: no create links and a grid in
            // print mode.
            this.CreateNewRepeater.Visible = false;
            this.Grid.ForPrintView = true;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            if (this.ForPrintView)
            {
                this.CreateNewRepeater.Visible = false;
                this.Grid.ForPrintView = true;
            }
            else
            {
                // Favorite triggers are generated only when the current user has a directory
                // object, that is, AdmObject is not null.
                this.Grid.AutoGenerateFavoriteTriggers = this.ExecutionContext.CurrentUser.AdmObject != null;
            }

            // The default columns are set on the first request only; postbacks leave the column
            // set untouched.
            if (!this.IsPostBack)
            {
                this.Grid.SetVisibleColumns(new string[] { "Description" });
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.CreateNewRepeater.TargetObjectContext = this.TargetObjectContext;
            // This check can only hide the links. If print mode already hid them, the domain test
            // cannot show them again.
            if (this.CreateNewRepeater.Visible)
            {
                this.CreateNewRepeater.Visible = !string.IsNullOrEmpty(
                    AdsiHelper.GetObjectDomain(this.TargetObjectContext.Snapshot.AdsPath));
            }

            this.Grid.SearchBaseObject = this.TargetObjectContext.DirectoryObject;
            // The filter is built from the objectCategory attribute and every object type name in
            // web configuration.
            this.Grid.SearchFilter = FilterBuilder.CreateOrred(
                "objectCategory",
                WebConfig.Current.ObjectTypeNames);

            // One-level scope returns direct children only, not deeper descendants.
            this.Grid.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;
        }
        
        protected override void InitLocalizationResources()
        {
            base.InitLocalizationResources();

            this.Grid.ObjectsTitleString = Resources.Strings.ChildObjects;
            this.Grid.NoObjectsMessage = Resources.Strings.ContainerHasNoChildren;
        }

        #endregion Protected Methods

        /// <summary>
        /// Returns at once when a header is already loaded, so repeated reads of Header neither
        /// reload nor re-add it.
        /// </summary>
        private void EnsureHeader()
        {
            if(this.header != null)
            {
                return;
            }

            string objectClass = this.TargetObjectContext.ObjectClass;

            string headerControlPath;

            // Class names compare ignoring case: domainDns selects the domain header and
            // organizationalUnit the OU header.
            if(StringComparer.OrdinalIgnoreCase.Equals(objectClass, "domainDns"))
            {
                headerControlPath = "~/UserControls/ManageDirectory/DomainHeader.ascx";
            }
            else if(StringComparer.OrdinalIgnoreCase.Equals(objectClass, "organizationalUnit"))
            {
                headerControlPath = "~/UserControls/ManageDirectory/OrganizationalUnitHeader.ascx";
            }
            else //container is the default.
            {
                headerControlPath = "~/UserControls/ManageDirectory/SimpleDirectoryObjectHeader.ascx";
            }

            // Each selected ascx must derive from DirectoryObjectHeaderBase, or this cast throws.
            // Adding the control to HeaderContainer makes it take part in the page lifecycle and
            // rendering.
            this.header = (DirectoryObjectHeaderBase)this.LoadControl(headerControlPath);
            this.HeaderContainer.Controls.Add(this.header);
        }
        
    }
}
