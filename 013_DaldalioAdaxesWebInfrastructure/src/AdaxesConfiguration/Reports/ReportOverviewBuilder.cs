using System;
using Daldalio.Adaxes.Interop.Adsi.Reports.Overviews;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Reports
{
	/// <summary>
	/// Represents a report overview builder.
	/// </summary>
	[ServiceRegistration(typeof(IReportOverviewBuilder))]
	public class ReportOverviewBuilder :
		BaseAdsiAdapter<Interop.Adsi.Reports.Overviews.IAdmReportOverviewBuilder>,
		IReportOverviewBuilder
	{
		/// <summary>
		/// Turns each raw item builder into its adapter; it is required because every create call
		/// goes through it.
		/// </summary>
		private readonly Func<IAdmReportOverviewItemBuilder, IReportOverviewItemBuilder> itemBuilderFactory;


		public ReportOverviewBuilder(Interop.Adsi.Reports.Overviews.IAdmReportOverviewBuilder adaptee,
			AdsiAdapterContext context, Func<IAdmReportOverviewItemBuilder, IReportOverviewItemBuilder> itemBuilderFactory
			)
			: base(adaptee, context)
		{
			if (itemBuilderFactory == null)
			{
				throw new ArgumentNullException(nameof(itemBuilderFactory));
			}

			this.itemBuilderFactory = itemBuilderFactory;
		}


		/// <summary>
		/// Creates new main section report overview item builder.
		/// </summary>
		/// <param name="itemIndexArg">Index of the item.</param>
		/// <returns>
		/// Returns <see cref="IReportOverviewItemBuilder"/>.
		/// </returns>
		public IReportOverviewItemBuilder CreateMainSectionItemBuilder(int itemIndexArg)
		{
			// The index is passed through unchecked; any range check is left to the raw builder.
			var itemBuiler = Adaptee.CreateMainSectionItemBuilder(itemIndexArg);
			return itemBuilderFactory.Invoke(itemBuiler);
		}


		/// <summary>
		/// Creates new sidebar section report overview item builder.
		/// </summary>
		/// <returns>
		/// Returns <see cref="IReportOverviewItemBuilder"/>.
		/// </returns>
		public IReportOverviewItemBuilder CreateSidebarItemBuilder(int itemIndexArg)
		{
			// Same as the main section, but the item is created in the sidebar.
			var itemBuiler = Adaptee.CreateSidebarItemBuilder(itemIndexArg);
			return itemBuilderFactory.Invoke(itemBuiler);
		}
	}
}
