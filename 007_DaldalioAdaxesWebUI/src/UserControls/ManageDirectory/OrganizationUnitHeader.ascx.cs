/*
 * Builds the header shown for an organizational unit on a directory management page and fills a
 * collapsible info panel from the target object's property snapshot. AddPropertiesToLoad supplies
 * the attribute names, including those the action links need, that OnLoad later reads from
 * TargetObjectContext.Snapshot. For each attribute, a value processor chosen by attribute name
 * turns the value into a viewer control, which is placed into a named table cell inside the rollup
 * button. Rows whose viewer is null or whose value is absent are hidden, and the whole panel is
 * hidden when no row was filled. PathItem is a separate immutable pair of a URL and display text.
 */
using System;
using System.Collections.ObjectModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Web;
using Daldalio.Adaxes.Web.UI.ValueProcessors;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.UI.Controls;
using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Utils;
using Controls = Daldalio.Adaxes.Web.UI.Controls;

namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
	public class OrganizationalUnitHeader : DirectoryObjectHeader
    <ISimpleDirectoryObjectHeader>, ISimpleDirectoryObjectHeader
	{
        /// <summary>
        /// Shared by all instances and filled once by the static constructor; the read-only wrapper
        /// keeps callers of RequiredProperties from changing the list.
        /// </summary>
        private static readonly ReadOnlyCollection<string> requiredProperties;

        protected ImageWithoutID ObjectIcon;
        protected LabelWithoutID NameLabel;
        protected ObjectActionsLinks ALinks;
        protected LabelWithoutID DescriptionLabel;
        protected PanelWithoutID AdditionalLinksPanel;
        protected Panel OUInfoPanel;
        protected RollupButton OUnfoRollupButton;

        static OrganizationalUnitHeader()
        {
            // Every attribute that OnLoad reads is listed here, plus description, so adding a row
            // to the panel means adding its attribute name to this list too.
            string[] properties = new string[]
            {
                "description",
                "telephoneNumber",
                "facsimileTelephoneNumber",
                "street",
                "l",
                "st",
                "postalCode",
                "co",
                "postOfficeBox",
                "businessCategory",
                "managedBy",
                "wWWHomePage",
                "seeAlso"
            };

            requiredProperties = Array.AsReadOnly(properties);
        }

		#region Public properties
        public string Description
        {
            get { return DescriptionLabel.Text; }
            set { DescriptionLabel.Text = value; }
        }

        public string UnknownObjectIcon
        {
            get { return "unknown.big.png"; }
        }

        public ReadOnlyCollection<string> RequiredProperties
        {
            get { return requiredProperties; }
        }

        public void SetObjectIconInfo(string iconFileName, string altText)
        {
            // The markup's ImageUrl acts as the base folder; with "~/Images/" and "ou.big.png" the
            // result is "~/Images/ou.big.png", but a base without a trailing slash has its last
            // segment replaced instead.
            ObjectIcon.ImageUrl = VirtualPathUtility.Combine
                (ObjectIcon.ImageUrl, iconFileName);

            ObjectIcon.AlternateText = altText;
        }
        #endregion

        #region Controls properties

        /// <summary>
        /// Forwards to the action links control rather than keeping its own state.
        /// </summary>
        public bool EditLinkVisible
        {
            get { return this.ObjectActionsLinks.EditLinkVisible; }
            set { this.ObjectActionsLinks.EditLinkVisible = value; }
        }
        #endregion

        #region protected & private
        private ValueViewContext valueViewContext;

        protected override string Name
        {
            get { return NameLabel.Text; }
            set { NameLabel.Text = value; }
        }

        protected override ObjectActionsLinks ObjectActionsLinks
        {
            get { return ALinks; }
        }

        /// <summary>
        /// Created lazily on first use and then reused by every viewer this control builds.
        /// </summary>
        private ValueViewContext ValueViewContext
        {
            get
            {
                if (valueViewContext == null)
                {
                    valueViewContext = new ValueViewContext(TargetObjectContext);
                }

                return valueViewContext;
            }
        }

        /// <summary>
        /// The action links add their own attributes first, then this header's list is appended to
        /// the same collection.
        /// </summary>
        public override void AddPropertiesToLoad(UniqueItemCollection<string> propertiesToLoad)
        {
            if (propertiesToLoad == null)
            {
                throw new ArgumentNullException("propertiesToLoad");
            }

            ObjectActionsLinks.AddPropertiesToLoad(propertiesToLoad);

            propertiesToLoad.AddRange(requiredProperties);
        }

        protected override DirectoryObjectHeaderPresenter<ISimpleDirectoryObjectHeader>
            CreatePresenter()
        {
            return new SimpleDirectoryObjectHeaderPresenter
                <ISimpleDirectoryObjectHeader>(this);
        }

        protected override void MakeForPrintView()
        {
            // Print view keeps the base behaviour and also drops the additional links panel.
            base.MakeForPrintView();
            AdditionalLinksPanel.Visible = false;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Every value below comes from this one property list, so each attribute must have
            // been requested through AddPropertiesToLoad.
            IADsPropertyList pList = TargetObjectContext.Snapshot.PropertyList;

            // Starts true, and each row that gets content sets it to false; the panel disappears
            // only if all rows ended up empty.
            bool needHidePanel = true;

            if (CreateOrganizationUnitInfoPropertyControl
                    ("telephoneNumber", pList, "PhoneTD"))
            {
                needHidePanel = false;
            }

            if (CreateOrganizationUnitInfoPropertyControl
                    ("facsimileTelephoneNumber", pList, "FaxTD"))
            {
                needHidePanel = false;
            }

            string street = AdsiHelper.GetSinglePropertyValue
                <string>(pList, "street");
            string city   = AdsiHelper.GetSinglePropertyValue
                <string>(pList, "l");
            string state  = AdsiHelper.GetSinglePropertyValue
                <string>(pList, "st");
            string postalCode = AdsiHelper.GetSinglePropertyValue
                <string>(pList, "postalCode");
            string country = AdsiHelper.GetSinglePropertyValue
                <string>(pList, "co");

            // The five address parts share a single row, and any one non-empty part is enough to
            // show it; for example, only a city of "Berlin" still shows the row with the formatted
            // address.
            if (!string.IsNullOrEmpty(street) || !string.IsNullOrEmpty(city) ||
                !string.IsNullOrEmpty(state) || !string.IsNullOrEmpty(postalCode) ||
                !string.IsNullOrEmpty(country))
            {
                AddressFormatter addressFormatter = new AddressFormatter
                    (street, city, state, postalCode, country);

                Label addressLabel = (Label)OUnfoRollupButton.FindControl("AddressLabel");
                addressLabel.Text = addressFormatter.Format();

                needHidePanel = false;
            }
            else
            {
                // With no address parts at all, the whole row is hidden instead of showing an
                // empty label.
                Control addressRowControl = OUnfoRollupButton.FindControl("AddressRow");
                addressRowControl.Visible = false;
            }

            if (CreateOrganizationUnitInfoPropertyControl
                    ("postOfficeBox", pList, "POBoxTD"))
            {
                needHidePanel = false;
            }

            if (CreateOrganizationUnitInfoPropertyControl
                    ("businessCategory", pList, "BusinessCategoryTD"))
            {
                needHidePanel = false;
            }

            if (CreateOrganizationUnitInfoPropertyControl
                    ("managedBy", pList, "ManagedByTD"))
            {
                needHidePanel = false;
            }

            if (CreateOrganizationUnitInfoPropertyControl
                    ("wWWHomePage", pList, "HomePageTD"))
            {
                needHidePanel = false;
            }

            // seeAlso can hold several values, so all of them are read, and a null result is taken
            // as no values.
            string[] seeAlso = AdsiHelper.GetPropertyValues<string>(pList, "seeAlso");

            if (seeAlso != null)
            {
                Control seeAlsoControl = OUnfoRollupButton.FindControl("SeeAlsoTD");

                for (int i = 0; i < seeAlso.Length; i++)
                {
                    string item = seeAlso[i];
                    WebControl viewer = CreatePropertyViewer("seeAlso", item);
                    seeAlsoControl.Controls.Add(viewer);

                    // Separators go only between items; three values give viewer, ", ", viewer, ",
                    // ", viewer.
                    if (i != seeAlso.Length - 1)
                    {
                        seeAlsoControl.Controls.Add(new LiteralControl(", "));
                    }
                }
                needHidePanel = false;

            }
            else
            {
                // Hides the row so that no empty seeAlso label is shown.
                Control seeAlsoRowControl = OUnfoRollupButton.FindControl("SeeAlsoRow");
                seeAlsoRowControl.Visible = false;
            }

            if (needHidePanel)
            {
                OUInfoPanel.Visible = false;
            }
        }

        /// <summary>
        /// Returns true when a viewer was placed in the cell, which lets OnLoad decide whether the
        /// panel has any content.
        /// </summary>
        private bool CreateOrganizationUnitInfoPropertyControl
            (string attributeName, IADsPropertyList propertyList, string tableCellID)
        {
            // The cell is looked up inside the rollup button, so the ID must match a control in
            // its template.
            Control tableCell = OUnfoRollupButton.FindControl(tableCellID);

            string value = AdsiHelper.GetSinglePropertyValue<string>(propertyList, attributeName);
            WebControl viewer = CreatePropertyViewer(attributeName, value);

            // A null viewer counts as nothing to display, and the cell's parent, the table row, is
            // hidden.
            if (viewer == null)
            {
                tableCell.Parent.Visible = false;
                return false;
            }

            tableCell.Controls.Add(viewer);
            return true;
        }

        private WebControl CreatePropertyViewer(string attributeName, object value)
        {
            // The processor is chosen by attribute name, so each attribute gets its own
            // formatting, such as a link for the home page or a name for managedBy.
            ValueProcessor valueProcessor = ValueProcessorFactory.GetCurrent(Page, true)
                .GetValueProcessor(attributeName);

            // Every viewer shares the lazily created ValueViewContext bound to the target object.
            return valueProcessor.ViewerAdapter.CreateViewer(ValueViewContext, value);
        }

        #endregion
    }

    /// <summary>
    /// Immutable after construction: both values are set only by the constructor and exposed
    /// read-only.
    /// </summary>
    public class PathItem
    {
        private string url;
        private string text;

        public PathItem(string url, string text)
        {
            this.url = url;
            this.text = text;
        }

        public string Url
        {
            get { return url; }
        }

        public string Text
        {
            get { return text; }
        }
    }
}
