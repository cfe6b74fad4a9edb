using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;

namespace Daldalio.Adaxes.Web.Common.Configuration.Browsing
{
	/// <summary>
	/// Represents visibility customization for GridView column.
	/// </summary>
	[Serializable]
	public class GridViewColumnVisibilityCustomization
	{
		/// <summary>
		/// Both values are fixed at construction, so an instance cannot change after it is
		/// serialized or shared.
		/// </summary>
		private readonly ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM gridViewComponent;
		private readonly int priority;

		/// <summary>
		/// Initializes a new instance of the <see cref="GridViewColumnVisibilityCustomization"/> class.
		/// </summary>
		/// <param name="gridViewComponent">The grid view component.</param>
		/// <param name="priority">The priority.</param>
		public GridViewColumnVisibilityCustomization(ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM gridViewComponent, int priority)
		{
			this.gridViewComponent = gridViewComponent;
			this.priority = priority;
		}

		/// <summary>
		/// Gets the grid view component.
		/// </summary>
		/// <value>The grid view component.</value>
		public ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM GridViewComponent
		{
			get { return gridViewComponent; }
		}

		/// <summary>
		/// Gets the priority of GridView component.
		/// </summary>
		/// <value>The priority.</value>
		public int Priority
		{
			get { return priority; }
		}
	}
}
