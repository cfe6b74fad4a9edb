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
    /// Provides methods for manipulating groups, not managed by some user.
    /// </summary>
    public class UnmanagedGroupsReport : Report
    {
        /// <summary>
        /// Gets the description of this report.
        /// </summary>
        /// <value>The description.</value>
        protected override string Description
        {
            get { return ReportsEmbeddedStrings.UnManagedGroupsDescription; }
        }

        /// <summary>
        /// Gets the name of this report.
        /// </summary>
        /// <value>The name.</value>
        protected override string Name
        {
            get { return ReportsEmbeddedStrings.UnManagedGroups; }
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

            innerFilter.Append("(&");

            // No sAMAccountType clause is used here, so every object in the group category is
            // included whatever its group type.
            innerFilter.Append(FilterBuilder.Create("objectCategory", "group"));
            // Excludes groups that have any managedBy value set.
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
            // With no options control, the viewer generates this report immediately on load.
            return null;
        }
    }
}
