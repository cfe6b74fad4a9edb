/*
 * Lets a report take its scopes, parameters, columns, chart and related reports from another
 * "base" report, and generate its results by running that base report's generator. A base report
 * is referenced by a GUID ID kept in directory attributes. The Components flags pick, for each
 * part, whether it comes from this proxy's own configuration or from the base generator. Serialize
 * and Deserialize move the parameter override options through XML, and the flags and ID through
 * attributes. The base report and its generator are loaded lazily and cached, and every change to
 * the reference clears both caches. Each new base report is first checked for cyclic proxy chains.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Utils;
using ADM_REPORTGENERATORPROXYCOMPONENT_ENUM = Daldalio.Adaxes.Interop.Adsi.Reports.ADM_REPORTGENERATORPROXYCOMPONENT_ENUM;
using ADM_REPORTGENERATORTYPE_ENUM = Daldalio.Adaxes.Interop.Adsi.Reports.ADM_REPORTGENERATORTYPE_ENUM;

namespace Daldalio.Adaxes.Reports
{
    /// <summary>
    /// Represents a proxy report generator. 
    /// </summary>
    [ComVisible(true)]
    public class AdmReportGeneratorProxy : AdmReportGeneratorBase, Interop.Adsi.Reports.IAdmReportGeneratorProxy, Interop.Adsi.Reports.IAdmReportGenerator
    {
        /// <summary>
        /// Version written on the serialized root so Deserialize can identify the layout; the
        /// element and attribute names below must match between Serialize and Deserialize.
        /// </summary>
        private const string currentXmlVersion = "1.0";
        private const string xmlElementParameterOverrideOptions = "paramOptions";
        private const string xmlElementParameterOverrideOption = "overrideOptions";
        private const string xmlAttributeParamOptionsName = "paramName";
        private const string xmlAttributeParamOptionsVisible = "paramVisible";

        /// <summary>
        /// Empty means no base report is set. The Report getter resolves a non-empty ID to a bound
        /// report on first use.
        /// </summary>
        private string baseReportId = string.Empty;
        /// <summary>
        /// Cached base report and its generator; both are cleared together whenever the reference
        /// changes, so a stale generator never outlives its report.
        /// </summary>
        private Interop.Adsi.Reports.IAdmReport baseReport;
        private Interop.Adsi.Reports.IAdmReportGenerator baseReportGenerator;

        /// <summary>
        /// Bit flags; a set bit means that component is served by this proxy's own configuration
        /// (base.X), while a clear bit defers it to the base generator.
        /// </summary>
        private Interop.Adsi.Reports.ADM_REPORTGENERATORPROXYCOMPONENT_ENUM components;
        /// <summary>
        /// Null when there are no overrides; entries are matched to base parameters by name,
        /// ignoring case.
        /// </summary>
        private Interop.Adsi.Parameters.IAdmParameterOverrideOptions[] parameterOverrideOptions;


        public AdmReportGeneratorProxy(AdmReportConfiguration configuration)
            : base(configuration)
        {
            // No initialization required
        }

        /// <summary>
        /// Returns to a proxy with no base report and no overrides, with every flag clear, so every
        /// component comes from the base generator.
        /// </summary>
        protected override void Reset()
        {
            baseReport = null;
            baseReportGenerator = null;
            baseReportId = string.Empty;

            components = ADM_REPORTGENERATORPROXYCOMPONENT_ENUM.ADM_REPORTGENERATORPROXYCOMPONENT_NONE;
            parameterOverrideOptions = null;
        }

        /// <summary>
        /// Writes the override options to XML, then stores the flags and the base ID as directory
        /// attributes on the report object.
        /// </summary>
        protected override AdditionalSerializationModifications Serialize(IAdmObject report, XmlWriter writer)
        {
            if (report == null)
            {
                throw new ArgumentNullException("report");
            }

            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            XmlSerializationHelper.WriteVersionAttribute(writer, currentXmlVersion);
            writer.WriteStartElement(xmlElementParameterOverrideOptions);
            // An empty paramOptions element is still written when there are no overrides, which
            // Deserialize reads back as null options.
            if (ParameterOverrideOptions != null)
            {
                foreach (Interop.Adsi.Parameters.IAdmParameterOverrideOptions parameterOverrideOption in ParameterOverrideOptions)
                {
                    // Null entries are skipped, so they do not survive a round trip.
                    if (parameterOverrideOption != null)
                    {
                        writer.WriteStartElement(xmlElementParameterOverrideOption);
                        writer.WriteAttributeString(xmlAttributeParamOptionsName, parameterOverrideOption.ParameterName);
                        XmlSerializationHelper.WriteBoolAttribute(
                            writer,
                            xmlAttributeParamOptionsVisible,
                            null, parameterOverrideOption.Visible);

                        // The default value is only written as element content when present.
                        // Deserialize relies on an empty element to mean there is no default.
                        if (parameterOverrideOption.DefaultValue != null)
                        {
                            XmlSerializationHelper.WriteSerializedObjectAsBase64(
                                writer,
                                parameterOverrideOption.DefaultValue);
                        }

                        writer.WriteEndElement();
                    }
                }
            }
            writer.WriteEndElement();

            ((Interop.Adsi.IADs)report).Put("adm-ProxyReportComponents", (int)Components);

            // Reading ReportId may derive the ID from a cached report that was set directly
            // through Report.
            string reportId = ReportId;
            // With no ID the attribute is cleared, not left holding an older base report.
            if (string.IsNullOrEmpty(reportId))
            {
                ((Interop.Adsi.IADs)report).PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, "adm-BaseReportID", null);
            }
            else
            {
                // The Guid constructor throws FormatException for a non-GUID string. ToByteArray
                // gives the byte layout that ReadBaseReportId turns back into a Guid.
                Guid guidId = new Guid(reportId);
                ((Interop.Adsi.IADs)report).Put("adm-BaseReportID", guidId.ToByteArray());
            }

            return null;
        }

        /// <summary>
        /// Rebuilds state in the order Serialize wrote it: XML options first, then the attributes.
        /// </summary>
        protected override void Deserialize(IAdmObject report, XmlReader reader)
        {
            if (report == null)
            {
                throw new ArgumentNullException("report");
            }

            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            // Cleared first, so a document without option elements leaves no overrides from a
            // previous load.
            ParameterOverrideOptions = null;

            // Moves to the container element, then to its first child. If there is no child, the
            // options stay null.
            reader.ReadToFollowing(xmlElementParameterOverrideOptions);
            if (reader.ReadToDescendant(xmlElementParameterOverrideOption))
            {
                Collection<Interop.Adsi.Parameters.IAdmParameterOverrideOptions> options =
                    new Collection<Interop.Adsi.Parameters.IAdmParameterOverrideOptions>();

                do
                {
                    Interop.Adsi.Parameters.IAdmParameterOverrideOptions option = new AdmParameterOverrideOptions();
                    // The name attribute is read as required; visibility falls back to false when
                    // the attribute is absent.
                    option.ParameterName = XmlSerializationHelper.ReadStringAttribute(reader, xmlAttributeParamOptionsName, null, true);
                    option.Visible = XmlSerializationHelper.ReadBoolAttribute(reader, xmlAttributeParamOptionsVisible, null, false);
                    // A non-empty element carries the Base64 default value. Read steps into that
                    // content before it is decoded.
                    if (!reader.IsEmptyElement)
                    {
                        reader.Read();
                        option.DefaultValue = XmlSerializationHelper.ReadSerializedObjectAsBase64(reader);
                    }

                    options.Add(option);
                }
                while (reader.ReadToNextSibling(xmlElementParameterOverrideOption));

                if (options.Count > 0)
                {
                    ParameterOverrideOptions = options.ToArray();
                }
            }

            // Passing false means a base ID that no longer finds a report just clears the
            // reference instead of throwing. The public ReportId setter passes true.
            Components = ReadComponents(report);
            string id = ReadBaseReportId(report);
            SetReportId(id, false);
        }

        /// <summary>
        /// Clears the base ID attribute and commits only that attribute through SetInfoEx, leaving
        /// other pending properties alone.
        /// </summary>
        internal static void CleanupDirectoryObject(Interop.Adsi.IAdmTop report)
        {
            if (report == null)
            {
                throw new ArgumentNullException("report");
            }

            ((Interop.Adsi.IADs)report).PutEx(
                ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR,
                "adm-BaseReportID",
                null);

            report.SetInfoEx(new object[] { "adm-BaseReportID" });
        }

        /// <summary>
        /// When the attribute is missing, NONE is returned, so every component then comes from the
        /// base generator.
        /// </summary>
        internal static ADM_REPORTGENERATORPROXYCOMPONENT_ENUM ReadComponents(IAdmObject report)
        {
            return AdsiHelper.GetAttributeValue<ADM_REPORTGENERATORPROXYCOMPONENT_ENUM>(report, "adm-ProxyReportComponents", ADM_REPORTGENERATORPROXYCOMPONENT_ENUM.ADM_REPORTGENERATORPROXYCOMPONENT_NONE, false);
        }

        /// <summary>
        /// Returns the GUID in braces ("B") format, for example
        /// "{00000000-0000-0000-0000-000000000001}", or empty when the attribute is missing.
        /// </summary>
        internal static string ReadBaseReportId(IAdmObject report)
        {
            byte[] value = AdsiHelper.GetAttributeValue<byte[]>(report, "adm-BaseReportID", null, false);
            if (value == null)
            {
                return string.Empty;
            }

            return (new Guid(value)).ToString("B");
        }

        /// <summary>
        /// Re-checks for cycles before every run, because other reports may have changed since the
        /// base was set. Reading Report throws if no base ID is set.
        /// </summary>
        protected internal override Interop.Adsi.ListItems.IAdmListItems GenerateCore(Interop.Adsi.Reports.IAdmReportArguments arguments)
        {
            ThrowOnCyclicDependency(Report);

            if (arguments == null)
            {
                throw new ArgumentNullException("arguments");
            }

            List<string> resolveReferenceErrors = new List<string>();
            string[] resolveReferenceErrorsArray;
            // Value references are resolved up front. Their errors do not stop generation; they
            // are collected and added later as warnings.
            Interop.Adsi.Reports.IAdmReportArguments resolvedArgs = arguments.ResolveValueReferences(out resolveReferenceErrorsArray);
            if (resolveReferenceErrorsArray != null && resolveReferenceErrorsArray.Length > 0)
            {
                resolveReferenceErrors.AddRange(resolveReferenceErrorsArray);
            }

            IReportArguments internalArgs = resolvedArgs as IReportArguments;
            if (resolvedArgs is not IReportArguments)
            {
                throw new InvalidCastException(
                    string.Format(CultureInfo.CurrentCulture, ReportStrings.ErrorCantCastReportArgumentsTemplate, typeof(IReportArguments)));
            }

            // The arguments are retargeted to the base report's ID, so the base generator runs as
            // if for that report.
            internalArgs.SetReportId(Report.ReportId);

            // The generator is read from the base report's current configuration, not from the
            // cached baseReportGenerator.
            Interop.Adsi.Reports.IAdmReportGenerator generator = Report.GetConfiguration().Generator;
            if (generator == null)
            {
                throw new InvalidOperationException(ReportStrings.ErrorReportGeneratorNotDefined);
            }

            IReportGenerator internalGenerator = generator as IReportGenerator;
            if (internalGenerator == null)
            {
                throw new InvalidCastException(
                    string.Format(CultureInfo.CurrentCulture, ReportStrings.ErrorCantCastReportGeneratorTemplate, typeof(IReportGenerator)));
            }

            Interop.Adsi.ListItems.IAdmListItems items = internalGenerator.Generate(resolvedArgs);
            // Warnings go into the log of the items the base generator returned, after generation
            // has finished.
            if (resolveReferenceErrors.Count > 0)
            {
                AdmReportGeneratorBase.AddWarningsToExecutionLog(items.GenerationLog, resolveReferenceErrors.ToArray());
            }

            return items;
        }

        /// <summary>
        /// Always reports the proxy type, whatever the base report's generator type is.
        /// </summary>
        public override ADM_REPORTGENERATORTYPE_ENUM Type
        {
            get
            {
                return ADM_REPORTGENERATORTYPE_ENUM.ADM_REPORTGENERATORTYPE_PROXY;
            }
        }

        public override Interop.Adsi.Reports.IAdmReportScope[] Scopes
        {
            get
            {
                // With the SCOPE flag set, this proxy's own scopes are used. Otherwise the base
                // generator's scopes are used, or null when there is no base generator.
                if ((Components & ADM_REPORTGENERATORPROXYCOMPONENT_ENUM.ADM_REPORTGENERATORPROXYCOMPONENT_SCOPE) ==
                        ADM_REPORTGENERATORPROXYCOMPONENT_ENUM.ADM_REPORTGENERATORPROXYCOMPONENT_SCOPE)
                {
                    return base.Scopes;
                }
                else
                {
                    return BaseReportGenerator?.Scopes;
                }
            }
        }

        /// <summary>
        /// Always starts from the base generator's parameter objects. When the PARAMETERS flag is
        /// set, matching overrides are written into those objects in place. Example: an override
        /// {Name "Days", Visible false, DefaultValue 30} sets the base parameter "days" to hidden
        /// with default 30.
        /// </summary>
        public override Interop.Adsi.Reports.IAdmReportParameter[] Parameters
        {
            get
            {
                Interop.Adsi.Reports.IAdmReportGenerator generator = BaseReportGenerator;
                if (generator == null)
                {
                    return null;
                }

                Interop.Adsi.Reports.IAdmReportParameter[] parameters = generator.Parameters;

                // Without the PARAMETERS flag, the base parameters are returned unchanged and the
                // stored overrides are ignored.
                if ((Components & ADM_REPORTGENERATORPROXYCOMPONENT_ENUM.ADM_REPORTGENERATORPROXYCOMPONENT_PARAMETERS) ==
                    ADM_REPORTGENERATORPROXYCOMPONENT_ENUM.ADM_REPORTGENERATORPROXYCOMPONENT_PARAMETERS)
                {
                    Interop.Adsi.Parameters.IAdmParameterOverrideOptions[] options = this.parameterOverrideOptions;
                    if (options != null && options.Length > 0 && parameters != null && parameters.Length > 0)
                    {
                        foreach (Interop.Adsi.Reports.IAdmReportParameter param in parameters)
                        {
                            if (param != null)
                            {
                                Interop.Adsi.Parameters.IAdmParameterOverrideOptions paramOptions = GetParameterOverrideOptions(param);
                                if (paramOptions != null)
                                {
                                    ((Interop.Adsi.Parameters.IAdmParameter)param).Visible = paramOptions.Visible;
                                    // A null override default keeps the base parameter's own
                                    // default; visibility is always replaced.
                                    if (paramOptions.DefaultValue != null)
                                    {
                                        ((Interop.Adsi.Parameters.IAdmParameter)param).DefaultValue = paramOptions.DefaultValue;
                                    }
                                }
                            }
                        }
                    }
                }
                return parameters;
            }
        }

        public override Interop.Adsi.Reports.IAdmReportColumns Columns
        {
            get
            {
                // Same flag rule as Scopes: own columns when the COLUMNS flag is set, otherwise
                // the base generator's columns, or null.
                if ((Components & ADM_REPORTGENERATORPROXYCOMPONENT_ENUM.ADM_REPORTGENERATORPROXYCOMPONENT_COLUMNS) ==
                        ADM_REPORTGENERATORPROXYCOMPONENT_ENUM.ADM_REPORTGENERATORPROXYCOMPONENT_COLUMNS)
                {
                    return base.Columns;
                }
                else
                {
                    return BaseReportGenerator?.Columns;
                }
            }
        }

        public override Interop.Adsi.Reports.IAdmReportChart Chart
        {
            get
            {
                // Own chart when the CHART flag is set, otherwise the base generator's chart, or
                // null.
                if ((Components & ADM_REPORTGENERATORPROXYCOMPONENT_ENUM.ADM_REPORTGENERATORPROXYCOMPONENT_CHART) ==
                        ADM_REPORTGENERATORPROXYCOMPONENT_ENUM.ADM_REPORTGENERATORPROXYCOMPONENT_CHART)
                {
                    return base.Chart;
                }
                else
                {
                    return BaseReportGenerator?.Chart;
                }
            }
        }

        public override Interop.Adsi.Reports.IAdmReport[] RelatedReports
        {
            get
            {
                // Own related reports when the RELATEDREPORTS flag is set, otherwise the base's,
                // or null.
                if ((Components & ADM_REPORTGENERATORPROXYCOMPONENT_ENUM.ADM_REPORTGENERATORPROXYCOMPONENT_RELATEDREPORTS) ==
                        ADM_REPORTGENERATORPROXYCOMPONENT_ENUM.ADM_REPORTGENERATORPROXYCOMPONENT_RELATEDREPORTS)
                {
                    return base.RelatedReports;
                }
                else
                {
                    return BaseReportGenerator?.RelatedReports;
                }
            }
        }

        public override bool GenerateOnOpen
        {
            get
            {
                // Uses the same flag test as RelatedReports. With no base generator the deferred
                // branch yields false.
                if ((Components & ADM_REPORTGENERATORPROXYCOMPONENT_ENUM.ADM_REPORTGENERATORPROXYCOMPONENT_RELATEDREPORTS) ==
                        ADM_REPORTGENERATORPROXYCOMPONENT_ENUM.ADM_REPORTGENERATORPROXYCOMPONENT_RELATEDREPORTS)
                {
                    return base.GenerateOnOpen;
                }
                else
                {
                    Interop.Adsi.Reports.IAdmReportGenerator generator = BaseReportGenerator;
                    return (generator != null) && generator.GenerateOnOpen;
                }
            }
        }

        /// <summary>
        /// Lazily binds the base report from baseReportId and caches it. Later reads return it
        /// through GetPipelined with the configuration's pipelining setting.
        /// </summary>
        public Interop.Adsi.Reports.IAdmReport Report
        {
            get
            {
                if (baseReport == null)
                {
                    // This HResult is the code BaseReportGenerator checks for to treat an unset
                    // base as "no generator".
                    if (string.IsNullOrEmpty(baseReportId))
                    {
                        throw new DirectoryComException(ReportStrings.ErrorReportGeneratorProxyReportNotSpecified, -2147463155);
                    }

                    // Passing true makes the lookup throw when no report has that ID.
                    AdsPath reportPath = ReportQueries.FindReportById(baseReportId, true).AdsPath;
                    try
                    {
                        baseReport = (Interop.Adsi.Reports.IAdmReport)AdmObjectBinder.BindToObject(reportPath,
                            Config.ClientContext,
                            Config.Pipelined,
                            null);
                    }
                    catch (Exception e)
                    {
                        // Any bind failure is wrapped, with the original exception kept as the
                        // inner exception.
                        throw new DirectoryComException(
                            ReportStrings.ErrorReportGeneratorProxyCantGetBaseReport,
                            Interop.ComHresult.FromWin32(8333), e);
                    }

                    return baseReport;
                }

                return AdsiHelper.GetPipelined<Interop.Adsi.Reports.IAdmReport>(baseReport, Config.Pipelined);
            }

            // Null clears the reference. A non-null report is checked for cycles before being
            // cached, so a rejected report leaves the old state in place.
            set
            {
                if (value == null)
                {
                    baseReport = null;
                    baseReportGenerator = null;
                    baseReportId = string.Empty;
                }
                else
                {
                    ThrowOnCyclicDependency(value);
                    baseReport = AdsiHelper.GetPipelined<Interop.Adsi.Reports.IAdmReport>(value, Config.Pipelined);
                    baseReportGenerator = null;
                    // The ID is cleared so the ReportId getter re-derives it from the newly
                    // assigned report.
                    baseReportId = string.Empty;
                }
            }
        }

        public string ReportId
        {
            get
            {
                // Fills the ID from a report that was assigned directly, caching it for later
                // calls.
                if (string.IsNullOrEmpty(baseReportId) && (baseReport != null))
                {
                    baseReportId = baseReport.ReportId;
                }

                return baseReportId;
            }

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    baseReport = null;
                    baseReportGenerator = null;
                    baseReportId = string.Empty;
                }
                else
                {
                    // Looks the report up, binds it and checks for cycles; a missing report throws
                    // here.
                    SetReportId(value, true);
                }
            }
        }

        public ADM_REPORTGENERATORPROXYCOMPONENT_ENUM Components
        {
            get { return components; }
            set { components = value; }
        }

        public Interop.Adsi.Parameters.IAdmParameterOverrideOptions[] ParameterOverrideOptions
        {
            get { return parameterOverrideOptions; }
            set { parameterOverrideOptions = value; }
        }

        /// <summary>
        /// Resolves the base report's generator once and caches it. It returns null instead of
        /// throwing when no base report is set or when getting the configuration fails with the
        /// specific COM code checked below.
        /// </summary>
        private Interop.Adsi.Reports.IAdmReportGenerator BaseReportGenerator
        {
            get
            {
                if (baseReportGenerator == null)
                {
                    Interop.Adsi.Reports.IAdmReport report;
                    try
                    {
                        report = Report;
                    }
                    catch (COMException e)
                    {
                        if (e.HResult == -2147463155)
                        {
                            return null;
                        }

                        // Other failures from Report, such as a failed bind, propagate unchanged.
                        throw;
                    }

                    try
                    {
                        Interop.Adsi.Reports.IAdmReportConfiguration configuration = report.GetConfiguration();
                        baseReportGenerator = configuration.Generator;
                    }
                    catch (Exception e)
                    {
                        if (e is COMException &&
                            e.HResult == -2147463163)
                        {
                            return null;
                        }

                        // Any other failure to read the configuration is wrapped in
                        // InvalidOperationException.
                        throw new InvalidOperationException(ReportStrings.ErrorProxyGeneratorCantGetBaseGenerator, e);
                    }
                }

                return baseReportGenerator;
            }
        }

        /// <summary>
        /// Rejects a base report that is this report itself or that would close a proxy loop. With
        /// no directory report attached to the configuration, there is nothing to compare against,
        /// so the check is skipped.
        /// </summary>
        private void ThrowOnCyclicDependency(Interop.Adsi.Reports.IAdmReport baseReportCandidate)
        {
            if (baseReportCandidate == null)
            {
                throw new ArgumentNullException("baseReportCandidate");
            }

            if (Config.Report == null)
            {
                return;
            }

            IAdmObject baseReportDs = (IAdmObject)baseReportCandidate;
            // Distinguished names are compared ignoring case, so a DN that differs only by case
            // still counts as self-reference.
            if (string.Compare(baseReportDs.ObjectInfo.DN.ToString(), Config.Report.ObjectInfo.DN.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                throw new DirectoryComException(
                    ReportStrings.ErrorReportGeneratorProxyReportDependsOnItself,
                    Interop.ComHresult.FromWin32(8246));
            }

            try
            {
                // Only the cyclic-loop error escapes from the recursive walk. Other failures, such
                // as an unbindable dependent report, are swallowed so that they do not block the
                // caller.
                ThrowOnCyclicDependency(Config.Report, baseReportDs, new HashSet<string>());
            }
            catch (COMException e) when (e.HResult == Interop.ComHresult.FromWin32(8246))
            {
                throw;
            }
            catch (Exception)
            {
                // Don't stop generation progress for auxiliary checks
            }
        }

        /// <summary>
        /// Depth-first walk over the reports returned by GetDependentReportDNs, starting from this
        /// report. The shared DN set stops revisits, so the walk ends even when the dependency
        /// graph contains loops.
        /// </summary>
        private void ThrowOnCyclicDependency(IAdmObject currentReport, IAdmObject baseReportCandidate, HashSet<string> processedReportDNs)
        {
            if (currentReport == null)
            {
                throw new ArgumentNullException("currentReport");
            }

            if (baseReportCandidate == null)
            {
                throw new ArgumentNullException("baseReportCandidate");
            }

            if (processedReportDNs == null)
            {
                throw new ArgumentNullException("processedReportDNs");
            }

            string currentReportDN = currentReport.ObjectInfo.DN.ToString();
            if (processedReportDNs.Contains(currentReportDN))
            {
                return;
            }

            processedReportDNs.Add(currentReportDN);

            // A null result ends this branch without an error.
            string[] dependentReportDns = ReportQueries.GetDependentReportDNs(currentReport);
            if (dependentReportDns == null)
            {
                return;
            }

            string candidateBaseReportDN = baseReportCandidate.ObjectInfo.DN.ToString();
            foreach (string dn in dependentReportDns)
            {
                // Each dependent is bound with only the generator-type attribute loaded, since
                // that is all the check reads.
                IAdmObject dependentReport = AdmObjectBinder.BindToObject(new AdsPath(Backend.BackendInfo.Instance.Server, dn), Config.ClientContext, false, new string[] { "adm-ReportGeneratorType" });
                if (dependentReport is Interop.Adsi.Reports.IAdmReport)
                {
                    // A match only counts as a cycle when the candidate is itself a proxy. A
                    // matching report that is not a proxy neither throws nor gets walked further.
                    if (string.Compare(dn, candidateBaseReportDN, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (AdsiHelper.GetAttributeValue<ADM_REPORTGENERATORTYPE_ENUM>(dependentReport, "adm-ReportGeneratorType", default(ADM_REPORTGENERATORTYPE_ENUM), false) == ADM_REPORTGENERATORTYPE_ENUM.ADM_REPORTGENERATORTYPE_PROXY)
                        {
                            string reportName = ((Interop.Adsi.Reports.IAdmReport)(object)Config.Report).ReportName;
                            string baseReportName = ((Interop.Adsi.Reports.IAdmReport)(object)baseReportCandidate).ReportName;

                            throw new DirectoryComException(
                                string.Format(CultureInfo.CurrentCulture, ReportStrings.ErrorReportGeneratorProxyCyclicLoopTemplate, baseReportName, reportName),
                                Interop.ComHresult.FromWin32(8246));
                        }
                    }
                    else
                    {
                        // Non-matching dependents are walked recursively, so chains longer than
                        // one step are also found. Example: with this report A, A→C→B in the
                        // dependent lists, and B a proxy, choosing B as base throws.
                        ThrowOnCyclicDependency(dependentReport, baseReportCandidate, processedReportDNs);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first non-null override whose name equals the parameter's name, ignoring
        /// case, or null. Callers must ensure ParameterOverrideOptions is not null, because the
        /// loop enumerates it directly.
        /// </summary>
        private Interop.Adsi.Parameters.IAdmParameterOverrideOptions GetParameterOverrideOptions(Interop.Adsi.Reports.IAdmReportParameter param)
        {
            if (param == null)
            {
                return null;
            }

            foreach (Interop.Adsi.Parameters.IAdmParameterOverrideOptions options in ParameterOverrideOptions)
            {
                if ((options != null)
                    && StringComparer.OrdinalIgnoreCase.Equals(((Interop.Adsi.Parameters.IAdmParameter)param).Name, options.ParameterName))
                {
                    return options;
                }
            }

            return null;
        }

        /// <summary>
        /// Central path for setting the base by ID. An empty ID, or a missing report when
        /// throwIdReportNotExists is false, clears the reference. Otherwise it binds the report,
        /// checks for cycles and caches it.
        /// </summary>
        private void SetReportId(string id, bool throwIdReportNotExists)
        {
            AdmSearchResult result = null;
            if (!string.IsNullOrEmpty(id))
            {
                result = ReportQueries.FindReportById(id, throwIdReportNotExists);
            }

            if (result == null)
            {
                baseReport = null;
                baseReportGenerator = null;
                baseReportId = string.Empty;
                return;
            }

            // Bound without pipelining for the cycle check; the cached copy is then wrapped
            // according to the configuration's pipelining setting.
            IAdmObject reportDs = AdmObjectBinder.BindToObject(result.AdsPath, Config.ClientContext, false, null);
            ThrowOnCyclicDependency((Interop.Adsi.Reports.IAdmReport)(object)reportDs);

            baseReport = (Interop.Adsi.Reports.IAdmReport)AdsiHelper.GetPipelined<IAdmObject>(reportDs, Config.Pipelined);
            baseReportGenerator = null;
            // Stores the ID exactly as passed in, rather than the braces format that
            // ReadBaseReportId produces.
            baseReportId = id;
        }
    }
}
