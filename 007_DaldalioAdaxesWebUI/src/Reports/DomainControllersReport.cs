/*
 * Report with no options that lists computer objects picked out by an LDAP AND of objectCategory
 * computer, objectClass computer and two bitwise-AND matches, one on sAMAccountType and one on
 * userAccountControl.
 */
using System;
using System.Text;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.UI.Resources;
using Daldalio.Adaxes.Web.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.UI.Reports
{
    public class DomainControllersReport : Report
    {
        protected override string Description
        {
            get
            {
                return ReportsEmbeddedStrings.DomainControllersDescription;
            }
        }

        protected override string Name
        {
            get
            {
                return ReportsEmbeddedStrings.DomainControllers;
            }
        }

        /// <summary>
        /// There are no options, so the options-specific text is the plain description.
        /// </summary>
        protected override string OptionsSpecificDescription
        {
            get
            {
                return Description;
            }
        }

        protected override void InitDirectoryGridView(IDirectoryGridView gridView)
        {
            if (gridView == null)
            {
                throw new ArgumentNullException("gridView");
            }

            // The sAMAccountType constant is one greater than the one used by the user reports.
            // 8192 is the single bit 2^13, so the userAccountControl match keeps only objects with
            // that bit set.
            StringBuilder sb = new StringBuilder();
            sb.Append("(&");
            sb.Append(FilterBuilder.Create("objectCategory", "computer"));
            sb.Append(FilterBuilder.Create("objectClass", "computer"));
            sb.Append(FilterBuilder.CreateBitAndMatch("sAMAccountType", 805306369));
            sb.Append(FilterBuilder.CreateBitAndMatch("userAccountControl", 8192));
            sb.Append(")");

            gridView.SearchFilter = sb.ToString();
        }

        /// <summary>
        /// No options control is built for this report.
        /// </summary>
        protected override System.Web.UI.Control CreateOptionsControl()
        {
            return null;
        }
    }
}
