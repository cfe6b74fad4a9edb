/*
 * Report with no options that lists objects matching objectCategory group together with a
 * mailNickname * term. DistributionListMembersReport builds the same group filter to find the
 * groups whose members it lists.
 */
using System;
using System.Text;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.UI.Resources;
using Daldalio.Adaxes.Web.Common.Controls.GridView;


namespace Daldalio.Adaxes.Web.UI.Reports
{
    public class DistributionListsReport : Report
    {
        protected override string Description
        {
            get
            {
                return ReportsEmbeddedStrings.DistributionListsReportDescription;
            }
        }

        protected override string Name
        {
            get
            {
                return ReportsEmbeddedStrings.DistributionListsReport;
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

            // The result is just "(&", the two terms, and ")". It has no user, domain or
            // membership restriction.
            StringBuilder sb = new StringBuilder();
            sb.Append("(&");
            sb.Append(FilterBuilder.Create("objectCategory", "group"));
            sb.Append(FilterBuilder.Create("mailNickname", "*", true));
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
