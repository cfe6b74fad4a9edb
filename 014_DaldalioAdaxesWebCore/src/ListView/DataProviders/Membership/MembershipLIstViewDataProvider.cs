using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership.Dto;

using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership
{
    /// <summary>
    /// A data provider for a directory object membership list.
    /// </summary>
    public abstract class MembershipListViewDataProvider<TFetchTask> : PlainListViewDataProvider
        where TFetchTask : IFetchMembershipListItemTask
    {
        internal const string MembershipTypeAttributeName = "adm-WebUIMembershipNestingType";

        private readonly TFetchTask fetchItemTask;
        private readonly MembershipListItemMaps maps;

        /// <summary>
        /// Initializes an instance of a membership items data provider.
        /// The provider gets up to PageSize list item values at a time and stores them intermediately.
        /// To initiate the background task, call <see cref="IFetchMembershipListItemTask.NotifyNextPageRequired()"/> method.
        /// </summary>
        /// <param name="parameters">A set of parameters for a list view data provider. This parameter cannot be null.</param>
        /// <param name="context">List view data provider context. This parameter cannot be null.</param>
        protected MembershipListViewDataProvider(MembershipListViewDataProviderCreateParams parameters,
                MembershipListViewDataProviderContext<TFetchTask> context)
            : base(parameters, context)
        {
            // Indirect is read before the fetch task is created, so it is set before any page is
            // requested.
            this.Indirect = parameters.Indirect;

            // update the item list
            this.maps = parameters.Maps;
            this.fetchItemTask = context.FetchTaskFactory(parameters);
            // Starts the background fetch for the first page as soon as the provider exists.
            this.fetchItemTask.NotifyNextPageRequired();
        }

        protected bool Indirect { get; }

        /// <inheritdoc/>
        public override int[] GetNextIDs(int pageSize)
        {
            // A short page means the buffer is running low, so another fetch is requested. A null
            // result requests nothing.
            int[] ids = base.GetNextIDs(pageSize);

            if (ids != null && ids.Length < pageSize)
            {
                this.fetchItemTask.NotifyNextPageRequired();
            }

            return ids;
        }

        /// <inheritdoc/>
        public override ListItem[] GetItems(int[] itemIds, GetListItemsOptions options)
        {
            ListItem[] listItems = base.GetItems(itemIds, options);

            // add the MembershipTypeAttributeName attribute to GetItems result
            lock (this.maps)
            {
                for (int i = 0; i < listItems.Length; i++)
                {
                    ListItem listItem = listItems[i];
                    if (this.maps.ItemIds2Flags.TryGetValue(listItem.Id, out var listItemFlags))
                    {
                        // The Primary check runs after the Indirect check, so an item with both
                        // flags ends up with the Primary value.
                        if ((listItemFlags & MembershipListItemFlags.Indirect) != 0)
                        {
                            if (listItem.Entity is DirectoryObjectDto objectDto)
                            {
                                objectDto.Properties[MembershipTypeAttributeName] = new object[] { 1 };
                            }
                        }

                        if ((listItemFlags & MembershipListItemFlags.Primary) != 0)
                        {
                            if (listItem.Entity is DirectoryObjectDto objectDto)
                            {
                                objectDto.Properties[MembershipTypeAttributeName] = new object[] { 2 };
                            }
                        }
                    }
                }
            }

            return listItems;
        }

        /// <summary>
        /// Marks the specified items as removed and doesn't include them in the search results.
        /// </summary>
        /// <param name="itemIds">IDs of items to remove.</param>
        public override void MarkItemsAsRemoved(int[] itemIds)
        {
            if (itemIds == null)
            {
                throw new ArgumentNullException(nameof(itemIds));
            }

            base.MarkItemsAsRemoved(itemIds);
            lock (this.maps)
            {
                this.maps.MarkItemsAsRemoved(itemIds);
            }
        }

        /// <inheritdoc/>
        public override object GetItemsSummaryExtraData(int[] itemIds)
        {
            var result = new MembershipSummaryExtraDataDto();

            lock (this.maps)
            {
                if (itemIds != null)
                {
                    //when selected items are specified in select all, take selected items into account only
                    foreach (int itemId in itemIds)
                    {
                        if (this.maps.ItemIds2Flags.TryGetValue(itemId, out var listItemFlags))
                        {
                            if ((listItemFlags & MembershipListItemFlags.Indirect) != 0)
                            {
                                result.IndirectCount++;
                            }
                            else
                            {
                                result.DirectCount++;
                            }

                            if ((listItemFlags & MembershipListItemFlags.Primary) != 0)
                            {
                                result.HasPrimary = true;
                            }
                        }
                    }
                }
                else
                {
                    foreach (var valuePair in this.maps.ItemIds2Flags)
                    {
                        var listItemFlags = valuePair.Value;
                        if ((listItemFlags & MembershipListItemFlags.Indirect) != 0)
                        {
                            result.IndirectCount++;
                        }
                        else
                        {
                            result.DirectCount++;
                        }

                        if ((listItemFlags & MembershipListItemFlags.Primary) != 0)
                        {
                            result.HasPrimary = true;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The fetch task is disposed only on explicit disposal, after the base has been disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                this.fetchItemTask.Dispose();
            }
        }
    }
}
