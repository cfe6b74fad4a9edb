/*
 * Lists user accounts with a proxyAddresses value matching the text entered in the options.
 * StringValueReport supplies the caption label, the text box and StringValue. This class sets the
 * caption and the default text, and builds the filter from StringValue.
 */
using System;
using System.Globalization;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
    public class UsersWithEmailProxyAddressReport : StringValueReport
    {
        protected override string Description
        {
            get
            {
                return ReportsEmbeddedStrings.UsersWithEmailProxyAddressDescription;
            }
        }

        protected override string OptionsSpecificDescription
        {
            get
            {
                // The template receives the raw entered text, which may be empty, even though the
                // filter turns empty input into "*".
                return string.Format(CultureInfo.CurrentCulture,
                    ReportsEmbeddedStrings.UsersWithEmailProxyAddressDescriptionTemplate, StringValue);
            }
        }

        protected override string Name
        {
            get
            {
                return ReportsEmbeddedStrings.UsersWithEmailProxyAddress;
            }
        }

        protected override void InitDirectoryGridView(IDirectoryGridView gridView)
        {
            if (gridView == null) throw new ArgumentNullException("gridView");

            StringBuilder sb = new StringBuilder();
            sb.Append("(&");
            sb.Append(FilterBuilder.Create("objectCategory", "person"));
            sb.Append(FilterBuilder.Create("objectClass", "user"));
            sb.Append(FilterBuilder.CreateBitAndMatch("sAMAccountType", 805306368));
            // Empty input becomes "*", a presence match that lists every user with any proxy
            // address. Otherwise the entered text is the value to match.
            sb.Append(FilterBuilder.Create("proxyAddresses", string.IsNullOrEmpty(StringValue) ? "*" : StringValue, true));
            sb.Append(")");
            gridView.SearchFilter = sb.ToString();
        }

        protected override Control CreateOptionsControl()
        {
            // The base call must come first because it creates CaptionLabel and
            // StringValueTextBox, which are set just after.
            Control result = base.CreateOptionsControl();
            CaptionLabel.Text = ReportsEmbeddedStrings.ProxyAddress + "&nbsp;";
            // Pre-fills the box with DefaultValue in its invariant-culture form.
            StringValueTextBox.Text = DefaultValue.ToString(CultureInfo.InvariantCulture);
            return result;
        }
    }
}
