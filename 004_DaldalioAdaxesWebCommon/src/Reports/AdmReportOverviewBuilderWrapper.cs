/*
 * Wraps a raw overview builder so that each item builder it creates for the main section or the
 * sidebar comes back through the supplied factory as a wrapper.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Reports.Overviews;

namespace Daldalio.Adaxes.Web.Common.Reports
{
	public class AdmReportOverviewBuilderWrapper : IAdmReportOverviewBuilderWrapper
	{
		private IAdmReportOverviewBuilder rawBulder;
		private Func<IAdmReportOverviewItemBuilder, IAdmReportOverviewItemBuilderWrapper> itemBuilderFactory;


		public AdmReportOverviewBuilderWrapper(
			IAdmReportOverviewBuilder rawBulder,
			Func<IAdmReportOverviewItemBuilder, IAdmReportOverviewItemBuilderWrapper> itemBuilderFactory
		) {
			if (rawBulder == null) {
				throw new ArgumentNullException("rawBulder");
			}
			if (itemBuilderFactory == null) {
				throw new ArgumentNullException("itemBuilderFactory");
			}

			this.rawBulder = rawBulder;
			this.itemBuilderFactory = itemBuilderFactory;
		}


		/// <summary>
		/// The index goes straight to the raw builder, and whatever that returns, null included, is
		/// handed to the factory.
		/// </summary>
		public IAdmReportOverviewItemBuilderWrapper CreateMainSectionItemBuilder(int itemIndexArg) {
			IAdmReportOverviewItemBuilder rawBuilder = rawBulder.CreateMainSectionItemBuilder(itemIndexArg);
			return itemBuilderFactory(rawBuilder);
		}


		public IAdmReportOverviewItemBuilderWrapper CreateSidebarItemBuilder(int itemIndexArg) {
			IAdmReportOverviewItemBuilder rawBuilder = rawBulder.CreateSidebarItemBuilder(itemIndexArg);
			return itemBuilderFactory(rawBuilder);
		}
	}
}
