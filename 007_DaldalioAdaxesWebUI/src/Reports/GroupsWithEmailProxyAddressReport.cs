/*
 * Report built on StringValueReport that lists groups by a proxyAddresses term whose value is the
 * text typed in the options box, or * when the box is empty. CreateOptionsControl lets the base
 * build the label and text box, then sets the caption and pre-fills the box with DefaultValue. The
 * options-specific description formats the typed value into a template.
 */
using System;
using System.Globalization;
using System.Text;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.UI.Resources;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.UI.Reports
{
    public class GroupsWithEmailProxyAddressReport : StringValueReport
    {
        protected override string Description
        {
            get
            {
                return ReportsEmbeddedStrings.GroupsWithEmailProxyAddressDescription;
            }
        }

        protected override string OptionsSpecificDescription
        {
            // StringValue reads the text box field directly, so the options control must already
            // exist when this text is requested.
            get
            {
                return String.Format(CultureInfo.CurrentCulture,
                    ReportsEmbeddedStrings.GroupsWithEmailProxyAddressDescriptionTemplate, StringValue);
            }
        }

        protected override string Name
        {
            get
            {
                return ReportsEmbeddedStrings.GroupsWithEmailProxyAddress;
            }
        }

        protected override void InitDirectoryGridView(IDirectoryGridView gridView)
        {
            if (gridView == null)
            {
                throw new ArgumentNullException("gridView");
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("(&");
            sb.Append(FilterBuilder.Create("objectCategory", "group"));
            // An empty box falls back to *, so clearing the box and leaving the default text give
            // the same filter. Any other text becomes the term's value as typed.
            sb.Append(
                FilterBuilder.Create("proxyAddresses",
                    String.IsNullOrEmpty(StringValue) ? "*" : StringValue,
                    true)
                );
            sb.Append(")");

            gridView.SearchFilter = sb.ToString();
        }

        protected override System.Web.UI.Control CreateOptionsControl()
        {
            // The base call creates captionLabel and valueTextBox, which the next two lines then
            // fill.
            System.Web.UI.Control optionsControl = base.CreateOptionsControl();

            CaptionLabel.Text = ReportsEmbeddedStrings.ProxyAddress + "&nbsp;";
            StringValueTextBox.Text = DefaultValue.ToString(CultureInfo.InvariantCulture);

            return optionsControl;
        }
    }
}
