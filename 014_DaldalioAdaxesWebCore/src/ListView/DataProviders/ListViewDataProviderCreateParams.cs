using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders.Dto;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders
{
	/// <summary>
	/// List view data provider creation parameters.
	/// </summary>
	public abstract class ListViewDataProviderCreateParams
	{
		/// <summary>
		/// Called once from the provider constructor; the result becomes the provider's ListItems
		/// and starts its change tracking.
		/// </summary>
		public abstract IListItems GetListItems(ListViewDataProviderContext context);

		/// <summary>
		/// Custom display names for items, applied by key of the items.
		/// </summary>
		public ObjectCustomDisplayNameDto[] CustomDisplayNames { get; set; }
	}
}
