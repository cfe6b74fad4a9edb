namespace Daldalio.Adaxes.Web.UI.Reports
{
    using System;
    using System.Text;
    using System.Web.UI;
    
    using Resources;

    using Daldalio.Adaxes.Ldap;
    using Daldalio.Adaxes.Web.Utils;
    using Daldalio.Adaxes.Web.Common.Controls.GridView;

    /// <summary>
    /// Provides methods for manipulating computers, not managed by some user.
    /// </summary>
    public class UnmanagedComputersReport : Report
    {
        /// <summary>
        /// Gets the description of this report.
        /// </summary>
        /// <value>The description.</value>
        protected override string Description
        {
            get { return ReportsEmbeddedStrings.UnmanagedComputersDescription; }
        }

        /// <summary>
        /// Gets the name of this report.
        /// </summary>
        /// <value>The name.</value>
        protected override string Name
        {
            get { return ReportsEmbeddedStrings.UnmanagedComputers; }
        }

        /// <summary>
        /// Gets the options specific description of the report.
        /// </summary>
        /// <value>The options specific description.</value>
        protected override string OptionsSpecificDescription
        {
            get { return Description; }
        }

        /// <summary>
        /// Implements initialization of the grid view, bound to the report.
        /// </summary>
        /// <param name="gridView">The grid view, bound to this report.</param>
        protected override void InitDirectoryGridView(IDirectoryGridView gridView)
        {
            if (gridView == null)
            {
                throw new ArgumentNullException("gridView");
            }

            StringBuilder innerFilter = new StringBuilder();

            // The AND wrapper opened here is closed after the last clause; any new clause has to
            // go between the two.
            innerFilter.Append("(&");

            innerFilter.Append(FilterBuilder.Create("objectCategory", "computer"));
            // Matches computer accounts by the bits set in sAMAccountType, alongside the computer
            // object category.
            innerFilter.Append(FilterBuilder.CreateBitAndMatch("sAMAccountType", 0x30000001));
            // Presence test: computers with any managedBy value are excluded, so only computers
            // with no manager remain.
            innerFilter.Append(FilterBuilder.CreateNegation("(managedBy=*)"));

            innerFilter.Append(")");

            gridView.SearchFilter = innerFilter.ToString();
        }

        /// <summary>
        /// Creates the options control, which gets displayed in the options panel.
        /// </summary>
        /// <returns>A newly created options control or null if there is no options.</returns>
        protected override Control CreateOptionsControl()
        {
            // This report has no options, so the viewer treats it as ready to generate straight
            // away.
            return null;
        }
    }
}
