/*
 * Displays a directory object that has no dedicated viewer by listing the attributes the object
 * has. AddPropertiesToLoad adds "*" to the requested properties. OnLoad collects the names already
 * covered: the DN leaf's type, description, and the GeneralSection viewers. It adds an
 * OtherSection viewer for each remaining property name and then applies default styling to that
 * section. The header's edit link is hidden during init.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.Utils;
using Daldalio.Adaxes.Web.UI.ValueProcessors;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    /// <summary>
    /// Uknown object (not person, not group, not organizational unit) 
    /// viewer control.
    /// </summary>
    public class UknownObjectViewer : DirectoryObjectViewer
    {
        protected SimpleDirectoryObjectHeader ObjectHeader;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectDetailsView DetailsView;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectDetailsViewSection GeneralSection;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectDetailsViewSection OtherSection;

        protected override DirectoryObjectHeader Header
        {
            get { return this.ObjectHeader; }
        }

        protected override DirectoryObjectDetailsView ObjectDetailsView
        {
            get { return this.DetailsView; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Set right after the base init, so the header's edit link is already hidden before
            // load.
            this.ObjectHeader.EditLinkVisible = false;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            List<string> predefinedAttributes = new List<string>();
            // The type of the DN's leaf counts as already shown; for
            // "CN=Printer1,OU=Devices,DC=example,DC=com" that is "CN".
            DN targetDN = new DN(TargetObjectInfo.Path.DN);
            predefinedAttributes.Add(targetDN.Leaf.Type);
            predefinedAttributes.Add("description");
            foreach (PropertyViewer pv in GeneralSection.Viewers)
            {
                SinglePropertyViewer spv = pv as SinglePropertyViewer;
                if (spv != null && !String.IsNullOrEmpty(spv.PropertyName))
                {
                    predefinedAttributes.Add(spv.PropertyName);
                }
            }
            // Sorting with the same case-insensitive comparer is required, because BinarySearch
            // below only gives correct results on a list ordered by the comparer it uses.
            predefinedAttributes.Sort(StringComparer.OrdinalIgnoreCase);

            //Add property viewers for properties on TargetObject that are not present in sections
            foreach (string propertyName in TargetObjectInfo.PropertyNames)
            {
                // A negative result means not found. Property "cn" matches "CN" in the list and is
                // skipped, while a name absent from the list gets a new viewer.
                if (predefinedAttributes.BinarySearch(propertyName, StringComparer.OrdinalIgnoreCase) < 0)
                {
                    SinglePropertyViewer spv = new SinglePropertyViewer();
                    spv.PropertyName = propertyName;
                    OtherSection.Viewers.Add(spv);
                }
            }

            // Runs after the loop so the viewers added at runtime also get their default CSS
            // classes.
            DirectoryObjectDetailsViewInitializer.InitializePropertiesSection(OtherSection);
        }

        public override void AddPropertiesToLoad(UniqueItemCollection<string> propertiesToLoad)
        {
            if (propertiesToLoad == null)
            {
                throw new ArgumentNullException("propertiesToLoad");
            }
            base.AddPropertiesToLoad(propertiesToLoad);
            // After the base properties, "*" (the LDAP wildcard for all user attributes) is
            // requested so the loop in OnLoad can see each property name.
            propertiesToLoad.Add("*");
        }
    }
}
