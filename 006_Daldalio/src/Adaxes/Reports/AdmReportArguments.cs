using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Reports;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Parameters;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using IAdmReportArguments = Daldalio.Adaxes.Interop.Adsi.Reports.IAdmReportArguments;

namespace Daldalio.Adaxes.Reports;

/// <summary>
/// The class provides operations with generated report arguments.
/// </summary>
[ComVisible(true)]
public class AdmReportArguments : AdmMarshalByRefObject, IReportArguments
{
    private const string currentXmlVersion = "1.0";

    private const string xmlAttributeReportId = "reportId";
    private const string xmlAttributePreloadDataForChart = "preloadDataForChart";
    private const string xmlAttributeParamName = "paramName";
    private const string xmlElementScope = "scope";
    private const string xmlElementColumns = "columns";
    private const string xmlElementColumn = "col";
    private const string xmlElementParams = "params";
    private const string xmlElementParam = "param";

    private const int errorDsNoSuchObject = 8240;
    private const int errorAdsBadParameter = -2147463160;
    private const int errorAccessDenied = -2147024891;

    /// <summary>
    /// The client context for access to the Adaxes server.
    /// It is used for parameter validation: if parameter type is Domain
    /// value should be in managed domain.
    /// </summary>
    private ClientContext clientContext;

    private string reportId;
    /// <summary>
    /// Keys are compared ordinal ignore-case, so "Dept" and "dept" share one slot; the clones made
    /// in Clone and ResolveValueReferences keep the same comparer so lookups behave the same on
    /// copies.
    /// </summary>
    private Dictionary<string, object> paramValues = new(0, StringComparer.OrdinalIgnoreCase);

    [NonSerialized]
    private IAdmReportGenerator generator;

    [NonSerialized]
    private IAdmReportScope scope;

    /// <summary>
    /// Holds column identifiers read from XML until the Columns getter first turns them into column
    /// objects; only one of columnsRaw and columns is in use at a time.
    /// </summary>
    private object[] columnsRaw;
    private object[] columns;
    /// <summary>
    /// Parameters with value references already resolved for the current recipient; GetParameter
    /// prefers these over the generator's own. SetRecipient sets this back to null because the
    /// resolution depends on the recipient.
    /// </summary>
    private IAdmReportParameter[] resolvedParams;

    [NonSerialized]
    private IAdmTop recipient;

    [NonSerialized]
    private bool preloadDataForChart;

    /// <summary>
    /// Initializes a new instance of the <see cref="AdmReportArguments"/> class.
    /// </summary>
    /// <param name="reportId">The report id.</param>
    /// <param name="clientContext">The ClientContext context for access to the Daldalio.Adaxes.Remoting.Server.</param>
    public AdmReportArguments(string reportId, ClientContext clientContext)
    {
        this.reportId = reportId;
        this.clientContext = clientContext;
        generator = null;
    }

    /// <summary>
    /// Initializes a new instance of the AdmReportArguments class.
    /// </summary>
    /// <param name="configuration">
    /// The report configuration.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// If report configuration is <see langword="null"/>.
    /// </exception>
    public AdmReportArguments(AdmReportConfiguration configuration)
    {
        // Init throws ArgumentNullException before configuration.Report is read, so a null
        // configuration never reaches the next line.
        Init(configuration);

        reportId = ((IAdmReport)configuration.Report).ReportId;
    }

    #region IAdmReportArguments Members

    /// <summary>
    /// Gets report id which these arguments were created for.
    /// </summary>
    public string ReportId => reportId;

    /// <summary>
    /// Gets or sets object scope that will be used in report.
    /// </summary>
    public IAdmReportScope Scope
    {
        get { return scope; }
        set { scope = value; }
    }

    /// <summary>
    /// Get or sets column list that will be used to create a report table.
    /// </summary>
    public object[] Columns
    {
        get
        {
            // Lazy one-time conversion. columnsRaw is cleared before the lookup, so a later call
            // returns the same array even if the generator could not be loaded and the entries
            // stayed strings.
            if (columns == null && columnsRaw != null)
            {
                columns = columnsRaw;
                columnsRaw = null;

                var reportColumns = Generator?.Columns;
                if (reportColumns != null)
                {
                    for (int i = 0; i < columns.Length; i++)
                    {
                        // Entries that are already column objects are left as they are; only
                        // string identifiers are looked up.
                        string colString = columns[i] as string;

                        if (colString != null)
                        {
                            // The lookup result replaces the string as it is, so an identifier the
                            // report no longer knows can leave a null entry, which WriteXml skips.
                            columns[i] = reportColumns.GetColumnByIdentifier(colString);
                        }
                    }
                }
            }

            return columns;
        }

