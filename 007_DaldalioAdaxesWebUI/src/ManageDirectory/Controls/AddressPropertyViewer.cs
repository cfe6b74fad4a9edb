/*
 * Shows a directory object's postal address as a single HTML block under a fixed Address label.
 * AddRequredPropertyNames asks for the five address attributes. DataBindChildren reads them from
 * the parent view's target object and passes them to AddressFormatter, which HTML-encodes each
 * part; the result is inserted as a literal.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using Resources;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    public class AddressPropertyViewer : PropertyViewer
    {
        #region PropertyViewer Members

        /// <summary>
        /// Appends all required properies to the set.
        /// </summary>
        /// <inheritdoc cref="PropertyViewer.AddRequredPropertyNames"/>
        public override void AddRequredPropertyNames(HashSet<string> propertyNames)
        {
            if (propertyNames == null)
            {
                throw new ArgumentNullException("propertyNames");
            }

            // l is passed on as the city, st as the state and co as the country, matching the
            // reads in DataBindChildren.
            propertyNames.Add("streetAddress");
            propertyNames.Add("l");
            propertyNames.Add("st");
            propertyNames.Add("co");
            propertyNames.Add("postalCode");
        }

        #endregion

        /// <summary>
        /// Populates the PropertyViewContainer with dynamically created content.
        /// </summary>
        protected override void DataBindChildren()
        {
            // Cleared so that binding again does not stack a second address.
            this.PropertyValuesCell.Controls.Clear();

            string street = this.ParentDetailsView.TargetObject.GetPropertyValue<string>("streetAddress");
            string city = this.ParentDetailsView.TargetObject.GetPropertyValue<string>("l");
            string state = this.ParentDetailsView.TargetObject.GetPropertyValue<string>("st");
            string zip = this.ParentDetailsView.TargetObject.GetPropertyValue<string>("postalCode");
            string country = this.ParentDetailsView.TargetObject.GetPropertyValue<string>("co");

            // Argument order matters: postalCode goes in as the zip code before co goes in as the
            // country, even though co is requested earlier.
            var addressFormatter = new AddressFormatter(street, city, state, zip, country);
            this.PropertyValuesCell.Controls.Add(new LiteralControl(addressFormatter.Format()));
        }

        /// <summary>
        /// Supplies content for property name table cell.
        /// </summary>
        protected override void PopulatePropertyNameCell()
        {
            base.PopulatePropertyNameCell();

            this.PropertyDisplayName = Strings.Address;
        }
    }
}
