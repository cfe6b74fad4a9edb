/*
 * Adapts an ADSI report configuration for the web layer. ToDto gathers the generator's scopes,
 * visible parameters, columns, related reports and enabled chart into a ReportConfigurationDto,
 * optionally resolving value references first. GetDefaultArguments builds the starting argument
 * set from the default scope, base object and parameter values. Both hand raw ADSI objects to the
 * injected converters, passing the inverse of resolveValueRefs as the "value references allowed"
 * flag. CreateColumns is shared by ToDto and GetColumns, so column settings are derived the same
 * way in both, and the chart adapter is built lazily through chartFactory and then cached.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Json;
using Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Parameters;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Infrastructure.Utils;
using SortByDto = Daldalio.Adaxes.Models.Common.SortByDto;
using SortDirection = Daldalio.Adaxes.Models.Common.SortDirection;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Reports
{
    /// <summary>
    /// A report configuration based on <see cref="IAdmReportConfiguration"/>.
    /// </summary>
    [ServiceRegistration(typeof(IReportConfiguration))]
    public class ReportConfiguration :
        BaseAdsiAdapter<IAdmReportConfiguration>,
        IReportConfiguration
    {
        //--- Fields 

        private readonly Func<IAdmReportChart, IReportChart> chartFactory;
        private readonly IParameterConvert parameterConvert;
        private readonly IReportConvert reportConvert;
        /// <summary>
        /// Mixed into the tag hash in ToDto, so the tag changes whenever the ADSI version id
        /// changes.
        /// </summary>
        private readonly Guid versionId;

        /// <summary>
        /// Cache for the Chart property; it stays null until a non-null generator chart has been
        /// wrapped once.
        /// </summary>
        private IReportChart chart;

        //--- Constructors 

        /// <summary>
        /// Creates an instance of <see cref="ReportConfiguration"/>.
        /// </summary>
        /// <param name="adaptee">The object to be adapted.</param>
        /// <param name="versionId">The value of <see cref="IAdmMetadata.VersionId"/> of the current version of ADSI.</param>
        /// <param name="context">The context of the adapter.</param>
        /// <param name="chartFactory">A factory method returning an instance of <see cref="IReportChart"/>.</param>
        /// <param name="parameterConvert">Encapsulate logic to convert between Adms.NET <see cref="IAdmParameter"/> and our <see cref="Parameter"/>.</param>
        /// <param name="reportConvert">Contain logic to convert between Adms.NET objects representing reports and our <see cref="ReportConvert"/>.</param>
        public ReportConfiguration(
            IAdmReportConfiguration adaptee, Guid versionId, AdsiAdapterContext context,
            Func<IAdmReportChart, IReportChart> chartFactory,
            IParameterConvert parameterConvert,
            IReportConvert reportConvert)
            : base(adaptee, context)
        {
            this.chartFactory = chartFactory;
            this.parameterConvert = parameterConvert;
            this.reportConvert = reportConvert;
            this.versionId = versionId;
        }

        //--- Properties 

        /// <inheritdoc/>
        public IReportChart Chart
        {
            get
            {
                // The cache is filled only when the generator has a chart. A missing chart returns
                // null without caching, so each later read queries Adaptee.Generator.Chart again.
                if (chart == null)
                {
                    var adaptee = Adaptee.Generator.Chart;
                    if (adaptee == null)
                    {
                        return null;
                    }
                    chart = chartFactory(adaptee);
                }

                return chart;
            }
        }

        /// <inheritdoc/>
        [SuppressMessage("Microsoft.Design", "CA1031", Justification = "ADSI exceptions are normalized in IAdsiExceptionConvert")]
        public ReportConfigurationDto ToDto(bool resolveValueRefs)
        {
            Context.Logger.Trace(LogStrings.EnterMethodTemplate, "ReportConfiguration.GetConfigurationInfo");
            try
            {
                var generator = Adaptee.Generator;

                // ADSI report's tag does not include the report configuration id, need to explicitly get it
                int configurationIdHash = 0;
                // Only a proxy generator exposes the underlying report object. For any other
                // generator configurationIdHash stays 0, and the tag hash then depends on the
                // version id alone.
                if (generator is IAdmReportGeneratorProxy generatorProxy)
                {
                    var id = generatorProxy.Report.GetPropertyValue<byte[]>("adm-ReportConfigurationId");
                    if (id != null)
                    {
                        // Same hashing as ReportConvert.CalculateUsnChanged, so for a given
                        // configuration id this value matches the UsnChanged of the report infos
                        // built there.
                        configurationIdHash = Daldalio.Adaxes.Utils.Fnv32.GetHash(id);
                    }
                }


                // One argument set is created and resolved here, then passed to every scope and
                // parameter resolution below so that they all resolve against the same values; it
                // stays null when resolveValueRefs is false.
                IAdmReportArguments rarg = null;     // need for the "resolve value refs" step
                if (resolveValueRefs)
                {
                    IAdmReportArguments r = Adaptee.CreateReportArguments();
                    r.ResolveValueReferences(out _);
                    rarg = r;
                }

                var scopes = new List<ReportScopeDto>();
                var adsiScopes = generator.Scopes;
                if (adsiScopes != null)
                {
                    foreach (var scope in adsiScopes)
                    {
                        IAdmReportScope scope2 = scope;
                        string[] reasons = null;
                        if (resolveValueRefs)
                        {
                            // Resolution returns a new scope object; reasons collects the
                            // references that could not be resolved and becomes the DTO's
                            // warnings.
                            scope2 = scope.ResolveValueReferences(rarg, out reasons);
                        }

                        // Once references are resolved the DTO must not contain value references,
                        // hence the negated flag.
                        var scopeDto = reportConvert.FromRawScope(scope2, !resolveValueRefs);
                        // Warnings are assigned only for a non-empty array, so a scope that
                        // resolved cleanly keeps the DTO's default Warnings value.
                        if (reasons != null && reasons.Length > 0)
                        {
                            scopeDto.Warnings = reasons;
                        }
                        scopes.Add(scopeDto);
                    }
                }

                var parameters = new List<ParameterInfoDtoBase>();
                var adsiParameters = generator.Parameters;
                if (adsiParameters != null)
                {
                    foreach (var parameter in adsiParameters)
                    {
                        IAdmReportParameter parameter2 = parameter;
                        // Hidden parameters are left out of the DTO entirely, unlike scopes, which
                        // are all included.
                        if (parameter2.Visible)
                        {
                            string[] reasons = null;
                            if (resolveValueRefs)
                            {
                                parameter2 = parameter.ResolveValueReferences(rarg, out reasons);
                            }

                            var parameterDto = parameterConvert.FromRawParameter(parameter2, !resolveValueRefs);
                            if (reasons != null && reasons.Length > 0)
                            {
                                parameterDto.Warnings = reasons;
                            }
                            parameters.Add(parameterDto);
                        }
                    }
                }

                var adsiColumns = generator.Columns;
                var columns = CreateColumns(adsiColumns);

                var relatedReports = new List<ReportInfoDto>();
                var adsiRelatedReports = generator.RelatedReports;
                if (adsiRelatedReports != null)
                {
                    foreach (var report in adsiRelatedReports)
                    {
                        relatedReports.Add(reportConvert.CreateReportInfo(report, null));
                    }
                }

                ReportChartInfo chartInfo = null;
                // A chart that exists but is disabled yields a null Chart in the DTO. Reading
                // Chart here creates and caches the adapter on first use.
                if (Chart != null && Chart.Enabled)
                {
                    chartInfo = Chart.GetChartInfo();
                }

                Context.Logger.Trace(LogStrings.ExitMethodTemplate, "ReportConfiguration.GetConfigurationInfo");

                // XOR with 0 leaves a value unchanged, so with no configuration id the tag is just
                // the hash of the version id's bytes. With both present, a change to either one
                // changes the tag. The result is formatted with the invariant culture so the
                // string does not vary with the server locale.
                int tagHash = Daldalio.Adaxes.Utils.Fnv32.GetHash(versionId.ToByteArray()) ^ configurationIdHash;
                return new ReportConfigurationDto
                {
                    Scopes = scopes.ToArray(),
                    Parameters = parameters.ToArray(),
                    Columns = columns,
                    Chart = chartInfo,
                    RelatedReports = relatedReports.ToArray(),
                    GenerateOnOpen = generator.GenerateOnOpen,
                    TagHash = tagHash.ToString(System.Globalization.CultureInfo.InvariantCulture)
                };
            }
            catch (Exception ex)
            {
                // Every failure in the method is traced and then rethrown in the form produced by
                // NormalizeException, so callers do not see the raw exception.
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "ReportConfiguration.GetConfigurationInfo", ex);
                throw Context.AdsiConvert.NormalizeException(ex);
            }
        }

        /// <inheritdoc/>
        public ReportArgumentsDto GetDefaultArguments(bool resolveValueRefs)
        {
            var rawArguments = Adaptee.CreateReportArguments();
            var rawScopes = Adaptee.Scopes;
            // With no scopes configured, the arguments keep whatever scope CreateReportArguments
            // gave them.
            if (rawScopes != null && rawScopes.Length > 0)
            {
                IAdmReportScope scope = null;
                // The first scope marked UseByDefault wins. For scopes [A, B(default),
                // C(default)], B is chosen; with no default at all, A is used.
                foreach (IAdmReportScope rawScope in rawScopes)
                {
                    if (rawScope.UseByDefault)
                    {
                        scope = rawScope;
                        break;
                    }
                }

                if (scope == null)
                {
                    // no default scope, choose the first one
                    scope = rawScopes[0];
                }

                // Base objects are preselected only for scopes that use predefined roots, not for
                // scopes that use a specific base object.
                if (!scope.UseSpecificBaseObject)
                {
                    var baseObjectsInfo = scope.PredefinedBaseObjects;
                    if (baseObjectsInfo != null && baseObjectsInfo.Length > 0)
                    {
                        IAdmReportPredefinedObject baseObject = null;
                        // Uses the same first-default-else-first rule as the scope selection
                        // above.
                        foreach (IAdmReportPredefinedObject baseObjectInfo in baseObjectsInfo)
                        {
                            if (baseObjectInfo.UseByDefault)
                            {
                                baseObject = baseObjectInfo;
                                break;
                            }
                        }

                        if (baseObject == null)
                        {
                            // no default search root, choose first one
                            baseObject = baseObjectsInfo[0];
                        }

                        // This assigns to the scope object taken from Adaptee.Scopes, narrowing
                        // its base objects to the single chosen one before it becomes the argument
                        // scope.
                        scope.BaseObjects = new[] { baseObject };
                    }
                }

                rawArguments.Scope = scope;
            }

            var parameters = Adaptee.Parameters;
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    object value = parameter.DefaultValue;
                    // Parameters whose default is null are not set, so they keep the value from
                    // CreateReportArguments.
                    if (value != null)
                    {
                        rawArguments.SetParameterValue(parameter.Name, value);
                    }
                }
            }

            if (resolveValueRefs)
            {
                // Resolution happens after defaults are applied so that references inside default
                // values are resolved too.
                rawArguments = rawArguments.ResolveValueReferences(out _);
            }

            return reportConvert.FromRawArguments(rawArguments, !resolveValueRefs);
        }

        /// <inheritdoc/>
        public ADM_REPORTCHARTTYPE_ENUM? GetChartType()
        {
            // Reads the generator's chart directly instead of going through the cached Chart
            // adapter. A chart that is absent or disabled both give null.
            var chart = Adaptee.Generator.Chart;
            if (chart == null || !chart.Enabled)
            {
                return null;
            }

            return chart.Type;
        }

        /// <inheritdoc/>
        public ReportColumns GetColumns()
        {
            return CreateColumns(Adaptee.Generator.Columns);
        }

        /// <inheritdoc/>
        public IAdmReportConfiguration GetWrappedObject()
        {
            return Adaptee;
        }

        /// <summary>
        /// Converts the ADSI column settings into ReportColumns. Each optional part is null unless
        /// its feature flag is on and a value is present.
        /// </summary>
        private ReportColumns CreateColumns(IAdmReportColumns reportColumns)
        {
            // don't save column names in the state, they don't change between report executions
            string[] generateColumns = reportConvert.ToColumnNames(reportColumns.Columns);

            SortByDto sortBy = null;
            // A sort is produced only when sorting is enabled and a SortBy object exists; the
            // direction comes from SortDescending.
            if (reportColumns.EnableSorting)
            {
                object sortByObject = reportColumns.SortBy;
                string sortByField = reportConvert.ToColumnName(sortByObject);
                if (sortByObject != null)
                {
                    bool descending = reportColumns.SortDescending;
                    var direction = descending ? SortDirection.Desc : SortDirection.Asc;
                    sortBy = new SortByDto(sortByField, direction);
                }
            }

            string groupByField = null;
            // Grouping is kept only when enabled and the group-by object converts to a non-null
            // column name.
            if (reportColumns.EnableGrouping)
            {
                object groupByObject = reportColumns.GroupBy;
                string groupByColumn = reportConvert.ToColumnName(groupByObject);
                if (groupByColumn != null)
                {
                    groupByField = groupByColumn;
                }
            }

            string[] availableColumns = null;
            // When the restriction is off, availableColumns stays null instead of an empty array.
            if (reportColumns.RestrictAvailableColumns)
            {
                availableColumns = reportConvert.ToColumnNames(reportColumns.AllowedColumns);
            }

            List<ReportCustomColumn> customColumns = null;
            var rawCustomColumns = reportColumns.CustomColumns;
            if (rawCustomColumns != null)
            {
                customColumns = new List<ReportCustomColumn>(rawCustomColumns.Length);

                // Null entries are skipped, so raw custom columns [x, null, y] give two
                // ReportCustomColumn objects. A null raw array gives null rather than an empty
                // array.
                foreach (var rawCustomColumn in rawCustomColumns)
                {
                    if (rawCustomColumn != null)
                    {
                        customColumns.Add(new ReportCustomColumn(rawCustomColumn));
                    }
                }
            }

            return new ReportColumns(generateColumns, sortBy, groupByField, availableColumns, customColumns?.ToArray());
        }
    }
}
