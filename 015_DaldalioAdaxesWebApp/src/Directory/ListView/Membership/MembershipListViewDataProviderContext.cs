using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Common.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;

namespace Daldalio.Adaxes.Web.App.Directory.ListView.Membership
{
    /// <summary>
    /// Represents the context used when building a membership list.
    /// </summary>
    public class MembershipListViewDataProviderContext
    {
        /// <summary>
        /// These fields are assigned only in the constructor, so the context keeps the same fetch
        /// info, builder and maps for its lifetime.
        /// </summary>
        private readonly ListViewItemFetchInfo itemFetchInfo;
        private readonly IListItemsBuilder listItemsBuilder;
        private readonly MembershipListItemMaps maps;

        /// <summary>
        /// Initializes a new instance of the MembershipListViewDataProviderContext class.
        /// </summary>
        public MembershipListViewDataProviderContext(ListViewItemFetchInfo itemFetchInfo, IListItemsBuilder listItemsBuilder)
        {
            // The fetch info and builder are stored as given, without a null check; the properties
            // return whatever was passed in.
            this.itemFetchInfo = itemFetchInfo;
            this.listItemsBuilder = listItemsBuilder;
            // Every context gets its own fresh, empty maps, so flags and identifier links never
            // carry over between list builds.
            this.maps = new MembershipListItemMaps();
        }

        /// <summary>
        /// Gets the list view item fetch information associated with the context.
        /// </summary>
        public ListViewItemFetchInfo ItemFetchInfo { get { return itemFetchInfo; } }

        /// <summary>
        /// Gets the list items builder associated with the context.
        /// </summary>
        public IListItemsBuilder ListItemsBuilder { get { return listItemsBuilder; } }

        /// <summary>
        /// Gets the membership items maps associated with the context.
        /// </summary>
        public MembershipListItemMaps Maps { get { return maps; } }
    }
}
