/*
 * Lists user accounts whose msExchHideFromAddressLists attribute is TRUE. The report has no
 * options, so its description is the fixed text, and InitDirectoryGridView sets one static LDAP
 * filter on the grid.
 */
using System;
using System.Text;
using System.Web.UI;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
    public class UsersHiddenFromExchangeAddressListsReport : Report
    {
        protected override string Description
        {
            get
            {
                return ReportsEmbeddedStrings.UsersHiddenFromExchangeAddressListsDescription;
            }
        }

        protected override string Name
        {
            get
            {
                return ReportsEmbeddedStrings.UsersHiddenFromExchangeAddressLists;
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

            // ANDs four clauses: the person category, the user class, a bitwise-AND match of
            // sAMAccountType against the constant, and the hidden attribute equal to TRUE. The
            // result has the form "(&...)".
            StringBuilder sb = new StringBuilder();
            sb.Append("(&");
            sb.Append(FilterBuilder.Create("objectCategory", "person"));
            sb.Append(FilterBuilder.Create("objectClass", "user"));
            sb.Append(FilterBuilder.CreateBitAndMatch("sAMAccountType", 805306368));
            sb.Append(FilterBuilder.Create("msExchHideFromAddressLists", "TRUE", true));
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
