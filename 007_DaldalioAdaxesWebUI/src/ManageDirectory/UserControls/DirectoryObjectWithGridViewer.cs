namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    using System;
    using System.Collections.Generic;

    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Ldap;
    using Daldalio.Adaxes.Web.Configuration;
    using Daldalio.Adaxes.Web.UI.Common.Controls.GridView;
    using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
    using Daldalio.Adaxes.Web.Utils;
    using System.Web.UI.WebControls;

    /// <summary>
    /// UI provides display information for Directory object with grid view.
    /// </summary>
    public class DirectoryObjectWithGridViewer : DirectoryObjectViewer
    {
        protected CreateNewRepeater CObjRep;
        protected SimpleDirectoryObjectHeader HeaderCtrl;

        protected Panel DVPanel;
        protected DirectoryObjectDetailsView DV;

        protected DirectoryGridView Grid;

        /// <summary>
        /// On Load condition.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // hide this control for rootDSE and domain dns root if picked from the pick container dialog 
            if (this.CObjRep.Visible)
            {
                this.CObjRep.Visible = !string.IsNullOrEmpty(AdsiHelper.GetObjectDomain(this.TargetObject.Path));
            }

            // List the content of the current container using the grid view child control.
            this.Grid.BaseObject = this.TargetObject.AdmObject;
            ManageActiveDirectorySettingsElement settings = WebInterfaceSection.ReadOnlyInstance.ManageActiveDirectorySettings;
            List<string> objtypes = new List<string>();
            // Business units are always listed in addition to the configured child types; with no
            // configured types the grid shows only business units.
            objtypes.Add("adm-BusinessUnit");

            if (settings.BrowseActiveDirectorySettings.ChildObjectGridObjectTypes != null)
            {
                foreach (string objectType in settings.BrowseActiveDirectorySettings.ChildObjectGridObjectTypes)
                {
                    objtypes.Add(objectType);
                }
            }

            this.Grid.SearchFilter = FilterBuilder.CreateObjectTypesFilter(objtypes);
            // Only direct children of the container are listed, not the whole subtree.
            this.Grid.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;
        }

        /// <summary>
        /// Hides the details panel when it has no visible sections.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Hide details panel if no sections are visible.
            bool isVisible = false;
            foreach (DirectoryObjectSection section in this.DV.Sections)
            {
                if (section.Visible)
                {
                    isVisible = true;
                }
            }

            if (!isVisible)
            {
                this.DVPanel.Visible = false;
            }
        }

        protected override void OnTargetObjectSet()
        {
            base.OnTargetObjectSet();

            this.CObjRep.TargetObject = this.TargetObject;
        }

        protected override DirectoryObjectHeader Header
        {
            get
            {
                return this.HeaderCtrl;
            }
        }

        protected override DirectoryObjectDetailsView ObjectDetailsView
        {
            get
            {
                return this.DV;
            }
        }

        protected override void MakeForPrintView()
        {
            base.MakeForPrintView();

            // Print output drops the create toolbar and saves no grid state.
            this.CObjRep.Visible = false;

            this.Grid.MakeForPrintView();
            this.Grid.PersistData = false;
        }
    }
}
