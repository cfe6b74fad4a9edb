/*
 * Shows an organizational unit's summary header: name, icon, description, action links and a
 * collapsible info panel. The panel lists phone, fax, address, post office box, business category,
 * manager, home page and see-also values. AddPropertiesToLoad asks for the attributes the panel
 * reads, plus those of the action links, so they are loaded before OnLoad reads TargetObjectInfo.
 * OnLoad fills one table cell per attribute with a viewer from a value processor, hides rows that
 * get no viewer, and hides the whole panel when no row gets content. A
 * SimpleDirectoryObjectHeaderPresenter built over this header works through its
 * ISimpleDirectoryObjectHeader members.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.ValueProcessors;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    /// <summary>
    /// OrganizationalUnit header user control.
    /// </summary>
    public class OrganizationalUnitHeader : DirectoryObjectHeader<ISimpleDirectoryObjectHeader>, ISimpleDirectoryObjectHeader
    {
        /// <summary>
        /// Holds the attribute names this header needs loaded. The list is shared by all instances
        /// and is exposed through RequiredProperties.
        /// </summary>
        private static readonly ReadOnlyCollection<string> requiredProperties =
            Array.AsReadOnly<string>(new string[] 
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
                "seeAlso",
             });

        protected Daldalio.Adaxes.Web.UI.Common.Controls.ImageWithoutID ObjectIcon;
        protected Daldalio.Adaxes.Web.UI.Common.Controls.LabelWithoutID NameLabel;
        protected ObjectActionsLinks ALinks;
        protected Daldalio.Adaxes.Web.UI.Common.Controls.LabelWithoutID DescriptionLabel;
        protected Daldalio.Adaxes.Web.UI.Common.Controls.PanelWithoutID AdditionalLinksPanel;
        /// <summary>
        /// Hidden at the end of OnLoad when none of the info rows received content.
        /// </summary>
        protected System.Web.UI.WebControls.Panel OUInfoPanel;
        /// <summary>
        /// The container that FindControl searches for the info cells, rows and address label.
        /// Results are used or cast directly, so every ID used in this class must exist inside it.
        /// </summary>
        protected Daldalio.Adaxes.Web.UI.Common.Controls.RollupButton OUnfoRollupButton;
        
        /// <summary>
        /// OU decription.
        /// </summary>
        public string Description
        {
            // Reads and writes the description label's text directly.
            get { return this.DescriptionLabel.Text; }
            set { this.DescriptionLabel.Text = value; }
        }

        /// <summary>
        /// Returns the same static, read-only list for every instance, so callers cannot change it.
        /// </summary>
        public ReadOnlyCollection<string> RequiredProperties
        {
            get { return requiredProperties; }
        }

        /// <summary>
        /// Used for specifying OU icon.
        /// </summary>
        /// <param name="iconFileName"></param>
        public void SetObjectIconInfo(string iconFileName, string altText)
        {
            // BuildObjectTypeIconUrl turns the file name into the image URL, and altText becomes
            // the image's alternate text.
            this.ObjectIcon.ImageUrl = Daldalio.Adaxes.Web.Utils.GlobalConstants.BuildObjectTypeIconUrl(iconFileName);
            this.ObjectIcon.AlternateText = altText;
        }

        public bool EditLinkVisible
        {
            get 
            { 
                // Delegates to the EditPanelVisible flag of the action links control from the
                // ObjectActionsLinks override, which is ALinks.
                return ObjectActionsLinks.EditPanelVisible;
            }
            set
            {
                ObjectActionsLinks.EditPanelVisible = value;
            }
        }

        /// <summary>
        /// Gets or sets name, displayed in header. 
        /// </summary>
        protected override string Name
        {
            get { return this.NameLabel.Text; }
            set { this.NameLabel.Text = value; }
        }
        
        /// <summary>
        /// Gets actions links LinkPanel control.
        /// </summary>
        protected override ObjectActionsLinks ObjectActionsLinks
        {
            // ALinks is the action links control that the base header and AddPropertiesToLoad work
            // with.
            get { return this.ALinks; }
        }

        private ValueViewContext valueViewContext;

        /// <summary>
        /// Created on first use from TargetObjectInfo and then reused for every viewer built by
        /// CreatePropertyViewer on this instance.
        /// </summary>
        private ValueViewContext ValueViewContext
        {
            get
            {
                if (valueViewContext == null)
                {
                    valueViewContext = new ValueViewContext(TargetObjectInfo);
                }
                return valueViewContext;
            }
        }

        /// <summary>
        /// Adds ObjectLinks required properties.
        /// </summary>
        public override void AddPropertiesToLoad(UniqueItemCollection<string> propertiesToLoad)
        {
            // A null collection is rejected before anything is added.
            if (propertiesToLoad == null)
            {
                throw new ArgumentNullException("propertiesToLoad");
            }
            // The action links add their own attributes first, and then the whole
            // requiredProperties list is appended.
            ObjectActionsLinks.AddPropertiesToLoad(propertiesToLoad);
            propertiesToLoad.AddRange(requiredProperties);
        }

        protected override DirectoryObjectHeaderPresenter<ISimpleDirectoryObjectHeader> CreatePresenter()
        {
            // The presenter receives this header as its ISimpleDirectoryObjectHeader view.
            return new SimpleDirectoryObjectHeaderPresenter<ISimpleDirectoryObjectHeader>(this);
        }

        protected override void MakeForPrintView()
        {
            base.MakeForPrintView();
            // In print view, the additional links panel is hidden on top of whatever the base
            // hides.
            AdditionalLinksPanel.Visible = false;
        }

        protected override void OnLoad(EventArgs e)
        {
            // The base load runs first, and TargetObjectInfo is read only after it.
            base.OnLoad(e);

            // Set to false as soon as any row gets content. If it is still true at the end, the
            // whole info panel is hidden.
            bool allComplete = true;

            // The helper returns true only when it added a viewer, so true means this row is shown
            // and the panel must stay visible.
            if (CreateOrganizationUnitInfoPropertyControl("telephoneNumber", "PhoneTD"))
            {
                allComplete = false;
            }

            if (CreateOrganizationUnitInfoPropertyControl("facsimileTelephoneNumber", "FaxTD"))
            {
                allComplete = false;
            }

            // The five address parts are read separately and combined into one formatted label
            // instead of one cell each.
            string street = TargetObjectInfo.GetPropertyValue<string>("street");
            string city = TargetObjectInfo.GetPropertyValue<string>("l");
            string stateOrProvince = TargetObjectInfo.GetPropertyValue<string>("st");
            string postalCode = TargetObjectInfo.GetPropertyValue<string>("postalCode");
            string country = TargetObjectInfo.GetPropertyValue<string>("co");

            // Any single non-null, non-empty part is enough to show the address row. For example,
            // with only city "Paris" set, AddressFormatter gets "Paris" and the other four parts
            // as they were read.
            if (!String.IsNullOrEmpty(street) || !String.IsNullOrEmpty(city) || 
                !String.IsNullOrEmpty(stateOrProvince) || !String.IsNullOrEmpty(postalCode) ||
                !String.IsNullOrEmpty(country))
            {
                AddressFormatter af = new AddressFormatter(street, city, stateOrProvince, postalCode, country);
                // The address label is found by ID inside the rollup button and cast to Label
                // directly.
                Label l = (Label)OUnfoRollupButton.FindControl("AddressLabel");
                l.Text = af.Format();
                allComplete = false;
            }
            else
            {
                // When all five parts are null or empty, the whole address row is hidden and the
                // panel flag is left unchanged.
                Control c = OUnfoRollupButton.FindControl("AddressRow");
                c.Visible = false;
            }

            if (CreateOrganizationUnitInfoPropertyControl("postOfficeBox", "POBoxTD"))
            {
                allComplete = false;
            }
            if (CreateOrganizationUnitInfoPropertyControl("businessCategory", "BusinessCategoryTD"))
            {
                allComplete = false;
            }
            if (CreateOrganizationUnitInfoPropertyControl("managedBy", "ManagedByTD"))
            {
                allComplete = false;
            }
            if (CreateOrganizationUnitInfoPropertyControl("wWWHomePage", "HomePageTD"))
            {
                allComplete = false;
            }

            // seeAlso can hold several values, so all of them are read and each gets its own
            // viewer.
            string[] seeAlso = TargetObjectInfo.GetPropertyValues<string>("seeAlso");
            // Only a null array hides the row. An empty array leaves the row visible with no
            // viewers and still keeps the panel visible.
            if (seeAlso != null)
            {
                Control c = OUnfoRollupButton.FindControl("SeeAlsoTD");
                for (int i = 0; i < seeAlso.Length; i++)
                {
                    string sa = seeAlso[i];
                    WebControl wc = CreatePropertyViewer("seeAlso", sa);
                    c.Controls.Add(wc);
                    // A separator goes between viewers but not after the last one. For values a,
                    // b, c the cell holds a, ", ", b, ", ", c.
                    if (i != seeAlso.Length - 1)
                    {
                        c.Controls.Add(new LiteralControl(", "));
                    }
                }
                allComplete = false;
            }
            else
            {
                Control c = OUnfoRollupButton.FindControl("SeeAlsoRow");
                c.Visible = false;
            }

            // No row got content, so the info panel is hidden as a whole rather than showing only
            // empty rows.
            if (allComplete)
            {
                this.OUInfoPanel.Visible = false;
            }
        }

        /// <summary>
        /// Create control for viewing organization unit info property value
        /// </summary>
        private bool CreateOrganizationUnitInfoPropertyControl(string attributeName, string tableCellID)
        {
            // Looks up the cell by ID inside the rollup button. Its parent is what gets hidden
            // when there is nothing to show.
            Control c = OUnfoRollupButton.FindControl(tableCellID);

            string value = TargetObjectInfo.GetPropertyValue<string>(attributeName);

            // The value processor decides whether there is anything to show; a null viewer means
            // no content for this attribute.
            WebControl wc = CreatePropertyViewer(attributeName, value);

            if (wc == null)
            {
                // Hides the cell's parent, the row, and reports that nothing was added, so the
                // caller leaves the panel flag unchanged.
                c.Parent.Visible = false;
                return false;
            }

            c.Controls.Add(wc);

            return true;
        }

        /// <summary>
        /// Gets the value processor for the attribute from the page's current factory. Its viewer
        /// adapter then builds a control with the shared ValueViewContext. The result can be null,
        /// which callers treat as nothing to show.
        /// </summary>
        private WebControl CreatePropertyViewer(string attributeName, object value)
        {
            Page page = this.Page;
            ValueProcessor vp = ValueProcessorFactory.GetCurrent(page, true).GetValueProcessor(attributeName);
            return vp.ViewerAdapter.CreateViewer(ValueViewContext, value);
        }
    }
}
