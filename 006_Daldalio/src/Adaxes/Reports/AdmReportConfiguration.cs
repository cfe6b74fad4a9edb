/*
 * Holds a report's configuration as separate sections (generator, scopes, parameters, columns,
 * chart, related reports and miscellaneous settings), which are filled from a report directory
 * object by Load and written back by Save. Load rebuilds every section from the object, and it
 * must create the generator before the chart, because charts are built from the generator's
 * columns. Save serializes each non-null section, stamps a new configuration id and commits with
 * SetInfo. If that fails it deletes the objects the sections created, and if it succeeds it
 * deletes the objects they marked as obsolete. The PowerShell members only forward to process-wide
 * static helpers and caches.
 */
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Interop.PowerShell;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Reports.Charts;
using Daldalio.Adaxes.Reports.Parameters;
using Daldalio.Adaxes.Utils;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Reports
{
    /// <summary>
    /// Implements <see cref="IAdmReportConfiguration"/>.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    // To make interface public in com, otherwise csc compiler issues warning CS0561
    public class AdmReportConfiguration : AdmMarshalByRefObject, IAdmReportConfiguration,
                                          IReportConfiguration, IAdmPowerShellEnvironment
    {
        /// <summary>
        /// The report must not be null. Its client context and pipelined flag are read once here
        /// and passed to the charts and related-report containers this instance creates later.
        /// </summary>
        public AdmReportConfiguration(IAdmObject report)
        {
            this.report = report ?? throw new System.ArgumentNullException(nameof(report));
            this.clientContext = this.report.ObjectInfo.ClientContext;
            this.pipelined = this.report.Pipelined;
        }

        #region IAdmReportConfiguration Members

        public IAdmReportScope[] Scopes
        {
            // Returns null until Scopes is assigned or Load runs; unlike Columns, the getter never
            // creates the container.
            get { return this.scopes?.Scopes; }
            set
            {
                // The container is created on the first assignment, so a new configuration can be
                // filled before Load has ever run.
                if (this.scopes == null)
                {
                    this.scopes = new ReportScopes();
                }

                this.scopes.Scopes = value;
            }
        }

        public IAdmReportParameter[] Parameters
        {
            get
            {
                // The container stores items as IAdmParameter and each one is cast to
                // IAdmReportParameter; Cast throws InvalidCastException if an item does not
                // implement it. The result is null when there is no container or no list.
                return this.parameters?.Parameters?
                           .Cast<IAdmReportParameter>().ToArray();
            }
            set
            {
                if (this.parameters == null)
                {
                    this.parameters = new ReportParameters();
                }

                // A null value is kept as null rather than becoming an empty array.
                this.parameters.Parameters = value?.Cast<IAdmParameter>().ToArray();
            }
        }

        /// <summary>
        /// The columns container is created on first access, so this property never returns null.
        /// </summary>
        public IAdmReportColumns Columns =>
            this.columns ?? (this.columns = new AdmReportColumns());

        public IAdmReportChart Chart
        {
            get { return this.chart; }
            set { this.chart = value; }
        }

        public IAdmReport[] RelatedReports
        {
            get { return this.relatedReports?.Reports; }
            set
            {
                this.EnsureRelatedReportsCreated();
                this.relatedReports.Reports = value;
            }
        }

        /// <summary>
        /// Goes through MiscSettings, which creates default settings on demand, so reading or
        /// writing this works before Load.
        /// </summary>
        public bool GenerateOnOpen
        {
            get { return this.MiscSettings.GenerateOnOpen; }
            set { this.MiscSettings.GenerateOnOpen = value; }
        }

        public IAdmReportGenerator Generator
        {
            get
            {
                // A missing generator raises a COM-style exception instead of returning null.
                // CreateChart depends on this, so creating any chart without a generator fails
                // here.
                if (this.generator == null)
                {
                    throw new DirectoryComException(ReportStrings.ErrorReportGeneratorNotDefined,
                                                    unchecked((int)0x80005005));
                }

                return this.generator;
            }
            set { this.generator = value; }
        }

        public IAdmReportScope CreateScope(ADM_REPORTSCOPETYPE_ENUM typeArg)
        {
            return new AdmReportScope(typeArg);
        }

        public IAdmReportParameter CreateParameter(ADM_PARAMETERTYPE_ENUM typeArg)
        {
            return ReportParameterHelper.CreateParameter(typeArg);
        }

        public IAdmReportChart CreateChart(ADM_REPORTCHARTTYPE_ENUM
                                                                typeArg)
        {
            // Every chart type is bound to the current generator's columns, client context and
            // pipelined flag. Pie and bar share one class that is told its kind by typeArg. Any
            // other value, including undefined, throws.
            switch (typeArg)
            {
                case ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_PIE:
                case ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_BAR:
                    return new AdmReportChartMultiItem(
                        typeArg,
                        this.Generator.Columns,
                        this.clientContext,
                        this.pipelined);
                case ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_TOPRECORDS:
                    return new AdmReportChartTopRecords(this.Generator.Columns,
                                                        this.clientContext,
                                                        this.pipelined);
                case ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_TOTALCOUNT:
                    return new AdmReportChartTotalCount(this.Generator.Columns,
                                                        this.clientContext, this.pipelined);
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(typeArg));
            }
        }

        public IAdmReportGenerator CreateGenerator(ADM_REPORTGENERATORTYPE_ENUM
                                                                        typeArg)
        {
            // Each generator gets this configuration, so it can reach the report, the client
            // context and the pipelined flag through the internal properties.
            switch (typeArg)
            {
                case ADM_REPORTGENERATORTYPE_ENUM.ADM_REPORTGENERATORTYPE_SEARCH:
                    return new AdmReportGeneratorSearch(this);
                case ADM_REPORTGENERATORTYPE_ENUM.ADM_REPORTGENERATORTYPE_SCRIPT:
                    return new AdmReportGeneratorScript(this);
                case ADM_REPORTGENERATORTYPE_ENUM.ADM_REPORTGENERATORTYPE_PROXY:
                    return new AdmReportGeneratorProxy(this);
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(typeArg));
            }
        }

        public IAdmReportArguments CreateReportArguments()
        {
            return new AdmReportArguments(this);
        }

        public void Load(IAdmObject reportArg)
        {
            if (reportArg == null)
            {
                throw new System.ArgumentNullException(nameof(reportArg));
            }

            // The generator type is read from the stored report. If it is undefined, the generator
            // stays null and is assigned as null, so a later read of Generator throws.
            IAdmReportGenerator generator = null;
            ADM_REPORTGENERATORTYPE_ENUM generatorType =
                AdmReportGeneratorBase.ReadType(reportArg);

            if (generatorType !=
                ADM_REPORTGENERATORTYPE_ENUM.ADM_REPORTGENERATORTYPE_UNDEFINED)
            {
                generator = ((IAdmReportConfiguration)this).CreateGenerator(generatorType);
                ((ISerializableReportConfigSection)generator).Deserialize(reportArg);
            }

            ((IAdmReportConfiguration)this).Generator = generator;

            // Each section is replaced by a fresh instance before it is deserialized, so no
            // earlier in-memory state survives a Load.
            this.scopes = new ReportScopes();
            this.scopes.Deserialize(reportArg);

            this.parameters = new ReportParameters();
            this.parameters.Deserialize(reportArg);

            this.columns = new AdmReportColumns();
            this.columns.Deserialize(reportArg);

            // The chart is read after the generator because CreateChart reads Generator.Columns. A
            // stored chart type with no stored generator therefore makes Load throw here.
            this.chart = null;
            ADM_REPORTCHARTTYPE_ENUM chartType = AdmReportChartBase.ReadType(reportArg);
            if (chartType != ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_UNDEFINED)
            {
                this.chart = ((IAdmReportConfiguration)this).CreateChart(chartType);
                ((ISerializableReportConfigSection)this.chart).Deserialize(reportArg);
            }

            // Related reports get this configuration's client context and pipelined flag, as they
            // do in EnsureRelatedReportsCreated.
            this.relatedReports = new RelatedReports(this.clientContext, this.pipelined);
            this.relatedReports.Deserialize(reportArg);

            this.miscSettings = new ReportMiscSettings();
            this.miscSettings.Deserialize(reportArg);
        }

        public void Save(IAdmObject reportArg)
        {
            if (reportArg == null)
            {
                throw new System.ArgumentNullException(nameof(reportArg));
            }

            // The generator and chart are cast with as, so one that is not a serializable section
            // becomes null. Null entries, including sections never set or loaded, are skipped by
            // the null-conditional call in the loop.
            var generatorConfSection = this.generator as ISerializableReportConfigSection;

            var reportConfigObjects = new ISerializableReportConfigSection[]
                {
                    generatorConfSection, this.scopes, this.parameters, this.columns,
                    this.chart as ISerializableReportConfigSection,
                    this.relatedReports, this.miscSettings
                };

            // These lists collect the extra directory objects the sections report, for rollback or
            // for deletion after a successful commit.
            var createdObjects = new List<IAdmObject>();
            var objectsToBeDeleted = new List<IAdmObject>();

            try
            {
                // Serialization
                foreach (var currentConfigObject in reportConfigObjects)
                {
                    // A section may return null when it has no extra objects; only non-null lists
                    // are merged.
                    var additionalChanges =
                        currentConfigObject?.Serialize(reportArg);
                    if (additionalChanges != null)
                    {
                        if (additionalChanges.CreatedObjects != null)
                        {
                            createdObjects.AddRange(additionalChanges.CreatedObjects);
                        }

                        if (additionalChanges.ObjectsToBeDeleted != null)
                        {
                            objectsToBeDeleted.AddRange(
                                additionalChanges.ObjectsToBeDeleted);
                        }
                    }
                }

                ((IADs)reportArg).Put("adm-ReportConfigurationId",
                                       System.Guid.NewGuid().ToByteArray());

                ((IADs)reportArg).SetInfo();
                // Columns are told they were saved only after SetInfo succeeds, so a failed commit
                // leaves their state unchanged.
                this.columns?.NotifySaved();
            }
            catch (System.Exception)
            {
                // Rollback: any failure during serialization or commit deletes, as a subtree,
                // every object created so far through its non-pipelined form. Deletion errors are
                // swallowed so that the original exception is the one rethrown.
                foreach (var admObject in createdObjects)
                {
                    IAdmObject nonPipelinedAdmObject = admObject.AsNonPipelined();

                    try
                    {
                        ((IADsDeleteOps)nonPipelinedAdmObject).DeleteObject(
                            ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
                    }
                    catch (System.Exception)
                    {
                        // Ignore exceptions.
                    }
                }

                // A bare throw keeps the original exception and its stack trace.
                throw;
            }

            // Obsolete objects are removed only after the commit has succeeded, so a failed Save
            // leaves them in place; errors deleting them are ignored and do not fail the Save.
            foreach (IAdmObject admObject in objectsToBeDeleted)
            {
                IAdmObject nonPipelinedAdmObject = admObject.AsNonPipelined();

                try
                {
                    ((IADsDeleteOps)nonPipelinedAdmObject).DeleteObject(
                        ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
                }
                catch (System.Exception)
                {
                    // Ignore exceptions.
                }
            }

            // It makes sense only in configuration mode. Remove it after object saving.
            AdmReportGeneratorBase.Cleanup(reportArg.AsNonPipelined());
        }

        /// <summary>
        /// The container is created if needed so that ids can be set before Load or before
        /// RelatedReports is assigned.
        /// </summary>
        public void SetRelatedReportIDs(string[] reportIDs)
        {
            this.EnsureRelatedReportsCreated();
            this.relatedReports.ReportIDs = reportIDs;
        }

        #endregion

        #region IReportConfiguration Members

        /// <summary>
        /// Gets report object.
        /// </summary>
        internal IAdmObject Report
        {
            get { return this.report; }
        }

        internal ClientContext ClientContext => this.clientContext;

        internal bool Pipelined => this.pipelined;

        /// <summary>
        /// Gets miscelaneous report settings.
        /// </summary>
        ReportMiscSettings MiscSettings
        {
            // Created on first use with default values when Load has not run.
            get { return this.miscSettings ?? (this.miscSettings = new ReportMiscSettings()); }
        }

        /// <summary>
        /// Shared by the RelatedReports setter and SetRelatedReportIDs, so either one can be the
        /// first to touch the container.
        /// </summary>
        void EnsureRelatedReportsCreated()
        {
            if (this.relatedReports == null)
            {
                this.relatedReports =
                    new RelatedReports(this.clientContext, this.pipelined);
            }
        }

        #endregion

        #region IAdmPowerShellEnvironment Members

        public bool PowerShellInstalled
        {
            // These values come from static helpers, so every configuration instance reports the
            // same environment.
            get { return PowerShellHelper.PowerShellInstalled; }
        }

        public bool PowerShell2Supported
        {
            get { return PowerShellHelper.PowerShellv3Supported; }
        }

        /// <summary>
        /// Commands and help are served from a process-wide cache rather than queried per call.
        /// </summary>
        public IAdmPowerShellCommands GetPowerShellCommands(string[] modulesArg)
        {
            return PowerShellEnvironmentCache.GetCommands();
        }

        public IAdmPowerShellCommandsHelp
            GetPowerShellCommandsHelp(string[] modulesArg)
        {
            return PowerShellEnvironmentCache.GetCommandsHelp();
        }

        public string[] GetModules()
        {
            return PowerShellEnvironmentCache.GetModules();
        }

        /// <summary>
        /// Has no effect; it returns without doing anything.
        /// </summary>
        public void PingIAdmPowerShellEnvironment()
        {
            // just no-op.
        }

        #endregion

        /// <summary>
        /// Never null after construction; Load and Save work on the report passed to them, not on
        /// this field.
        /// </summary>
        private readonly IAdmObject report;
        /// <summary>
        /// Null until it is assigned or loaded; the Generator getter throws while it is null.
        /// </summary>
        private IAdmReportGenerator generator;
        private ReportScopes scopes;
        private ReportParameters parameters;
        private AdmReportColumns columns;
        private IAdmReportChart chart;
        private RelatedReports relatedReports;
        private ReportMiscSettings miscSettings;
        /// <summary>
        /// Taken from the report in the constructor and passed to the charts and related-report
        /// containers this instance creates.
        /// </summary>
        private ClientContext clientContext;
        private bool pipelined;
    }
}
