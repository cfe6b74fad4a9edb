/*
 * Wraps a raw report configuration and turns its generator settings into web-side info objects.
 * GetConfigurationInfo walks the generator's scopes, visible parameters, columns, related reports
 * and chart. When asked, it first resolves value references against one argument set created from
 * the configuration. GetDefaultArguments builds an argument set from the configuration's default
 * scope, base object and parameter values. The chart wrapper is made lazily through the factory
 * and cached, and CreateColumns is shared by GetConfigurationInfo and GetColumns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Web.Common.Core.ListView;
using Daldalio.Adaxes.Web.Common.Parameters;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Reports
{
	public class AdmReportConfigurationWrapper : IAdmReportConfigurationWrapper
	{
		/// <summary>
		/// The wrapped configuration; every member reads through it, and GetWrappedObject hands it
		/// back unchanged.
		/// </summary>
		private IAdmReportConfiguration rawConfiguration;

		/// <summary>
		/// Builds the chart wrapper on the first read of Chart, while the converters turn raw
		/// scopes, parameters, arguments and columns into web-side types.
		/// </summary>
		private Func<IAdmReportChart, IAdmReportChartWrapper> chartFactory;
		private IParameterConvert parameterConvert;
		private IReportConvert reportConvert;
		private IAdsiConvert adsiConvert;
		private ILogger logger;

		/// <summary>
		/// Cached chart wrapper, filled by Chart only when the generator has a chart.
		/// </summary>
		private IAdmReportChartWrapper chart;


		/// <summary>
		/// Rejects null for any dependency, so later members use them without checks.
		/// </summary>
		public AdmReportConfigurationWrapper(
			IAdmReportConfiguration rawConfiguration,
			Func<IAdmReportChart, IAdmReportChartWrapper> chartFactory,
			IParameterConvert parameterConvert,
			IReportConvert reportConvert,
			IAdsiConvert adsiConvert,
			ILogger logger
		) {
			if (rawConfiguration == null) {
				throw new ArgumentNullException("rawConfiguration");
			}
			if (chartFactory == null) {
				throw new ArgumentNullException("chartFactory");
			}
			if (parameterConvert == null) {
				throw new ArgumentNullException("parameterConvert");
			}
			if (reportConvert == null) {
				throw new ArgumentNullException("reportConvert");
			}
			if (adsiConvert == null) {
				throw new ArgumentNullException("adsiConvert");
			}
			if (logger == null) {
				throw new ArgumentNullException("logger");
			}

			this.rawConfiguration = rawConfiguration;
			this.chartFactory = chartFactory;
			this.parameterConvert = parameterConvert;
			this.reportConvert = reportConvert;
			this.adsiConvert = adsiConvert;
			this.logger = logger;
		}


		/// <summary>
		/// While the generator reports no chart this returns null and caches nothing, so the next
		/// read asks the generator again; once a wrapper is built it is reused, even for a disabled
		/// chart.
		/// </summary>
		public IAdmReportChartWrapper Chart {
			get {
				if (chart == null) {
					IAdmReportChart rawChart = rawConfiguration.Generator.Chart;
					if (rawChart == null) {
						return null;
					}

					chart = chartFactory(rawChart);
				}

				return chart;
			}
		}


		/// <summary>
		/// With resolveValueRefs true, one argument set is resolved first and then used to resolve
		/// each scope and parameter. The converters get true as their second argument only when
		/// references were left unresolved. Any exception is traced and rethrown in the form
		/// returned by adsiConvert.NormalizeException.
		/// </summary>
		public ReportConfigurationInfo GetConfigurationInfo(bool resolveValueRefs) {
			logger.Trace("Enter {0}", "AdmReportConfigurationWrapper.GetConfigurationInfo");
			try {
				IAdmReportGenerator generator = rawConfiguration.Generator;
				string[] warnings;

				IAdmReportArguments valuesResolutionArgs = null;
				if (resolveValueRefs) {
					valuesResolutionArgs = rawConfiguration.CreateReportArguments();
					// The warnings from this call are not kept; each loop below resets the
					// variable before use.
					valuesResolutionArgs.ResolveValueReferences(out warnings);
				}

				// convert scopes
				List<ReportScope> scopesList = new List<ReportScope>();
				IAdmReportScope[] scopes = generator.Scopes;
				if (scopes != null) {
					for (int i = 0; i < scopes.Length; ++i) {
						IAdmReportScope scope = scopes[i];

						// Reset per scope so one scope's warnings never carry over to the next;
						// when not resolving it stays null and nothing is attached.
						warnings = null;
						if (resolveValueRefs) {
							scope = scope.ResolveValueReferences(valuesResolutionArgs, out warnings);
						}

						ReportScope reportScope = reportConvert.FromRawScope(scope, !resolveValueRefs);
						// Only a non-empty array is attached; null or empty leaves Warnings as the
						// converter set it.
						if (warnings != null && warnings.Length != 0) {
							reportScope.Warnings = warnings;
						}

						scopesList.Add(reportScope);
					}
				}

				// convert parameters
				List<ParameterInfo> parametersList = new List<ParameterInfo>();
				IAdmReportParameter[] parameters = generator.Parameters;
				if (parameters != null) {
					for (int i = 0; i < parameters.Length; ++i) {
						IAdmReportParameter parameter = parameters[i];
						if (!parameter.Visible) {
							// convention: parameter that should not
							//   be visible on UI is not visible in report
							continue;
						}

						warnings = null;
						if (resolveValueRefs) {
							parameter = parameter.ResolveValueReferences(valuesResolutionArgs, out warnings);
						}

						ParameterInfo reportParameter =
							parameterConvert.FromRawParameter(parameter, !resolveValueRefs);
						if (warnings != null && warnings.Length != 0) {
							reportParameter.Warnings = warnings;
						}

						parametersList.Add(reportParameter);
					}
				}

				// create report columns
				IAdmReportColumns reportColumns = generator.Columns;
				ReportColumns columns = CreateColumns(reportColumns);

				// create related reports
				IAdmReport[] reports = generator.RelatedReports;
				List<ReportInfo> relatedReports = new List<ReportInfo>();
				if (reports != null) {
					for (int i = 0; i < reports.Length; ++i) {
						relatedReports.Add(
							reportConvert.CreateReportInfo(reports[i])
						);
					}
				}

				// get chart info
				ReportChartInfo chart = null;
				// Read through the lazy property, so this may create and cache the chart wrapper;
				// a disabled chart leaves chart info null.
				if ((Chart != null) && Chart.Enabled) {
					chart = Chart.GetChartInfo();
				}

				logger.Trace("Exit {0}", "AdmReportConfigurationWrapper.GetConfigurationInfo");
				return new ReportConfigurationInfo(
					scopesList.ToArray(),
					parametersList.ToArray(),
					columns,
					chart,
					relatedReports.ToArray(),
					generator.GenerateOnOpen
				);
			} catch (Exception e) {
				logger.Trace("Exit {0}. Exception {1}", "AdmReportConfigurationWrapper.GetConfigurationInfo", e);
				throw adsiConvert.NormalizeException(e);
			}
		}


		/// <summary>
		/// Picks the first scope marked UseByDefault, else the first scope, then does the same for
		/// its predefined base objects unless it uses a specific base object. Parameters with a
		/// null DefaultValue are skipped. For example, scopes [A, B(default)] choose B, and bases
		/// [X, Y] with no default choose X.
		/// </summary>
		public ReportArguments GetDefaultArguments(bool resolveValueRefs) {
			IAdmReportArguments reportArguments = rawConfiguration.CreateReportArguments();

			IAdmReportScope[] scopes = rawConfiguration.Scopes;
			if (scopes != null && scopes.Length != 0) {
				// configuration scopes
				IAdmReportScope scope = null;
				foreach (IAdmReportScope currScope in scopes) {
					if (currScope.UseByDefault) {
						scope = currScope;
						break;
					}
				}

				// all scopes are not by default. use first
				if (scope == null) {
					scope = scopes[0];
				}

				if (!scope.UseSpecificBaseObject) {
					IAdmReportPredefinedObject[] scBases = scope.PredefinedBaseObjects;
					if (scBases != null && scBases.Length != 0) {
						IAdmReportPredefinedObject defaultScBase = null;
						foreach (IAdmReportPredefinedObject scBase in scBases) {
							if (scBase.UseByDefault) {
								defaultScBase = scBase;
								break;
							}
						}

						if (defaultScBase == null) {
							defaultScBase = scBases[0];
						}

						// Sets BaseObjects on the chosen scope object itself to a one-element
						// array before it is stored in the arguments.
						scope.BaseObjects = new[] { defaultScBase };
					}
				}

				reportArguments.Scope = scope;
			}

			IAdmReportParameter[] parameters = rawConfiguration.Parameters;
			if (parameters != null) {
				foreach (IAdmReportParameter parameter in parameters) {
					object val = parameter.DefaultValue;
					if (val != null ) {
						reportArguments.SetParameterValue(parameter.Name, val);
					}
				}
			}

			if (resolveValueRefs) {
				// Resolution returns a new argument set, which replaces the old one; its warnings
				// are discarded.
				reportArguments = reportArguments.ResolveValueReferences(out _);
			}

			return reportConvert.FromRawArguments(reportArguments, !resolveValueRefs);
		}


		/// <summary>
		/// Returns null when there is no chart or it is disabled, whereas Chart also returns a
		/// wrapper for a disabled chart.
		/// </summary>
		public ADM_REPORTCHARTTYPE_ENUM? GetChartType() {
			IAdmReportChart chart = rawConfiguration.Generator.Chart;
			if ((chart == null) || !chart.Enabled) {
				return null;
			}

			return chart.Type;
		}


		public ReportColumns GetColumns() {
			return CreateColumns(rawConfiguration.Generator.Columns);
		}


		public IAdmReportConfiguration GetWrappedObject() {
			return rawConfiguration;
		}


		/// <summary>
		/// Sorting is set only when enabled and SortBy is non-null, and grouping only when enabled
		/// and the converted name is non-null. Allowed columns stay null unless restricted. Custom
		/// columns stay null when the raw array is null, and null entries inside it are dropped.
		/// </summary>
		private ReportColumns CreateColumns(IAdmReportColumns reportColumns) {
			// convert columns
			string[] columns = reportConvert.ToColumnNames((object[])reportColumns.Columns);

			// fetch sort setup
			ListViewSortParams sort = null;
			if (reportColumns.EnableSorting) {
				object sortedByObj = reportColumns.SortBy;
				string sortedBy = reportConvert.ToColumnName(sortedByObj);
				if (sortedByObj != null) {
					ListViewSortDirection sortDir =
						(reportColumns.SortDescending)
							? ListViewSortDirection.Desc
							: ListViewSortDirection.Asc;

					sort = new ListViewSortParams(sortedBy, sortDir);
				}
			}

			// fetch group setup
			ListViewGroupParams group = null;
			if (reportColumns.EnableGrouping) {
				object groupedByObj = reportColumns.GroupBy;
				string groupedBy = reportConvert.ToColumnName(groupedByObj);
				if (groupedBy != null) {
					group = new ListViewGroupParams(groupedBy, null);
				}
			}

			// fetch allowed columns
			string[] allowedCols = null;
			if (reportColumns.RestrictAvailableColumns) {
				allowedCols = reportConvert.ToColumnNames((object[])reportColumns.AllowedColumns);
			}

			// fetch custom columns
			List<ReportCustomColumn> customColumns = null;
			IAdmReportCustomColumn[] customCols = reportColumns.CustomColumns;
			if (customCols != null) {
				customColumns = new List<ReportCustomColumn>(customCols.Length);
				foreach (var customCol in customCols) {
					if (customCol == null) {
						continue;
					}

					customColumns.Add(new ReportCustomColumn(customCol));
				}
			}

			return new ReportColumns(
				columns,
				sort,
				group,
				allowedCols,
				(customColumns == null) ? null : customColumns.ToArray()
			);
		}
	}
}