        set
        {
            // Setting columns drops any unconverted XML identifiers, so the value set here always
            // wins over what was loaded.
            columns = value;
            columnsRaw = null;
        }
    }

    /// <summary>
    /// Gets or sets object that represents user for whom the report will be
    /// run. All scope containers are relative to this object.
    /// It is also used in report parameter validation: if parameter type is
    /// Domain value should be in the same managed domain which the account
    /// belongs.
    /// If it is <c>null</c> the environment user (store administrator) will be
    /// used.
    /// </summary>
    public IAdmTop Recipient
    {
        get
        {
            // The first read falls back to the user behind the client's access token and caches
            // that user. With no context or token, null is returned and nothing is cached.
            if (recipient == null)
            {
                var context = clientContext;
                if (context != null && context.AccessToken != null)
                {
                    // if admin doesn't set the recipient for this this report's zone
                    // then we take environment (currently logged on) user.
                    // see bug 24231
                    recipient = clientContext.AccessToken.GetUser();
                    if (recipient == null)
                    {
                        // cannot find the recipient in any managed domain
                        var principalCracker = new Utils.PrincipalCracker(clientContext.Username);
                        var domainName = principalCracker.NormalizedDomainName;

                        // The recipient field stays null when this throws, so the next read tries
                        // the lookup again.
                        throw new DirectoryComException(
                            string.Format(
                                CultureInfo.CurrentCulture,
                                Adsi.Resources.ReportStrings.ErrorRecipientFromUnmanagedDomainTemplate,
                                domainName),
                            ComHresult.FromWin32(errorDsNoSuchObject));
                    }
                }
            }

            return recipient;
        }
        // Setting through the property always requires administrator rights; internal callers can
        // skip that check through SetRecipient.
        set { SetRecipient(value, true); }
    }

    /// <summary>
    /// Gets or sets a boolean that specifies whether data for chart should be
    /// preloaded in report generator or not.
    /// </summary>
    public bool PreloadDataForChart
    {
        get { return preloadDataForChart; }
        set { preloadDataForChart = value; }
    }

    /// <summary>
    /// Sets the value of the parameter.
    /// The value is converted according to the data type of the parameter.
    /// </summary>
    /// <param name="paramNameArg">The name of the parameter whose value should be set.</param>
    /// <param name="valueArg">The value.</param>
    public void SetParameterValue(string paramNameArg, object valueArg)
    {
        // The prefix is stripped so that a name given with or without it refers to the same stored
        // value.
        string name = AdmParameterBase.RemoveParameterPrefix(paramNameArg);

        paramValues[name] = valueArg;
    }

    /// <summary>
    /// Retrieves the value of the specified parameter in human readable format.
    /// </summary>
    /// <param name="paramNameArg">The name of the parameter whose value should be returned.</param>
    /// <param name="valueTargetArg">The target for parameter value.</param>
    /// <returns>The value of the specified parameter in human readable format.</returns>
    /// <exception cref="DirectoryComException">No such parameter as specified in the report.</exception>
    public string GetParameterValue(string paramNameArg, ADM_VALUETARGET_ENUM valueTargetArg)
    {
        string name = AdmParameterBase.RemoveParameterPrefix(paramNameArg);
        if (!paramValues.TryGetValue(name, out var val))
        {
            // A parameter with no stored value gives null instead of an error, even when the
            // report does not define that parameter.
            return null;
        }

        // DateTime values are kept as UTC; an Unspecified kind is treated as UTC before it is
        // converted to local time for display.
        if (val is DateTime dt)
        {
            // Convert the DateTime object back to local time since this is an accessor method to the end-user.
            if (dt.Kind == DateTimeKind.Unspecified)
            {
                dt = DateTime.SpecifyKind(dt, DateTimeKind.Utc);
            }

            val = dt.ToLocalTime();
        }

        var param = GetParameter(name);
        if (param != null)
        {
            return param.ValueToString(val, valueTargetArg);
        }

        // This is reached only when a value is stored under a name the report does not define. A
        // proxy report gets a message that points at its base report.
        throw new DirectoryComException(
            string.Format(
                CultureInfo.CurrentCulture,
                IsProxyReport()
                    ? Adsi.Resources.ReportStrings.ErrorNoParameterInBaseReportTemplate
                    : Adsi.Resources.ParameterStrings.ErrorParamNotDefinedTemplate,
                AdmParameterBase.RemoveParameterPrefix(paramNameArg)),
            errorAdsBadParameter);
    }

