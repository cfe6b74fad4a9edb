/*
 * Pairs a grid component identifier with its column layout. The constructor rejects a null layout,
 * so Columns is never null.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Web.Core.ListView;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Browsing
{
    public class ComponentListViewColumns
    {
        private ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM component;
        private ListViewColumns columns;

        public ComponentListViewColumns(ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM component, ListViewColumns columns)
        {
            // Throws ArgumentNullException before any field is assigned.
            if (columns == null)
                throw new ArgumentNullException("columns");

            this.component = component;
            this.columns = columns;
        }

        public ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM Component
        {
            get { return this.component; }
        }

        public ListViewColumns Columns
        {
            get { return this.columns; }
        }
    }
}
