/*
 * Lists user accounts with no msExchHomeServerName value. The report has no options, and
 * InitDirectoryGridView sets one static filter.
 */
using System;
using System.Text;
using System.Web.UI;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
    public class UsersWithoutMailboxReport : Report
    {
        protected override string Description
        {
            get
            {
                return ReportsEmbeddedStrings.UsersWithoutMailboxDescription;
            }
        }

        protected override string Name
        {
            get
            {
                return ReportsEmbeddedStrings.UsersWithoutMailbox;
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
            // Negates a "*" presence test on msExchHomeServerName, so only users lacking that
            // attribute pass the AND.
            sb.Append(FilterBuilder.CreateNegation(FilterBuilder.Create("msExchHomeServerName", "*", true)));
            sb.Append(")");
            gridView.SearchFilter = sb.ToString();
        }

        /// <summary>
        /// Returns null because the report takes no parameters.
        /// </summary>
        protected override Control CreateOptionsControl()
        {
            return null;
        }
    }
}