    /// <summary>
    /// Retrieves the value of the specified parameter in the type native for the parameter.
    /// <note>
    /// For dateTime parameter the returned value will be URC date.
    /// </note>
    /// </summary>
    /// <param name="paramNameArg">Name of the parameter whose value should be returned.</param>
    /// <returns>Value of the parameter</returns>
    public object GetParameterValueAsIs(string paramNameArg)
    {
        string name = AdmParameterBase.RemoveParameterPrefix(paramNameArg);

        // Unlike GetParameterValue, the raw stored object is returned, so dates stay in UTC.
        if (paramValues.TryGetValue(name, out object val))
        {
            return val;
        }

        return null;
    }

    /// <summary>
    /// Resets the value of all parameters to null.
    /// </summary>
    public void ResetAllParameterValues()
    {
        paramValues.Clear();
    }

    /// <summary>
    /// Gets an array with report parameter names.
    /// </summary>
    /// <param name="visibleOnlyArg">Indicates whether only visible (for end user) parameters are requested or not.</param>
    /// <returns>An array with parameter names.</returns>
    public string[] GetAllParameterNames(bool visibleOnlyArg)
    {
        var result = new List<string>();

        var report = Generator;
        if (report != null && report.Parameters != null)
        {
            // Generator is read a second time here; it returns the cached instance loaded by the
            // read just above.
            foreach (IAdmReportParameter param in Generator.Parameters)
            {
                if (param != null && (!visibleOnlyArg || IsParameterVisible(param)))
                {
                    result.Add(param.Name);
                }
            }
        }

        return result.ToArray();
    }

