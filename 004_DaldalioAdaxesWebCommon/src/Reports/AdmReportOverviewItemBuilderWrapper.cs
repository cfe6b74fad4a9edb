/*
 * Wraps a raw overview item builder. Callers run Build or Cancel and read its state, item count,
 * chart data and three execution logs, each converted into operation result messages by
 * adsiConvert. The chart wrapper is made on first read and then cached.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Reports.Overviews;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Reports
{
	public class AdmReportOverviewItemBuilderWrapper : IAdmReportOverviewItemBuilderWrapper
	{
		private IAdmReportOverviewItemBuilder rawBuilder;
		private Func<IAdmReportChart, IAdmReportChartWrapper> chartFactory;
		private IAdsiConvert adsiConvert;

		private IAdmReportChartWrapper chart;


		public AdmReportOverviewItemBuilderWrapper(
			IAdmReportOverviewItemBuilder rawBuilder,
			Func<IAdmReportChart, IAdmReportChartWrapper> chartFactory,
			IAdsiConvert adsiConvert
		) {
			if (rawBuilder == null) {
				throw new ArgumentNullException("rawBuilder");
			}
			if (chartFactory == null) {
				throw new ArgumentNullException("chartFactory");
			}
			if (adsiConvert == null) {
				throw new ArgumentNullException("adsiConvert");
			}

			this.rawBuilder = rawBuilder;
			this.chartFactory = chartFactory;
			this.adsiConvert = adsiConvert;
		}


		public ADM_BUILDREPORTOVERVIEWITEMSTATUS_ENUM State {
			get { return rawBuilder.State; }
		}


		/// <summary>
		/// The factory gets whatever the raw builder's Chart returns; a null result from the
		/// factory is not cached, so it runs again on the next read.
		/// </summary>
		public IAdmReportChartWrapper Chart {
			get {
				if (chart == null) {
					chart = chartFactory(rawBuilder.Chart);
				}
				return chart;
			}
		}


		public IList<OperationResultMessage> GetGenerationLog() {
			return adsiConvert.CreateMessagesFromExecutionLog(rawBuilder.ReportGenerationLog);
		}


		public IList<OperationResultMessage> GetDataRetrievalLog() {
			return adsiConvert.CreateMessagesFromExecutionLog(rawBuilder.DataRetrievalLog);
		}


		public IList<OperationResultMessage> GetChartLog() {
			return adsiConvert.CreateMessagesFromExecutionLog(rawBuilder.ChartLog);
		}


		public int ReportItemCount {
			get { return rawBuilder.ReportItemCount; }
		}


		public void Build() {
			rawBuilder.Build();
		}


		public void Cancel() {
			rawBuilder.Cancel();
		}


		/// <summary>
		/// Only this member converts raw exceptions into the form returned by
		/// adsiConvert.NormalizeException; Build and Cancel let them pass as thrown.
		/// </summary>
		public object GetChartData() {
			try {
				return rawBuilder.GetChartData();
			} catch (Exception e) {
				throw adsiConvert.NormalizeException(e);
			}
		}
	}
}
