/*
 * Keeps one cached item builder per main-section slot and per sidebar slot of a report overview,
 * all created from a single overview builder. The slot counts are read once in the constructor, so
 * the two arrays never grow. Each Create call looks up its slot under a lock on that slot's array.
 * If the slot is empty, the call creates a builder outside the lock and then checks the slot again
 * under the lock, so only the first builder stored in a slot is ever built. Dispose cancels
 * whatever builders have been stored so far.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Reports.Dto;

namespace Daldalio.Adaxes.Web.Core.Reports.Api
{
    public sealed class BuildReportOverviewInfo : IDisposable
    {
        /// <summary>
        /// The array lengths come from the overview's item counts, so an itemIndex outside
        /// 0..count-1 later throws IndexOutOfRangeException.
        /// </summary>
        public BuildReportOverviewInfo(IReportOverview overview)
        {
            if (overview == null)
            {
                throw new ArgumentNullException(nameof(overview));
            }

            this.overviewBuilder = overview.CreateBuilder();
            var overviewInfo = overview.GetOverviewInfo(FetchReportOverviewInfoOptions.ItemCounts);
            this.mainItemBuilders = new IReportOverviewItemBuilder[overviewInfo.MainReportsCount];
            this.sidebarItemBuilders = new IReportOverviewItemBuilder[overviewInfo.SidebarReportsCount];
        }


        /// <summary>
        /// Dispose takes the same locks as slot assignment, so it cannot miss a builder that is
        /// being stored at the same moment. Empty slots are skipped.
        /// </summary>
        public void Dispose()
        {
            lock (this.mainItemBuilders)
            {
                foreach (var builder in this.mainItemBuilders)
                {
                    builder?.Cancel();
                }
            }

            lock (this.sidebarItemBuilders)
            {
                foreach (var builder in this.sidebarItemBuilders)
                {
                    builder?.Cancel();
                }
            }
        }


        /// <summary>
        /// A second call with the same index returns the cached builder without building it again.
        /// </summary>
        public IReportOverviewItemBuilder CreateMainSectionItemBuilder(int itemIndex)
        {
            IReportOverviewItemBuilder itemBuilder;
            lock (this.mainItemBuilders)
            {
                itemBuilder = this.mainItemBuilders[itemIndex];
            }
            if (itemBuilder != null)
            {
                return itemBuilder;
            }

            // The builder is created outside the lock, so a slow creation does not block callers
            // for other slots.
            itemBuilder = this.overviewBuilder.CreateMainSectionItemBuilder(itemIndex);
            lock (this.mainItemBuilders)
            {
                if (this.mainItemBuilders[itemIndex] == null)
                {
                    this.mainItemBuilders[itemIndex] = itemBuilder;
                    // Build runs while the lock is held, so it runs once per slot, but it stalls
                    // every other main-section caller until it finishes.
                    itemBuilder.Build();
                }
                else
                {
                    // Another caller stored a builder first. That builder is returned, and the
                    // local one is dropped without being built or cancelled.
                    itemBuilder = this.mainItemBuilders[itemIndex];
                }
            }
            return itemBuilder;
        }


        /// <summary>
        /// Works the same way as CreateMainSectionItemBuilder, but uses the sidebar array and its
        /// lock.
        /// </summary>
        public IReportOverviewItemBuilder CreateSidebarItemBuilder(int itemIndex)
        {
            IReportOverviewItemBuilder itemBuilder;
            lock (this.sidebarItemBuilders)
            {
                itemBuilder = this.sidebarItemBuilders[itemIndex];
            }
            if (itemBuilder != null)
            {
                return itemBuilder;
            }

            itemBuilder = this.overviewBuilder.CreateSidebarItemBuilder(itemIndex);
            lock (this.sidebarItemBuilders)
            {
                if (this.sidebarItemBuilders[itemIndex] == null)
                {
                    this.sidebarItemBuilders[itemIndex] = itemBuilder;
                    itemBuilder.Build();
                }
                else
                {
                    itemBuilder = this.sidebarItemBuilders[itemIndex];
                }
            }
            return itemBuilder;
        }


        private readonly IReportOverviewBuilder overviewBuilder;
        /// <summary>
        /// Each array is also the lock object for its own slots. A null entry means no builder has
        /// been created yet.
        /// </summary>
        private readonly IReportOverviewItemBuilder[] mainItemBuilders;
        private readonly IReportOverviewItemBuilder[] sidebarItemBuilders;
    }
}
