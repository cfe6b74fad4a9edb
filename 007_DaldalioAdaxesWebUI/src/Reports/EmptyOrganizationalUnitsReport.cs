/*
 * Report with no options built on ContentOrganizationalUnitReport. It supplies its own name and
 * description and passes null as the second argument of the base InitDirectoryGridView overload,
 * where GroupsOnlyOrganizationalUnitsReport passes group.
 */
using System;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.UI.Resources;
using Daldalio.Adaxes.Web.Common.Controls.GridView;


namespace Daldalio.Adaxes.Web.UI.Reports
{
    public class EmptyOrganizationalUnitsReport : ContentOrganizationalUnitReport
    {
        protected override string Description
        {
            get
            {
                return ReportsEmbeddedStrings.EmptyOrganizationalUnitsDescription;
            }
        }

        protected override string Name
        {
            get
            {
                return ReportsEmbeddedStrings.EmptyOUs;
            }
        }

        protected override string OptionsSpecificDescription
        {
            get
            {
                return Description;
            }
        }

        /// <summary>
        /// The null check runs before delegating, so a missing grid view fails here with this
        /// method's parameter name.
        /// </summary>
        protected override void InitDirectoryGridView(IDirectoryGridView gridView)
        {
            if (gridView == null)
            {
                throw new ArgumentNullException("gridView");
            }

            InitDirectoryGridView(gridView, null);
        }

        protected override System.Web.UI.Control CreateOptionsControl()
        {
            return null;
        }
    }
}
