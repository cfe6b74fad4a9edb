using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Web.Common.Core.ListView;
using Daldalio.Adaxes.Web.Core.ListView;

namespace Daldalio.Adaxes.Web.Common.Configuration.Browsing
{
	/// <summary>
	/// Describes list view columns for the Web UI component.
	/// </summary>
	public class ComponentListViewColumns
	{
		private ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM component;
		private ListViewColumns columns;

		/// <summary>
		/// Initializes a new instance of the <see cref="ComponentListViewColumns"/> class.
		/// </summary>
		/// <param name="component">The component.</param>
		/// <param name="columns">The list view columns.</param>
		public ComponentListViewColumns(ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM component, ListViewColumns columns)
		{
			// Columns must not be null, because the normalizer reads Columns from every entry
			// without a null check.
			if (columns == null)
			{
				throw new ArgumentNullException("columns");
			}

			// The component enum value is stored without a range check; the normalizer treats
			// values of 256 and above in a special way.
			this.component = component;
			this.columns = columns;
		}

		/// <summary>
		/// Gets the component.
		/// </summary>
		public ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM Component
		{
			get
			{
				return this.component;
			}
		}

		/// <summary>
		/// Gets the list view columns.
		/// </summary>
		public ListViewColumns Columns
		{
			get
			{
				return this.columns;
			}
		}
	}
}
