/*
 * Lists user accounts that have no manager attribute. The report has no options, and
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
    public class UsersWithoutManagerReport : Report
    {
        protected override string Description
        {
            get
            {
                return ReportsEmbeddedStrings.UsersWithoutManagerDescription;
            }
        }

        protected override string Name
        {
            get
            {
                return ReportsEmbeddedStrings.UsersWithoutManager;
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
            // Builds the presence clause "(manager=*)" by hand and negates it, so any user with a
            // manager value drops out.
            sb.Append(FilterBuilder.CreateNegation("(" + "manager" + "=*)"));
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
