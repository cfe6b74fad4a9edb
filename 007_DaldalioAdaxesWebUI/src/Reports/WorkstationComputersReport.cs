/*
 * Builds a report with no options whose grid lists computer objects. It does this by giving the
 * directory grid an LDAP search filter made of four clauses.
 */
using System;
using System.Text;
using System.Web.UI;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
    public class WorkstationComputersReport : Report
    {
        private const int SamMachineAccount = 0x30000001;
        private const int WorkstationTrustAccount = 0x1000;

        protected override string Description
        {
            get { return ReportsEmbeddedStrings.WorkstationComputersDescription; }
        }

        protected override string Name
        {
            get { return ReportsEmbeddedStrings.WorkstationComputers; }
        }

        /// <summary>
        /// The options text reuses the general description, since this report has no options to
        /// describe.
        /// </summary>
        protected override string OptionsSpecificDescription
        {
            get { return Description; }
        }

        protected override void InitDirectoryGridView(IDirectoryGridView gridView)
        {
            if (gridView == null)
            {
                throw new ArgumentNullException("gridView");
            }
            StringBuilder filterBuilder = new StringBuilder();
            // The leading "(&" and the closing ")" wrap the four clauses in an LDAP AND, so an
            // entry is listed only when it matches every clause. The last two clauses test bits of
            // sAMAccountType and userAccountControl against the constants above instead of testing
            // for equality.
            filterBuilder.Append("(&");
            filterBuilder.Append(FilterBuilder.Create("objectCategory", "computer"));
            filterBuilder.Append(FilterBuilder.Create("objectClass", "computer"));
            filterBuilder.Append(FilterBuilder.CreateBitAndMatch("sAMAccountType", SamMachineAccount));
            filterBuilder.Append(FilterBuilder.CreateBitAndMatch("userAccountControl", WorkstationTrustAccount));
            filterBuilder.Append(")");
            gridView.SearchFilter = filterBuilder.ToString();
        }

        /// <summary>
        /// Returning null means no options control is built for this report.
        /// </summary>
        protected override Control CreateOptionsControl()
        {
            return null;
        }
    }
}
