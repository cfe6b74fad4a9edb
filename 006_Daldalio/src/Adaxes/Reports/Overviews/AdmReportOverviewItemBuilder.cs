using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Reports.Overviews;
using Daldalio.Adaxes.Remoting;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Reports.Overviews
{
    /// <summary>
    /// Represents a report overview item builder that is responsible for generation of a single report overview item.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    [ComVisible(true)]
    public class AdmReportOverviewItemBuilder : AdmMarshalByRefObject, IAdmReportOverviewItemBuilder
    {
        #region Fields.

        private readonly object syncRoot = new object();
        private ADM_BUILDREPORTOVERVIEWITEMSTATUS_ENUM state;
        private readonly IAdmReportOverviewItem overviewItem;

        #endregion Fields.

        #region Construction and destruction.

        /// <summary>
        /// Initializes a new instance of the AdmReportOverviewItemBuilder class.
        /// </summary>
        public AdmReportOverviewItemBuilder(IAdmReportOverviewItem overviewItem)
        {
            if (overviewItem == null)
            {
                throw new ArgumentNullException("overviewItem");
            }
            this.overviewItem = overviewItem;
        }

        #endregion //Construction and destruction.

        #region IAdmReportOverviewItemBuilder members

        /// <summary>
        /// Gets the title of the report overview item.
        /// </summary>
        public string Title
        {
            get
            {
                if (overviewItem != null)
                {
                    string title = overviewItem.CustomTitle;
                    if (!String.IsNullOrEmpty(title))
                    {
                        return title;
                    }

                    var report = overviewItem.Report;
                    if (report != null)
                    {
                        title = report.ReportName;
                        if (!String.IsNullOrEmpty(title))
                        {
                            return title;
                        }
                    }
                }

                return String.Empty;
            }
        }

        /// <summary>
        /// Gets the current state of the overview item generation.
        /// </summary>
        /// <seealso cref="ADM_BUILDREPORTOVERVIEWITEMSTATUS_ENUM"/>
        public ADM_BUILDREPORTOVERVIEWITEMSTATUS_ENUM State
        {
            get
            {
                lock (syncRoot)
                {
                    return state;
                }
            }
        }

        /// <summary>
        /// Gets a builder that contains a chart builder and chart drilldown builders.
        /// </summary>
        public IAdmReportChart Chart
        {
            get
            {
                // Double-checked lazy init: the chart is resolved once under the lock. Terminal
                // items always get a PRTG chart, whatever chart the generator defines.
                if (chart == null)
                {
                    lock (syncRoot)
                    {
                        if (chart == null)
                        {
                            chart = ReportConfig.Generator.Chart;

                            var item = overviewItem;
                            if (item != null && item.Type == ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT)
                            {
                                var aChart = chart;
                                if (aChart == null || aChart.Type != ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_TOTALCOUNT)
                                {
                                    chart = ReportConfig.CreateChart(ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_TOTALCOUNT);
                                }
                            }
                        }
                    }
                }

                return chart;
            }
        }

        /// <summary>
        /// Gets a collection of log entries resulted from the report generation.
        /// </summary>
        /// <seealso cref="Daldalio.Adaxes.Interop.IAdmExecutionLogEntryCollection"/>
        public IAdmExecutionLogEntryCollection ReportGenerationLog
        {
            get
            {
                lock (syncRoot)
                {
                    return reportGenerationLog;
                }
            }
        }

        /// <summary>
        /// Gets a collection of log entries resulted from directory searches made during the data retrieval.
        /// </summary>
        /// <seealso cref="Daldalio.Adaxes.Interop.IAdmExecutionLogEntryCollection"/>
        public IAdmExecutionLogEntryCollection DataRetrievalLog
        {
            get
            {
                lock (syncRoot)
                {
                    return dataRetrievalLog;
                }
            }
        }

        /// <summary>
        /// Gets a collection of log entries resulted from a chart generation.
        /// </summary>
        /// <seealso cref="Daldalio.Adaxes.Interop.IAdmExecutionLogEntryCollection"/>
        public IAdmExecutionLogEntryCollection ChartLog
        {
            get
            {
                lock (syncRoot)
                {
                    return chartLog;
                }
            }
        }

        /// <summary>
        /// Gets the number of items in a report, i.e. the number of the output items of the report configuration.
        /// </summary>
        public int ReportItemCount
        {
            get
            {
                lock (syncRoot)
                {
                    // The count is only meaningful after a build has finished; reading it while
                    // fresh, busy or aborted throws.
                    if (State != ADM_BUILDREPORTOVERVIEWITEMSTATUS_ENUM.ADM_BUILDREPORTOVERVIEWITEMSTATUS_COMPLETED)
                    {
                        throw new InvalidOperationException(ReportStrings.ErrorReportOverviewItemNotCompleted);
                    }

                    return reportItemCount;
                }
            }
        }

        /// <summary>
        /// Starts the report overview item generation.
        /// </summary>
        public void Build()
        {
            // Each call creates a new thread; overlapping builds are refused by the BUSY check in
            // BuildCore, which returns on the worker thread without touching the running build.
            var newThread = new BuildItemThread(this);
            newThread.Start();
        }

        /// <summary>
        /// Aborts the report overview item generation. 
        /// </summary>
        public void Cancel()
        {
            lock (syncRoot)
            {
                // Cancel only marks the state; the worker thread sees ABORTED at its next check,
                // which can be up to 800 ms later. A completed build is left as it is.
                if (state == ADM_BUILDREPORTOVERVIEWITEMSTATUS_ENUM.ADM_BUILDREPORTOVERVIEWITEMSTATUS_PENDING
                    || state == ADM_BUILDREPORTOVERVIEWITEMSTATUS_ENUM.ADM_BUILDREPORTOVERVIEWITEMSTATUS_NOTSTARTED)
                {
                    state = ADM_BUILDREPORTOVERVIEWITEMSTATUS_ENUM.ADM_BUILDREPORTOVERVIEWITEMSTATUS_CANCELLED;
                }
            }
        }


		/// <summary>
		/// Gets the data generated for the chart. The exact type of the returned data depends on the chart type.
		/// </summary>
	    public object GetChartData()
	    {
	        lock (syncRoot)
	        {
	            if (State != ADM_BUILDREPORTOVERVIEWITEMSTATUS_ENUM.ADM_BUILDREPORTOVERVIEWITEMSTATUS_COMPLETED)
	            {
	                throw new InvalidOperationException(ReportStrings.ErrorReportOverviewItemNotCompleted);
	            }

	            // A build that failed still ends in COMPLETED, so the stored exception is rethrown
	            // here rather than returning null data.
	            if (buildException != null)
	            {
	                throw buildException;
	            }

	            return chartData;
	        }
	    }

	    #endregion //IAdmReportOverviewItemBuilder members

		#region BuildItemThread class

		private class BuildItemThread
		{
			private readonly System.Threading.Thread thread;
			private readonly AdmReportOverviewItemBuilder builder;

			public BuildItemThread(AdmReportOverviewItemBuilder builder)
			{
				if (builder == null)
				{
					throw new ArgumentNullException("builder");
				}

				this.builder = builder;
				thread = new System.Threading.Thread(ThreadProc);
				thread.IsBackground = true;
				thread.Priority = System.Threading.ThreadPriority.Normal;
			}

			public void Start()
			{
				if (thread.IsAlive)
				{
					// still running
					return;
				}
				thread.Start();
			}

			private void ThreadProc()
			{
				try
				{
					builder.BuildCore();
				}
				catch (Exception exc)
				{
					// A failure is stored and the state is set to COMPLETED so callers stop
					// polling and GetChartData rethrows it. An aborted build keeps ABORTED.
					builder.buildException = exc;

					lock (builder.syncRoot)
					{
						if (!builder.IsAborted())
						{
							builder.state = ADM_BUILDREPORTOVERVIEWITEMSTATUS_ENUM.ADM_BUILDREPORTOVERVIEWITEMSTATUS_COMPLETED;
						}
					}
				}
			}
		}

		#endregion

		#region Private area

		private const int E_ADS_BAD_PARAMETER = unchecked((int)0x80005008);

		private object chartData;
		private int reportItemCount;
		private IAdmReportConfiguration config;
		private Exception buildException;
		private IAdmExecutionLogEntryCollection reportGenerationLog;
		private IAdmExecutionLogEntryCollection dataRetrievalLog;
		private IAdmExecutionLogEntryCollection chartLog;
		private IAdmReportChart chart;

		/// <summary>
		/// Starts the report generation and waits for the completion.
		/// </summary>
		private void BuildCore()
		{
			if (overviewItem == null)
			{
				throw new InvalidOperationException();
			}

			lock (syncRoot)
			{
				// Only one build may run at a time. A builder that is COMPLETED or ABORTED can be
				// built again, and ABORTED is overwritten by BUSY here.
				if (state == ADM_BUILDREPORTOVERVIEWITEMSTATUS_ENUM.ADM_BUILDREPORTOVERVIEWITEMSTATUS_PENDING)
				{
					// Already running (sanity check).
					return;
				}

				// Results from the previous run are cleared while the state becomes BUSY, under
				// one lock, so readers never see old data alongside the new state.
				state = ADM_BUILDREPORTOVERVIEWITEMSTATUS_ENUM.ADM_BUILDREPORTOVERVIEWITEMSTATUS_PENDING;
				// Reset the cached data.
				this.chartData = null;
				buildException = null;
				reportItemCount = 0;
				reportGenerationLog = null;
				dataRetrievalLog = null;
				chartLog = null;
			}

			if (IsAborted())
			{
				return;
			}

			var report = overviewItem.Report;
			if (report == null)
			{
				throw new DirectoryComException(ReportStrings.ErrorReportNotSpecifiedForOverviewItem, E_ADS_BAD_PARAMETER);
			}

			// must be pipelined because ReportArguments will be set below
			report = AdsiHelper.GetPipelined(report, false);

			var args = overviewItem.ReportArguments;
			if (args == null)
			{
				args = CreateReportArguments();
			}

			// Chart items need data preloaded for the chart; terminal items only need a count.
			if (overviewItem.Type != ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT)
			{
				args.PreloadDataForChart = true;
			}
			var generationResult = report.Generate(args);
			// Generation runs asynchronously; it is polled every 800 ms so a Cancel can abort it
			// between polls.
			while (!generationResult.Completed && !generationResult.Aborted)
			{
				if (IsAborted())
				{
					generationResult.Abort();
					return;
				}

				System.Threading.Thread.Sleep(800);
			}

			lock (syncRoot)
			{
				reportGenerationLog = generationResult.GenerationLog;
				// The generation log is kept even when generation failed, so it can still be
				// inspected after the exception reaches ThreadProc.
				var e = generationResult.GenerationException as Exception;
				if (e != null)
				{
					throw e;
				}
			}

			// If generation was aborted elsewhere, no results are stored and the state becomes
			// ABORTED.
			if (generationResult.Aborted)
			{
				lock (syncRoot)
				{
					state = ADM_BUILDREPORTOVERVIEWITEMSTATUS_ENUM.ADM_BUILDREPORTOVERVIEWITEMSTATUS_CANCELLED;
				}
				return;
			}

			object chartData;
			if (overviewItem.Type == ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT)
			{
				chartData = generationResult.GetCount(true);
			}
			else if (overviewItem.Type == ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART)
			{
				var aChart = Chart;
				if (aChart == null)
				{
					throw new DirectoryComException(ReportStrings.ErrorNoChartDefinedForReport, E_ADS_BAD_PARAMETER);
				}

				switch (aChart.Type)
				{
					case ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_BAR:
					case ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_PIE:
                        chartData = ((IAdmReportChartMultiItem) aChart).CalculateChartItemValues(generationResult, args);
						break;

					case ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_TOTALCOUNT:
						chartData = generationResult.GetCount(true);
						break;

					case ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_TOPRECORDS:
						// Top-record charts also fetch objectClass and adspath for each record
						// returned.
						chartData = ((IAdmReportChartTopRecords) aChart).GetRecords(generationResult, new object[] { "objectClass", "adspath" });
						break;

					default:
						throw new DirectoryComException(ReportStrings.ErrorNotSupportedReportChartType, E_ADS_BAD_PARAMETER);
				}
			}
			else
			{
				throw new DirectoryComException(ReportStrings.ErrorNotSupportedReportOverviewItemType, E_ADS_BAD_PARAMETER);
			}

			lock (syncRoot)
			{
				// Update the build result data.
				dataRetrievalLog = generationResult.DataRetrievalLog;
				this.chartData = chartData;
				// The item count is stored for both item types; for terminal items it equals
				// chartData.
				reportItemCount = generationResult.GetCount(true);
				chartLog = Chart.Log;

				// A Cancel that arrives after the data is stored keeps ABORTED, so ReportItemCount
				// and GetChartData still throw.
				if (!IsAborted())
				{
					// Done.
					state = ADM_BUILDREPORTOVERVIEWITEMSTATUS_ENUM.ADM_BUILDREPORTOVERVIEWITEMSTATUS_COMPLETED;
				}
			}
		}

		private bool IsAborted()
		{
			lock (syncRoot)
			{
				return state == ADM_BUILDREPORTOVERVIEWITEMSTATUS_ENUM.ADM_BUILDREPORTOVERVIEWITEMSTATUS_CANCELLED;
			}
		}

		private IAdmReportConfiguration ReportConfig
		{
			get
			{
				if (config == null)
				{
					if (overviewItem == null)
					{
						throw new InvalidOperationException();
					}
					var report = overviewItem.Report;
					if (report == null)
					{
						throw new DirectoryComException(ReportStrings.ErrorReportNotSpecifiedForOverviewItem, E_ADS_BAD_PARAMETER);
					}

					config = report.GetConfiguration();
					if (config == null)
					{
						throw new InvalidOperationException();
					}
				}

				return config;
			}
		}

		/// <summary>
		/// Creates the report arguments suitable for overview report item generation.
		/// </summary>
		/// <seealso cref="Daldalio.Adaxes.Interop.Adsi.Reports.IAdmReportArguments"/>
		/// <returns></returns>
		private IAdmReportArguments CreateReportArguments()
		{
			var reportArgs = ReportConfig.CreateReportArguments();

			// config is guaranteed non-null here because the ReportConfig access on the previous
			// line loads it or throws.
			var generator = config.Generator;

			// Parameters
			var parameters = generator.Parameters;
			if (parameters != null && parameters.Length > 0)
			{
				// Only parameters that have a default value are set; any others stay unset in the
				// arguments.
				foreach (var parameter in parameters)
				{
					if (parameter != null)
					{
						var defVal = parameter.DefaultValue;
						if (defVal != null)
						{
							reportArgs.SetParameterValue(parameter.Name, defVal);
						}
					}
				}
			}

			// Scope
			var scope = GetDefaultScope(generator);
			if (scope != null)
			{
				reportArgs.Scope = scope;
			}

			return reportArgs;
		}

		/// <summary>
		/// Gets the default scope of the report generator.
		/// </summary>
		private static IAdmReportScope GetDefaultScope(IAdmReportGenerator generator)
		{
			if (generator == null)
			{
				throw new ArgumentNullException("generator");
			}

			var scopes = generator.Scopes;
			if (scopes == null || scopes.Length == 0)
			{
				return null;
			}

			// The first non-null scope is the fallback; a scope marked UseByDefault overrides it
			// and ends the search.
			IAdmReportScope scope = null;
			foreach (var aScope in scopes)
			{
				if (aScope != null)
				{
					if (scope == null)
					{
						scope = aScope; //  As a default, if there is no explicitly specified default scope.
					}
					if (aScope.UseByDefault)
					{
						scope = aScope;
						break;
					}
				}
			}

			if (scope == null)
			{
				return null;
			}

			// Predefined scope base object
			if (!scope.UseSpecificBaseObject)
			{
				var baseObjects = scope.PredefinedBaseObjects;
				var baseObjectIsSpecified = false;
				if (baseObjects != null && baseObjects.Length > 0)
				{
					// Use an explicitly specified base object if any.
					foreach (var baseObject in baseObjects)
					{
						if (baseObject != null && baseObject.UseByDefault)
						{
							scope.BaseObjects = new[] {baseObject};
							baseObjectIsSpecified = true;
							break;
						}
					}
				}

				if (!baseObjectIsSpecified)
				{
					// Otherwise, if scope type is Container, use a newly created base object.
					if (scope.Type == ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_LOCATION)
					{
						var baseObject = scope.CreateBaseObject();
						scope.BaseObjects = new[] {baseObject};
					}
				}
			}

			return scope;
		}

		#endregion Private area
	}
}