    /// <summary>
    /// Gets specified report parameter.
    /// </summary>
    /// <param name="nameArg">The name of the parameter whose value should be returned.</param>
    /// <returns>The report parameter instance.</returns>
    public IAdmReportParameter GetParameter(string nameArg)
    {
        if (string.IsNullOrEmpty(nameArg))
        {
            return null;
        }

        string name = AdmParameterBase.RemoveParameterPrefix(nameArg);

        // Resolved parameters win when present; otherwise the generator is bound, which can mean a
        // directory lookup on first use.
        var parameters = resolvedParams ?? Generator?.Parameters;

        if (parameters == null)
        {
            return null;
        }

        foreach (IAdmReportParameter param in parameters)
        {
            if (param != null)
            {
                string paramName = AdmParameterBase.RemoveParameterPrefix(param.Name);

                // Matching ignores case with invariant culture after both names lose the prefix,
                // so "param-X" matches "x".
                if (StringComparer.InvariantCultureIgnoreCase.Equals(paramName, name))
                {
                    return param;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Resolve value references used in all report parameters' values.
    /// </summary>
    /// <remarks>
    /// This method creates new instance containing parameter values
    /// with resolved value references (if any).
    /// </remarks>
    /// <param name="warningsArg">Warning messages encountered during resolution. If <c>null</c> empty array will be returned if no warnings encountered.</param>
    /// <returns>New instance of report arguments or original instance if no actions were needed.</returns>
    /// <exception cref="ValueReferenceExpressionFormatException">When an error in expression format is encountered.</exception>
    [SuppressMessage("Microsoft.Design", "CA1502:AvoidExcessiveComplexity")]
    public IAdmReportArguments ResolveValueReferences(out string[] warningsArg)
    {
        // The copy is built from this instance. resolvedParams and paramValues are replaced on the
        // copy, so this instance keeps its unresolved values.
        var result = (AdmReportArguments)MemberwiseClone(false);

        var warnings = new List<string>();

        // resolve references in parameters
        result.resolvedParams = ResolveValueReferencesInParameters(out string[] warnings2) ?? Array.Empty<IAdmReportParameter>();
        if (warnings2 != null)
        {
            warnings.AddRange(warnings2);
        }

        result.paramValues = new Dictionary<string, object>(0, StringComparer.OrdinalIgnoreCase);

        foreach (var t in paramValues)
        {
            // The copy is passed as args so that references are resolved against the copy's
            // resolved parameters.
            var newVal = ResolveValueReferencesInParameterValue(t.Key, t.Value, result, warnings);
            result.SetParameterValue(t.Key, newVal);
        }

        // For a proxy report, override defaults fill only the parameters that still have no value
        // after the explicit values were resolved.
        if (Generator is IAdmReportGeneratorProxy generatorProxy)
        {
            var parameterOverrideOptions = generatorProxy.ParameterOverrideOptions;
            if (parameterOverrideOptions is { Length: > 0 })
            {
                foreach (var options in parameterOverrideOptions)
                {
                    if (options == null || options.DefaultValue == null)
                    {
                        continue;
                    }

                    if (string.IsNullOrEmpty(options.ParameterName))
                    {
                        continue;
                    }

                    // This goes through GetParameterValue on the copy, which throws if the copy's
                    // resolved parameters do not define the name.
                    var curValue = result.GetParameterValue(options.ParameterName, ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR);
                    if (curValue != null)
                    {
                        // value already resolved
                        continue;
                    }

                    var newVal = ResolveValueReferencesInParameterValue(options.ParameterName, options.DefaultValue, result, warnings);
                    result.SetParameterValue(options.ParameterName, newVal);
                }
            }
        }

        // The scope is resolved last, after the copy holds its final parameter values, so scope
        // references can use them.
        if (scope != null)
        {
            // resolve references in scope
            result.Scope = scope.ResolveValueReferences(result, out warnings2);
            if (warnings2 != null && warnings2.Length > 0)
            {
                warnings.AddRange(warnings2);
            }
        }

        // No warnings gives null, not an empty array.
        warningsArg = warnings.Count == 0 ? null : warnings.ToArray();

        return result;
    }

    /// <summary>
    /// Resolves value references in all report parameters and returns new array with resolved values.
    /// </summary>
    /// <remarks>
    /// No any changes done to this instance of arguments.
    /// </remarks>
    /// <param name="warningsArg">Some warning messages.</param>
    /// <returns>Resolved parameters array.</returns>
    public IAdmReportParameter[] ResolveValueReferencesInParameters(out string[] warningsArg)
    {
        warningsArg = null;

        // Null means the report could not be bound, which is different from a report that has no
        // parameters; the caller maps both cases to an empty array.
        if (Generator == null)
        {
            return null;
        }

        var origPars = Generator.Parameters;

        if (origPars == null)
        {
            // Parameters could be null during pipline report config check
            // because coresponding method is called in a constructor.
            return Array.Empty<IAdmReportParameter>();
        }

        // The result keeps the same length and order as the generator's parameters; null entries
        // stay null.
        var resPars = new IAdmReportParameter[origPars.Length];

        var warnings = new List<string>();

        for (int i = 0; i < origPars.Length; i++)
        {
            var origParam = origPars[i];

            IAdmReportParameter resultParam = null;

            if (origParam != null)
            {
                resultParam = origParam.ResolveValueReferences(this, out string[] localWarnings);

                if (localWarnings != null)
                {
                    // collect warnings
                    warnings.AddRange(localWarnings);
                }
            }

            resPars[i] = resultParam;
        }

        if (warnings.Count > 0)
        {
            warningsArg = warnings.ToArray();
        }

        return resPars;
    }

    /// <summary>
    /// Sets the report Id and global params if any.
    /// </summary>
    /// <param name="reportIdArg">Report Id.</param>
    public void SetReportId(string reportIdArg)
    {
        reportId = reportIdArg;
    }

    #endregion IAdmReportArguments Members

    #region IXmlSerializable Members

    /// <summary>
    /// This method is reserved and should not be used.
    /// When implementing the IXmlSerializable interface, you should return
    /// null from this method, and instead, if specifying a custom schema is
    /// required, apply the System.Xml.Serialization.XmlSchemaProviderAttribute
    /// to the class.
    /// Implementation of this method is not required.
    /// </summary>
    /// <returns>The XmlSchema that describes the XML representation of the object that is produced by the WriteXml method and consumed by the ReadXml method.</returns>
    public XmlSchema GetSchema()
    {
        return null;
    }

    /// <summary>
    /// Generates an object from its XML representation.
    /// </summary>
    /// <param name="reader">The XmlReader stream from which the object is deserialized.</param>
    public void ReadXml(XmlReader reader)
    {
        if (reader == null)
        {
            throw new ArgumentNullException(nameof(reader));
        }

        if (reader.NodeType != XmlNodeType.Element)
        {
            throw new ArgumentException(Resources.Strings.ErrorCurrentNodeMustBeElement, nameof(reader));
        }

        reportId = XmlSerializationHelper.ReadStringAttribute(
            reader,
            xmlAttributeReportId,
            null, true);

        preloadDataForChart = XmlSerializationHelper.ReadBoolAttribute(
            reader,
            xmlAttributePreloadDataForChart,
            null, false);

        scope = null;
        // This and the reads below move forward through the element in the fixed order written by
        // WriteXml: scope, columns, params. A different element order breaks loading.
        reader.ReadToDescendant(xmlElementScope);
        // An empty scope element stands for a null scope, which matches what WriteXml writes for a
        // null scope.
        if (!reader.IsEmptyElement)
        {
            var s = new AdmReportScope(ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_LOCATION);
            s.ReadXml(reader);
            scope = s;
        }

        columns = null;
        columnsRaw = null;
        reader.ReadToFollowing(xmlElementColumns);
        if (reader.ReadToDescendant(xmlElementColumn))
        {
            var tmpCols = new ArrayList();
            do
            {
                // The identifiers stay as strings until Columns is read, because converting them
                // needs the generator.
                var col = reader.ReadString();
                tmpCols.Add(col);
            }
            while (reader.ReadToNextSibling(xmlElementColumn));

            if (tmpCols.Count > 0)
            {
                columnsRaw = tmpCols.ToArray();
            }
        }

        paramValues.Clear();

        reader.ReadToFollowing(xmlElementParams);
        if (reader.ReadToDescendant(xmlElementParam))
        {
            do
            {
                string paramName = XmlSerializationHelper.ReadStringAttribute(reader, xmlAttributeParamName, null, true);
                // This moves from the param start tag to its content, where the base64 value is
                // read.
                reader.Read();
                object paramValue = XmlSerializationHelper.ReadSerializedObjectAsBase64(reader);

                paramValues[paramName] = paramValue;
            }
            while (reader.ReadToNextSibling(xmlElementParam));
        }
        // This steps past the params end tag so the reader is left after this object's content.
        reader.Read();
    }

    /// <summary>
    /// Converts an object into its XML representation.
    /// </summary>
    /// <param name="writer">The XmlWriter stream to which the object is serialized.</param>
    public void WriteXml(XmlWriter writer)
    {
        if (writer == null)
        {
            throw new ArgumentNullException(nameof(writer));
        }

        // The version attribute is written first, before the other attributes, while the writer is
        // still on the start tag.
        XmlSerializationHelper.WriteVersionAttribute(writer, currentXmlVersion);

        writer.WriteAttributeString(xmlAttributeReportId, reportId);
        XmlSerializationHelper.WriteBoolAttribute(
            writer,
            xmlAttributePreloadDataForChart,
            null, preloadDataForChart);

        writer.WriteStartElement(xmlElementScope);
        // A null scope is written as an empty element, which ReadXml reads back as null.
        if (scope != null)
        {
            var xmlScope = scope as IXmlSerializable;
            if (xmlScope == null)
            {
                throw new InvalidCastException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Adsi.Resources.ReportStrings.ErrorCantCastReportScopeTemplate,
                        typeof(IXmlSerializable)));
            }

            xmlScope.WriteXml(writer);
        }

        writer.WriteEndElement();

        writer.WriteStartElement(xmlElementColumns);

        // Column identifiers that were never converted are written back unchanged, so a load and
        // save round trip keeps them without binding the report.
        var cols = columns ?? columnsRaw;
        if (cols != null)
        {
            foreach (var col in cols)
            {
                if (col != null)
                {
                    string colRef = ReportUtils.GetColumnStringIdentifier(col);
                    writer.WriteElementString(xmlElementColumn, colRef);
                }
            }
        }

        writer.WriteEndElement();

        writer.WriteStartElement(xmlElementParams);
        if (paramValues != null)
        {
            foreach (KeyValuePair<string, object> kvp in paramValues)
            {
                writer.WriteStartElement(xmlElementParam);
                writer.WriteAttributeString(xmlAttributeParamName, kvp.Key);
                // Each value is serialized whole and base64-encoded, so its type comes back on
                // load; the key is the stored name without the prefix.
                XmlSerializationHelper.WriteSerializedObjectAsBase64(writer, kvp.Value);
                writer.WriteEndElement();
            }
        }

        writer.WriteEndElement();
    }

    #endregion IXmlSerializable Members

    #region ICloneable Members

    /// <summary>
    /// Creates a shallow copy of this AdmReportArguments.
    /// The parameter collection will be deeply copied if exists.
    /// </summary>
    /// <returns>A shallow copy of AdmReportArguments.</returns>
    public object Clone()
    {
        // Besides paramValues and resolvedParams, the copy shares scope, recipient, generator and
        // the columns array with this instance.
        var clone = (AdmReportArguments)MemberwiseClone();

        clone.paramValues = new Dictionary<string, object>(clone.paramValues, StringComparer.OrdinalIgnoreCase);
        if (clone.resolvedParams != null)
        {
            // Only the array is copied; the parameter objects in it are shared.
            clone.resolvedParams = (IAdmReportParameter[])clone.resolvedParams.Clone();
        }

        return clone;
    }

    #endregion ICloneable Members

    private IAdmReportGenerator Generator
    {
        get
        {
            // The report is bound by id at most once per instance. If it is not found, generator
            // stays null and every later read searches again.
            if (generator == null && !string.IsNullOrEmpty(reportId))
            {
                IAdmObject report = null;
                try
                {
                    report = AdmObjectBinder.BindToObject(ReportQueries.FindReportById(reportId, true), clientContext, false);
                }
                catch (COMException ex)
                {
                    // Only a missing-object error is swallowed. Other failures, such as access
                    // denied, reach the caller.
                    if (ex.HResult != ComHresult.FromWin32(errorDsNoSuchObject))
                    {
                        throw;
                    }
                }

                if (report != null)
                {
                    var config = AdmReportHelper.LoadConfiguration(report);
                    // Init also replaces clientContext with the configuration's context.
                    Init(config);
                }
            }

            return generator;
        }
    }

    /// <summary>
    /// Sets an object that represents user for whom the report will be
    /// run.
    /// </summary>
    /// <param name="recipientArg">The recipient.</param>
    /// <param name="checkAdminRights">Check administrative rights for the client context.</param>
    internal void SetRecipient(IAdmTop recipientArg, bool checkAdminRights)
    {
        if (recipientArg == null)
        {
            throw new ArgumentNullException(nameof(recipientArg));
        }

        // If the recipient is the same directory object, the method returns before the rights
        // check and keeps the resolved parameters.
        if (recipient != null && AdsiHelper.IsEqualObject(recipient, recipientArg))
        {
            return; // rebinding not needed
        }

        if (checkAdminRights && clientContext != null)
        {
            if (!Management.AdmConfigurationSetAdmistratorManager.IsAdministrator(clientContext.AccessToken))
            {
                throw new DirectoryComException(
                    Adsi.Resources.ReportStrings.ErrorOnlyAdminCanChangeRecipient,
                    errorAccessDenied);
            }
        }

        var adsRecipientArg = (IAdmObject)recipientArg;

        var context = AdsiHelper.CreateUserClientContext(adsRecipientArg);

        // The recipient is bound again under a context made for that user, so later reference
        // resolution runs as the recipient.
        recipient = AdmObjectBinder.BindToObject(adsRecipientArg.ObjectInfo.Path, context, adsRecipientArg.Pipelined);

        resolvedParams = null;
    }

    private object ResolveValueReferencesInParameterValue(string paramName, object paramValue, AdmReportArguments args, List<string> warnings)
    {
        // Only string elements are resolved. The array is copied first so the caller's stored
        // array is not changed.
        if (paramValue is object[] objArray)
        {
            objArray = (object[])objArray.Clone();
            for (int i = 0; i < objArray.Length; i++)
            {
                if (objArray[i] is string valueString
                    && !string.IsNullOrEmpty(valueString))
                {
                    objArray[i] = ResolveValueReferencesInParameterValue(paramName, valueString, args, warnings);
                }
            }

            return objArray;
        }

        // Values that are not strings, such as dates and numbers, are returned unchanged.
        if (paramValue is string { Length: > 0 } pathString)
        {
            return ResolveValueReferencesInParameterValue(paramName, pathString, args, warnings);
        }

        return paramValue;
    }

    private object ResolveValueReferencesInParameterValue(string paramName, string valueString, AdmReportArguments args, List<string> warnings)
    {
        // Without a recipient the text is returned as is, with the references unresolved.
        if (!string.IsNullOrEmpty(valueString)
            && ValueReferenceExpression.ContainsValueReferencesDelimiter(valueString)
            && Recipient != null)
        {
            var resolver = new ResolveReportValueReferenceContext(args);

            var parName = GetParameterDisplayName(paramName);

            // escape braces in a parameter name
            parName = parName.Replace("{", "{{");
            parName = parName.Replace("}", "}}");

            string invalidRefMessage = string.Format(
                CultureInfo.CurrentCulture,
                Resources.Strings.ErrorInvalidReferenceInParameterTemplate,
                parName);

            string invalidRefsMessage = string.Format(
                CultureInfo.CurrentCulture,
                Resources.Strings.ErrorInvalidReferencesInParameterTemplate,
                parName);

            // The helper's warnings are added to the shared list, and the resolved text replaces
            // the value even if some references failed.
            var helper = new ValueReferencesHelper(invalidRefMessage, invalidRefsMessage, null);

            string resolvedString = helper.ResolveValueReference(valueString, resolver);
            if (warnings != null && helper.Warnings.Length > 0)
            {
                warnings.AddRange(helper.Warnings);
            }

            return resolvedString;
        }

        return valueString;
    }

    private void Init(AdmReportConfiguration configuration)
    {
        if (configuration == null)
        {
            throw new ArgumentNullException(nameof(configuration));
        }

        generator = configuration.Generator;
        clientContext = configuration.ClientContext;
    }

    private string GetParameterDisplayName(string paramName)
    {
        string paramDisplayName = null;

        var parameter = GetParameter(paramName);
        if (parameter != null)
        {
            paramDisplayName = parameter.DisplayName;
        }

        // Fallback order: the defined display name, then the name without "param-", then the raw
        // name. For example, "param-Dept" with no display name gives "Dept".
        if (string.IsNullOrEmpty(paramDisplayName)
            && !string.IsNullOrEmpty(paramName)
            && paramName.StartsWith("param-", StringComparison.OrdinalIgnoreCase))
        {
            paramDisplayName = paramName["param-".Length..];
        }

        if (string.IsNullOrEmpty(paramDisplayName))
        {
            paramDisplayName = paramName;
        }

        return paramDisplayName;
    }

    private bool IsProxyReport()
    {
        // Any failure while binding the generator is treated as a non-proxy report, so that only
        // the error message changes.
        try
        {
            return Generator is IAdmReportGeneratorProxy;
        }
        catch (Exception)
        {
        }

        return false;
    }

    /// <summary>
    /// Parameters are visible by default. Only a proxy override with Visible false hides one, and a
    /// failure to bind the generator leaves it visible.
    /// </summary>
    private bool IsParameterVisible(IAdmReportParameter param)
    {
        if (param == null)
        {
            return false;
        }

        try
        {
            // first try to override previous property value
            if (Generator is IAdmReportGeneratorProxy generatorProxy)
            {
                var paramName = AdmParameterBase.RemoveParameterPrefix(param.Name);

                var parameterOverrideOptions = generatorProxy.ParameterOverrideOptions;
                if (parameterOverrideOptions is { Length: > 0 })
                {
                    foreach (var options in parameterOverrideOptions)
                    {
                        if (options != null && !options.Visible)
                        {
                            var overParamName = AdmParameterBase.RemoveParameterPrefix(options.ParameterName);
                            if (StringComparer.OrdinalIgnoreCase.Equals(overParamName, paramName))
                            {
                                return false;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
        }

        return true;
    }
}
