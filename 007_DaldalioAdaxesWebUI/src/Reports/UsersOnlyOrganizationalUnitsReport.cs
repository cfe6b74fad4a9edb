/*
 * Lists organizational units through the ContentOrganizationalUnitReport base. It passes "person"
 * as the object category to the base helper, has no options, and reuses the fixed description.
 */
using System;
using System.Web.UI;

using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
    public class UsersOnlyOrganizationalUnitsReport : ContentOrganizationalUnitReport
    {
        protected override string Description
        {
            get
            {
                return ReportsEmbeddedStrings.UsersOnlyOrganizationalUnitsDescription;
            }
        }

        protected override string Name
        {
            get
            {
                return ReportsEmbeddedStrings.OUsWithUsersOnly;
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

            // Delegates to the base overload, where "person" is this report's only specific input.
            InitDirectoryGridView(gridView, "person");
        }

        /// <summary>
        /// Returns no options control because the report takes no parameters.
        /// </summary>
        protected override Control CreateOptionsControl()
        {
            return null;
        }
    }
}
