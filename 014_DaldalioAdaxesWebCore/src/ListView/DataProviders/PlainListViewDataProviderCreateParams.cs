using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.ListItems;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders
{
    /// <summary>
    /// Parameters for <see cref="PlainListViewDataProvider"/>.
    /// </summary>
    public class PlainListViewDataProviderCreateParams : ListViewDataProviderCreateParams
    {
        /// <summary>
        /// The same list items instance is returned for every context, so all callers share one
        /// buffer.
        /// </summary>
        private readonly IListItems listItems;

        /// <summary>
        /// Initializes an instance of the parameters.
        /// </summary>
        /// <param name="listItems">A set of genuine list items. This parameter cannot be null.</param>
        public PlainListViewDataProviderCreateParams(IListItems listItems)
        {
            ExceptionHelper.ThrowIfNull(listItems, nameof(listItems));

            this.listItems = listItems;
        }

        /// <summary>
        /// Initializes an instance of the parameters.
        /// </summary>
        /// <param name="listItemsBuilder">A list items builder. This parameter cannot be null.</param>
        public PlainListViewDataProviderCreateParams(IListItemsBuilder listItemsBuilder)
        {
            // The builder's Result is read once, here. Items the builder adds later show up only
            // if Result is a live view.
            ExceptionHelper.ThrowIfNull(listItemsBuilder, nameof(listItemsBuilder));

            this.listItems = listItemsBuilder.Result;
        }

        /// <inheritdoc/>
        public override IListItems GetListItems(ListViewDataProviderContext context)
        {
            return this.listItems;
        }
    }
}
