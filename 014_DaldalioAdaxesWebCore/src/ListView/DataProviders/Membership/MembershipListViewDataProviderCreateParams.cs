using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.TopLevelObjects;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.Utils.DI;

using System;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership
{
    /// <summary>
    /// Represents a set of parameters that are needed to create a MembershipListViewDataProvider.
    /// </summary>
    public class MembershipListViewDataProviderCreateParams : PlainListViewDataProviderCreateParams
    {
        /// <summary>
        /// Initializes an instance of a set of parameters for <see cref="MembershipListViewDataProvider{TFetchTask}"/>.
        /// </summary>
        /// <param name="listItemsBuilder">
        /// A builder for directory object property values. This parameter cannot be null.
        /// </param>
        /// <param name="itemFetchInfo">
        /// Object property values that will be stored intermediately. This parameter cannot be null.
        /// </param>
        public MembershipListViewDataProviderCreateParams(IListItemsBuilder listItemsBuilder, ListViewItemFetchInfo itemFetchInfo)
            : base(listItemsBuilder)
        {
            // The same builder feeds both the base list items and the fetchers, so the items they
            // fetch land in the provider's buffer.
            this.ItemFetchInfo = itemFetchInfo;
            this.ListItemsBuilder = listItemsBuilder;
        }

        /// <summary>
        /// Gets a list items builder
        /// </summary>
        public IListItemsBuilder ListItemsBuilder { get; }

        /// <summary>
        /// Gets a fetch info object.
        /// </summary>
        public ListViewItemFetchInfo ItemFetchInfo { get; }

        /// <summary>
        /// Gets a directory object of which membership will be displayed in the consumer control.
        /// </summary>
        public required IDirectoryObject Object { get; init; }

        /// <summary>
        /// Indicates whether Indirect or Direct items are displayed.
        /// </summary>
        public required bool Indirect { get; init; }

        /// <summary>
        /// Gets maps between IDs and flags stored by membership data provider.
        /// </summary>
        public MembershipListItemMaps Maps { get; } = new MembershipListItemMaps();

        /// <summary>
        /// Gets a set of settings that should be applied to a search session for filtering results.
        /// </summary>
        public required CriteriaSettingsDto CriteriaSettings { get; init; }
    }
}
