/*
 * Lists user accounts that have never logged on, judged by lastLogonTimestamp. The report has no
 * options, and InitDirectoryGridView sets one static filter.
 */
using System;
using System.Globalization;
using System.Text;
using System.Web.UI;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
    public class UsersNeverLoggedOnReport : Report
    {
        protected override string Description
        {
            get
            {
                return ReportsEmbeddedStrings.UsersNeverLoggedOnDescription;
            }
        }

        protected override string Name
        {
            get
            {
                return ReportsEmbeddedStrings.UsersNeverLoggedOn;
            }
        }

        protected override string OptionsSpecificDescription
        {
            get
            {
                return Description;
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
            // Opens an OR group: the attribute equals 0, or it is absent altogether. An account
            // with no lastLogonTimestamp matches through the negated presence test.
            sb.Append("(|");
            // Formats zero with the invariant culture so the filter text is "0" in every culture.
            sb.Append(FilterBuilder.Create("lastLogonTimestamp", 0.ToString(CultureInfo.InvariantCulture)));
            sb.Append(FilterBuilder.CreateNegation("(" + "lastLogonTimestamp" + "=*)"));
            // Closes the OR group and then the outer AND.
            sb.Append("))");
            gridView.SearchFilter = sb.ToString();
        }

        protected override Control CreateOptionsControl()
        {
            return null;
        }
    }
}
