/*
 * Static helpers that read and write report, report category and report overview objects through
 * ADSI interfaces, and find which categories a report belongs to and which reports or overviews
 * belong to a category. Category membership is resolved by directory searches scoped to the
 * memberOf and member attributes. Proxy reports linked to a base report are followed in both
 * directions: to the base report's categories when reading a report, and added next to their base
 * report when listing a category's members. Results come back as bound objects, braced GUID
 * strings or counts. The class also maps report columns to schema syntaxes and supplies a comparer
 * that sorts search results by one column.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Reports;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Reports.Overviews;
using Daldalio.Adaxes.Interop.Adsi.Reports.Schedule;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Reports.Overviews;
using Daldalio.Adaxes.Reports.Schedule;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;

namespace Daldalio.Adaxes.Reports;

internal static class AdmReportHelper
{
    public static string GetName(IAdmObject report)
    {
        // The ADSI Name is parsed as a relative name, and only its value part is returned.
        return new Rdn(((IADs)report).Name).Value;
    }

    public static void SetName(IAdmObject report, string value)
    {
        // Put only stages the new name in the ADSI property cache, so it reaches the directory
        // when the caller commits the object, for example with SetInfo.
        ExceptionHelper.ThrowIfNull(report, nameof(report));
        ExceptionHelper.ThrowIfNullOrEmpty(value, nameof(value));

        ((IADs)report).Put("name", value);
    }

    public static string GetId(IAdmObject report)
    {
        // The attribute must hold exactly 16 bytes, as new Guid(byte[]) requires. The B format
        // gives 32 hex digits in hyphenated groups inside curly braces.
        var guid = new Guid((byte[])((IADs)report).Get("adm-ObjectID"));
        return guid.ToString("B");
    }

    public static bool IsDisabled(IAdmObject report)
    {
        try
        {
            // A value that is not a boolean makes the cast throw InvalidCastException. Only the
            // single COM error code tested below is mapped to not disabled; any other COM error
            // propagates through the rethrow.
            var isEnabled = (bool)((IADs)report).Get("adm-Enabled");
            return !isEnabled;
        }
        catch (COMException ex)
        {
            if (ex.ErrorCode == unchecked((int)0x8000500D))
            {
                // non-existing property is the same as false
                return false;
            }
            throw;
        }
    }

    public static IAdmReportCategory[] GetCategories(IAdmObject report)
    {
        // The generator type is read first because proxy reports linked to a base report take
        // their categories from that base report.
        var generatorType = AdmReportGeneratorBase.ReadType(report);
        return GetCategories(report, generatorType);
    }

    public static IAdmReportCategory[] GetCategories(IAdmObject report, ADM_REPORTGENERATORTYPE_ENUM generatorType)
    {
        // objectClass and objectGuid are loaded so each result carries enough to be bound to a
        // live object below. A null or empty search result becomes an empty array rather than
        // null.
        var categories = FindCategoriesOfObject(report, new[] { "objectClass", "objectGuid" }, generatorType);
        if (categories == null || categories.Length == 0)
        {
            return Array.Empty<IAdmReportCategory>();
        }

        // The bound categories reuse the report's client context and pipelined flag.
        var context = report.ObjectInfo.ClientContext;
        var pipelined = report.Pipelined;

        var result = new Collection<IAdmReportCategory>();
        foreach (var category in categories)
        {
            // Only results whose object type is adm-ReportCategory, compared case-insensitively,
            // are bound and returned; any other result is skipped.
            if (StringComparer.OrdinalIgnoreCase.Equals(
                category.ObjectType, "adm-ReportCategory"))
            {
                var c = (IAdmReportCategory)AdmObjectBinder.BindToObject(category, context, pipelined);
                result.Add(c);
            }
        }

        return result.ToArray();
    }

    public static string[] GetCategoryIDs(IAdmObject report)
    {
        var generatorType = AdmReportGeneratorBase.ReadType(report);
        return GetCategoryIDs(report, generatorType);
    }

    public static string[] GetCategoryIDs(
        IAdmObject report, ADM_REPORTGENERATORTYPE_ENUM generatorType)
    {
        // Only adm-ObjectID is loaded. Results lacking it are skipped, so the array can be shorter
        // than the number of categories found.
        var categories = FindCategoriesOfObject(
            report, new[] { "adm-ObjectID" }, generatorType);
        if (categories == null || categories.Length == 0)
        {
            return Array.Empty<string>();
        }

        var res = new Collection<string>();
        foreach (var category in categories)
        {
            if (category.ContainsProperty("adm-ObjectID"))
            {
                var objIdBytes = (byte[])category.Properties["adm-ObjectID"].Value;
                var objIdGuid = new Guid(objIdBytes);
                res.Add(objIdGuid.ToString("B"));
            }
        }
        return res.ToArray();
    }

    public static string[] GetCategoryGuids(IAdmObject report)
    {
        var generatorType = AdmReportGeneratorBase.ReadType(report);
        return GetCategoryGuids(report, generatorType);
    }

    public static string[] GetCategoryGuids(
        IAdmObject report, ADM_REPORTGENERATORTYPE_ENUM generatorType)
    {
        // This works the same way as GetCategoryIDs but reads objectGuid instead of adm-ObjectID,
        // so the two methods return different identifiers for the same category.
        var categories = FindCategoriesOfObject(
            report, new[] { "objectGuid" }, generatorType);
        if (categories == null || categories.Length == 0)
        {
            return Array.Empty<string>();
        }

        var res = new Collection<string>();
        foreach (var category in categories)
        {
            if (category.ContainsProperty("objectGuid"))
            {
                var objIdBytes = (byte[])category.Properties["objectGuid"].Value;
                var objIdGuid = new Guid(objIdBytes);
                res.Add(objIdGuid.ToString("B"));
            }
        }
        return res.ToArray();
    }

    public static IAdmTop[] GetObjectsAssignedToCategory(
        IAdmObject category, ADM_REPORTCATEGORYASSIGNEETYPE_ENUM assigneeType)
    {
        if (category == null)
            throw new ArgumentNullException("category");

        // The assignee flags decide whether reports, overviews or both are searched. With the
        // report flag, proxy reports that extend a member report are returned too, even though
        // they are not direct members.
        var objects = FindObjectsOfCategory(
            category, assigneeType, new List<string>(["objectClass", "objectGuid"]));
        if (objects == null || objects.Length == 0)
            return Array.Empty<IAdmTop>();

        var context = category.ObjectInfo.ClientContext;
        var pipelined = category.Pipelined;
        var result = new Collection<IAdmTop>();
        foreach (var obj in objects)
        {
            // Every result is bound without checking its object type, so reports and overviews can
            // both appear in the array.
            var assignee = (IAdmTop)AdmObjectBinder.BindToObject(obj, context, pipelined);
            result.Add(assignee);
        }

        return result.ToArray();
    }

    public static string[] GetObjectIDsAssignedToCategory(
        IAdmObject category, ADM_REPORTCATEGORYASSIGNEETYPE_ENUM assigneeType)
    {
        if (category == null)
            throw new ArgumentNullException("category");

        var objects = FindObjectsOfCategory(
            category, assigneeType, new List<string>(["adm-ObjectID"]));
        if (objects == null || objects.Length == 0)
            return Array.Empty<string>();

        var result = new Collection<string>();
        foreach (var obj in objects)
        {
            // Results without adm-ObjectID are skipped, so the count of IDs can be lower than the
            // count of assigned objects.
            if (obj.ContainsProperty("adm-ObjectID"))
            {
                var objIdBytes = (byte[])obj.Properties["adm-ObjectID"].Value;
                var objIdGuid = new Guid(objIdBytes);
                result.Add(objIdGuid.ToString("B"));
            }
        }

        return result.ToArray();
    }

    public static string[] GetObjectGuidsAssignedToCategory(
        IAdmObject category, ADM_REPORTCATEGORYASSIGNEETYPE_ENUM assigneeType)
    {
        if (category == null)
            throw new ArgumentNullException("category");

        var objects = FindObjectsOfCategory(
            category, assigneeType, new List<string>(["objectGuid"]));
        if (objects == null || objects.Length == 0)
            return Array.Empty<string>();

        var result = new Collection<string>();
        foreach (var obj in objects)
        {
            if (obj.ContainsProperty("objectGuid"))
            {
                var objIdBytes = (byte[])obj.Properties["objectGuid"].Value;
                var objIdGuid = new Guid(objIdBytes);
                result.Add(objIdGuid.ToString("B"));
            }
        }

        return result.ToArray();
    }

    public static int GeCountOfObjectsAssignedToCategory(
        IAdmObject category, ADM_REPORTCATEGORYASSIGNEETYPE_ENUM assigneeType)
    {
        if (category == null)
            throw new ArgumentNullException("category");

        category = AdsiHelper.GetPipelined(category, false);

        // No properties are requested because only the number of results is used. That number
        // includes dependent proxy reports when the report flag is set.
        var objects = FindObjectsOfCategory(category, assigneeType, []);
        // A null search result counts as zero.
        return objects?.Length ?? 0;
    }

    public static AdmReportConfiguration LoadConfiguration(IAdmObject report)
    {
        // Construction and Load are separate steps; the configuration is returned only after Load
        // has read it from the same report.
        var result = new AdmReportConfiguration(report);
        result.Load(report);
        return result;
    }

    public static void SaveConfiguration(IAdmReportConfiguration config, IAdmObject report)
    {
        ExceptionHelper.ThrowIfNull(config, nameof(config));
        ExceptionHelper.ThrowIfNull(report, nameof(report));

        // Callers may pass any IAdmReportConfiguration, but saving goes through
        // IReportConfiguration.Save. Any other implementation is rejected with an
        // InvalidCastException whose message names the required interface.
        var config2 = config as IReportConfiguration;
        if (config2 == null)
            throw new InvalidCastException(String.Format(
                CultureInfo.CurrentCulture, ReportStrings.ErrorCantCastReportConfigTemplate,
                typeof(IReportConfiguration)));

        config2.Save(report);
    }

    public static IAdmReportCategory[] GetAllReportCategories(IAdmObject container)
    {
        if (container == null)
            throw new ArgumentNullException("container");

        var result = new Collection<IAdmReportCategory>();
        var context = container.ObjectInfo.ClientContext;
        var pipelined = container.Pipelined;

        // The search runs under the container's own path with the builder's default scope. It
        // loads color, enabled state and adm-ObjectID along with the identity attributes needed
        // for binding.
        var builder = DirectorySearcherBuilder.Default(context, pipelined, container.ObjectInfo.Path)
            .AddPropertiesToLoad("objectClass", "objectGuid",
                                 "adm-Color",
                                 "adm-Enabled",
                                 "adm-ObjectID");

        builder.Criteria(new Criteria().AddType("adm-ReportCategory"));
        var searcher = builder.Build();

        using (ISearchResultIterator iter = searcher.ExecuteSearch())
        {
            // FetchAll may return null, which gives an empty array. The iterator is disposed once
            // the results have been fetched and bound.
            AdmSearchResult[] searchRes = iter.FetchAll();
            if (searchRes != null)
            {
                foreach (var item in searchRes)
                {
                    var category = AdmObjectBinder.BindToObject(item, context, pipelined);
                    result.Add((IAdmReportCategory)category);
                }
            }
        }

        return result.ToArray();
    }

    public static int GetReportCategoryColor(IAdmObject category)
    {
        // The color is parsed as a number with the invariant culture: "255" gives 255, and a
        // missing or empty value gives -1. A non-numeric string makes Convert.ToInt32 throw
        // FormatException.
        string strColor = AdsiHelper.GetAttributeValue<string>(
            category, "adm-Color", String.Empty);
        if (!String.IsNullOrEmpty(strColor))
        {
            return Convert.ToInt32(strColor, System.Globalization.CultureInfo.InvariantCulture);
        }

        return -1;
    }

    public static IAdmReportOverviewItem[]? GetOverviewItems(
        IAdmObject overview, string propertyName, bool fixNotExistingReports)
    {
        if (overview == null)
            throw new ArgumentNullException("overview");

        // Each stored value is one serialized overview item. A missing attribute yields null
        // rather than an empty array, and callers must handle that.
        byte[][]? values = AdsiHelper.GetAttributeValues<byte[]>(overview, propertyName);
        if (values == null)
            return null;

        var result = ReportOverviewItems.CreateItems(
            overview.ObjectInfo.ClientContext, overview.Pipelined, values);
        if (fixNotExistingReports)
        {
            // A count mismatch means CreateItems produced a different number of items than stored
            // values, or null. In that case the attribute is rewritten from a fresh read through a
            // pipelined instance and committed at once with SetInfoEx, limited to this property.
            // The nested call passes false, so it cannot trigger another repair. The array
            // returned is still the one from the first read.
            if (result == null || (values.Length != result.Length))
            {
                IAdmObject overviewPipe = AdsiHelper.GetPipelined(overview, false);
                var existingItems = GetOverviewItems(overviewPipe, propertyName, false);
                SetOverviewItems(overviewPipe, propertyName, existingItems);
                ((IAdmTop)overviewPipe).SetInfoEx(new[] { propertyName });
            }
        }
        return result;
    }

    public static void SetOverviewItems(
        IAdmObject overview, string propertyName, IAdmReportOverviewItem[] items)
    {
        if (overview == null)
            throw new ArgumentNullException("overview");

        // A null or empty conversion clears the attribute instead of writing an empty value list.
        // Otherwise UPDATE replaces all existing values with the new set. Both calls only change
        // the property cache until the object is committed.
        byte[][]? values = ReportOverviewItems.ConvertToPropertyValues(items);
        if (values == null || values.Length == 0)
        {
            ((IADs)overview).PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR,
                                   propertyName, null);
        }
        else
        {
            ((IADs)overview).PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                                   propertyName, values);
        }
    }

    public static bool IsTimestampColumn(object? col)
    {
        if (col == null)
            return false;

        // A column counts as a timestamp when its resolved syntax type is Timestamp or
        // AccountExpires; a null column is never one.
        var syntax = GetColumnSyntax(col);
        return (syntax.Type == SyntaxType.Timestamp) || (syntax.Type == SyntaxType.AccountExpires);
    }

    public static Syntax GetColumnSyntax(object? col)
    {
        if (col == null)
            return Syntax.Unknown;

        // Syntax is resolved in this order: a custom column by its declared type, then a virtual
        // column by name, then a schema attribute by name. A name found in none of these gives
        // Syntax.Unknown.
        if (col is IAdmReportCustomColumn customCol)
        {
            var type = ConvertColumnTypeToSyntax(customCol.Type);
            return ServiceDirectorySchemaProvider.Schema.GetSyntax(type);
        }

        var attrName = col as string;
        if (VirtualColumns.Instance.IsVirtualColumn(attrName))
        {
            var column = VirtualColumns.Instance.GetColumn(attrName);
            return ServiceDirectorySchemaProvider.Schema.GetSyntax(column.Syntax);
        }

        if (!String.IsNullOrEmpty(attrName))
        {
            var attrType = ServiceDirectorySchemaProvider.Schema.TryGetAttributeType(attrName);
            if (attrType != null)
            {
                return attrType.Syntax;
            }
        }

        return Syntax.Unknown;
    }

    public static IComparer<IAdmSearchResult> CreateColumnComparer(object columnToSortBy)
    {
        if (columnToSortBy == null)
            throw new ArgumentNullException("columnToSortBy");

        // The comparer builds the column identifier and value information once, in its
        // constructor, and reuses them for every comparison.
        return new ColumnComparer(columnToSortBy);
    }

    public static SyntaxType ConvertColumnTypeToSyntax(ADM_REPORTCUSTOMCOLUMNTYPE_ENUM type)
    {
        // The TIMESTAMP column type maps to Int64, while DATETIME maps to Timestamp. Any type not
        // listed falls back to CaseExactString.
        return type switch
        {
            ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_TIMESTAMP
                => SyntaxType.Int64,

            ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_DATETIME
                => SyntaxType.Timestamp,

            ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_OCTETSTRING
                => SyntaxType.Binary,

            ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_BOOL
                => SyntaxType.Boolean,

            ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_ADOBJECT
                => SyntaxType.DN,

            ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_IA5STRING
                => SyntaxType.String,

            _ => SyntaxType.CaseExactString,
        };
    }

    public static void AddToEveryoneCategory(string path)
    {
        // The built-in category is looked up by its well-known ID. If it does not exist, the call
        // does nothing. Otherwise the category is bound without a client context, and the object
        // at path is added through the ADSI group interface.
        var categ = ReportQueries.FindCategoryById(
            WellKnownBuiltinConfigObjects.ReportCategoryIdForEveryone, false);
        if (categ == null)
            return;

        var binded = AdmObjectBinder.BindToObject(categ, null, false);
        var category = (IAdmReportCategory)binded;
        ((IADsGroup)category).Add(path);
    }

    public static void AddToSecuritySensitiveCategory(string path)
    {
        // This follows the same procedure as AddToEveryoneCategory, for the built-in
        // security-sensitive category.
        var categ = ReportQueries.FindCategoryById(
            WellKnownBuiltinConfigObjects.ReportCategoryIdSecuritySensitive, false);
        if (categ == null)
            return;

        var binded = AdmObjectBinder.BindToObject(categ, null, false);
        var category = (IAdmReportCategory)binded;
        ((IADsGroup)category).Add(path);
    }

    public static bool IsScheduledForCurrentUser(IAdmObject report)
    {
        if (report == null)
            throw new ArgumentNullException("report");

        // skip non-authorized clients
        var context = report.ObjectInfo.ClientContext;
        // A missing context, access token or user each returns false before any search runs.
        if (context == null)
            return false;

        var accessToken = context.AccessToken;
        if (accessToken == null)
            return false;

        var userObj = accessToken.GetUser();
        if (userObj == null)
            return false;

        // find all normal scheduled tasks
        var p = BackendInfo.GetContainerPath("ReportSchedule");
        // Only direct children of the report schedule container are searched, without pipelining,
        // for scheduled tasks whose adm-Enabled is not false. adm-ScheduledReports is loaded for
        // the per-task check.
        var searcher = DirectorySearcherBuilder.Default(
            report.ObjectInfo.ClientContext, false, p)
            .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
            .AddPropertiesToLoad("objectClass", "objectGuid",
                                 "adm-ScheduledReports")
            .Criteria(new Criteria(new Dictionary<string, CompoundCriteriaItem>
            {
                { "adm-ReportScheduledTask",
                    new CompoundCriteriaItem {
                        Items = {
                            new SimpleCriteriaItem {
                                Property = "adm-Enabled",
                                Operator = "ne",
                                Values = { false }
                            }
                        }
                    }
                }
            })).Build();

        // The report must implement IAdmReport, or this cast throws before any task is examined.
        var admReport = (IAdmReport)report;

        // Tasks are bound one at a time with the searcher's context. The loop returns true on the
        // first task that schedules this report for the user, so later tasks are not read.
        foreach (var task in searcher)
        {
            var obj = (IAdmReportScheduledTask)AdmObjectBinder.BindToObject(task,
                searcher.ClientContext, searcher.Pipelined);

            bool boundToUser = AdmReportScheduledTaskHelper.IsReportScheduledForUser(
                obj, admReport, userObj);
            if (boundToUser)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Searches for report categories the <see cref="IAdmReport"/> object
    /// is assigned to in one of the levels that affects controls visibility:
    /// in the object itself or in the proxy report object
    /// which actually executes the report data collection.
    /// </summary>
    /// <param name="obj">
    /// The object can be not pipelined; the function will create pipelined instance.
    /// </param>
    static AdmSearchResult[] FindCategoriesOfObject(
        IAdmObject obj, string[] propertiesToLoad,
        ADM_REPORTGENERATORTYPE_ENUM generatorType, HashSet<Guid>? setProcessedReports = null)
    {
        if (obj == null)
            throw new ArgumentNullException("obj");

        // All later reads and the category search use the pipelined instance.
        obj = AdsiHelper.GetPipelined(obj, false);

        // check if the object is proxy pointing to the referenced report
        // in this case we'll show parent of the referenced report
        if (obj is IAdmReport &&
            generatorType == ADM_REPORTGENERATORTYPE_ENUM.ADM_REPORTGENERATORTYPE_PROXY &&
            (AdmReportGeneratorProxy.ReadComponents(obj) &
             ADM_REPORTGENERATORPROXYCOMPONENT_ENUM.ADM_REPORTGENERATORPROXYCOMPONENT_ID) == 0)
        {
            // is linked to existing report
            string id = AdmReportGeneratorProxy.ReadBaseReportId(obj);
            // A linked proxy without a base report ID, or whose base report cannot be found,
            // belongs to no category and yields an empty array.
            if (String.IsNullOrEmpty(id))
                return [];

            var existingReport = ReportQueries.FindReportById(id, false);
            if (existingReport == null)
                return [];

            var pipeExisting = AdmObjectBinder.BindToObject(existingReport.AdsPath,
                                    obj.ObjectInfo.ClientContext, obj.Pipelined);

            // it's necessary to prevent probable infinite recursion
            if (setProcessedReports == null)
                setProcessedReports = new HashSet<Guid>();

            // The current GUID is recorded before the base is checked, so cycles end with an empty
            // array. For proxy A linked to B and B linked back to A, the set holds A, then B, and
            // when B's base A is checked it is already present. A report linked to itself returns
            // [] at once.
            setProcessedReports.Add(obj.ObjectInfo.ObjectGuid);
            if (setProcessedReports.Contains(pipeExisting.ObjectInfo.ObjectGuid))
                return [];

            // The base report's own generator type is read, so a chain of linked proxies is
            // followed until a report that is not a linked proxy is reached.
            var type = AdmReportGeneratorBase.ReadType(pipeExisting);

            return FindCategoriesOfObject(
                pipeExisting, propertiesToLoad, type, setProcessedReports);
        }

        // For a report that is not a linked proxy, an attribute-scoped query over its memberOf
        // values returns the category objects, loading only the requested properties.
        var searcher = DirectorySearcherBuilder.Default(obj.ObjectInfo.ClientContext,
            obj.Pipelined, obj.ObjectInfo.Path)
            .AttributeScope("memberOf")
            .AddPropertiesToLoad(propertiesToLoad)
            .Criteria(new Criteria().AddType("adm-ReportCategory")).Build();

        using ISearchResultIterator iterator = searcher.ExecuteSearch();
        // The using declaration disposes the iterator when the method returns, after FetchAll has
        // returned its results.
        return iterator.FetchAll();
    }

    private static AdmSearchResult[]? FindObjectsOfCategory(
        IAdmObject category, ADM_REPORTCATEGORYASSIGNEETYPE_ENUM assigneeType,
        List<string> propertiesToLoad)
    {
        if (category == null)
            throw new ArgumentNullException("category");

        category = AdsiHelper.GetPipelined(category, false);

        // A null list is treated as an empty one, so no extra properties are requested.
        if (propertiesToLoad == null)
            propertiesToLoad = [];

        // The search is scoped to the category's member attribute, so only listed members are
        // considered. The filter is set below from the assignee flags.
        var searcher = DirectorySearcherBuilder.Default(category.ObjectInfo.ClientContext,
            category.Pipelined, category.ObjectInfo.Path)
            .AttributeScope("member")
            .AddPropertiesToLoad([.. propertiesToLoad])
            .Build();

        bool hasReportsAsAssignees
            = ((assigneeType & ADM_REPORTCATEGORYASSIGNEETYPE_ENUM.ADM_REPORTCATEGORYASSIGNEETYPE_REPORT) != 0);
        // main object + BASE subobjects, also proxies pointing to these reports
        bool hasReportOverviewsAsAssignees
            = ((assigneeType & ADM_REPORTCATEGORYASSIGNEETYPE_ENUM.ADM_REPORTCATEGORYASSIGNEETYPE_OVERVIEW) != 0);

        string? reportCriteria = null;
        if (hasReportsAsAssignees)
        {
            reportCriteria = String.Format(CultureInfo.InvariantCulture,
                "(!(&({0}={1})(!({2}:1.2.840.113556.1.4.803:={3}))))",
                "adm-ReportGeneratorType",
                (int)ADM_REPORTGENERATORTYPE_ENUM.ADM_REPORTGENERATORTYPE_PROXY,
                "adm-ProxyReportComponents",
                (int)ADM_REPORTGENERATORPROXYCOMPONENT_ENUM.ADM_REPORTGENERATORPROXYCOMPONENT_ID);

            reportCriteria = String.Format(CultureInfo.InvariantCulture,
                            "(&({0}={1}){2})",
                            "objectCategory", "adm-Report", reportCriteria);
        }

        string? overviewCriteria = null;
        if (hasReportOverviewsAsAssignees)
        {
            overviewCriteria = String.Format(CultureInfo.InvariantCulture,
                            "({0}={1})",
                            "objectCategory", "adm-ReportOverview");
        }

        // With both flags the two filters are joined with OR. With neither flag, the method
        // returns an empty array without searching.
        if (!String.IsNullOrEmpty(reportCriteria) && !String.IsNullOrEmpty(overviewCriteria))
        {
            searcher.SearchParameters.Criteria = Criteria.CreateAdvanced(
                String.Format(CultureInfo.InvariantCulture, "(|{0}{1})", reportCriteria, overviewCriteria), "*");
        }
        else if (!String.IsNullOrEmpty(reportCriteria))
        {
            searcher.SearchParameters.Criteria = Criteria.CreateAdvanced(reportCriteria, "*");
        }
        else if (!String.IsNullOrEmpty(overviewCriteria))
        {
            searcher.SearchParameters.Criteria = Criteria.CreateAdvanced(overviewCriteria, "*");
        }
        else
        {
            return [];
        }

        AdmSearchResult[]? res;
        using (ISearchResultIterator iterator = searcher.ExecuteSearch())
        {
            res = iterator.FetchAll();
            // A null or empty result is returned unchanged, so callers must accept null as well as
            // an empty array.
            if (res == null || res.Length == 0)
                return res;
        }

        // With the report flag, every search result, overview results included, is kept and then
        // followed by the proxy reports that depend on it. addedReportDNs is shared across all of
        // them, so a proxy reached from two base reports is added once.
        if (hasReportsAsAssignees)
        {
            var resAll = new Collection<AdmSearchResult>();
            AdsPath? rootPath = null;
            var addedReportDNs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var item in res)
            {
                resAll.Add(item);
                string baseReportDN = item.AdsPath.DN;

                // track DN to prevent duplicates
                addedReportDNs.Add(baseReportDN);

                // The Reports container path is resolved on the first result and reused as the
                // search base for every dependent-report search.
                if (rootPath == null)
                {
                    // search all reports
                    rootPath = BackendInfo.GetContainerPath("Reports");
                }

                AddCategoriesOfDependentReports(baseReportDN, propertiesToLoad,
                    category.ObjectInfo.ClientContext, category.Pipelined,
                    rootPath, addedReportDNs, resAll);
            }

            return resAll.ToArray();
        }

        return res;
    }

    /// <summary>
    /// Searches for all reports that depends on the specified report (proxy reports which use and
    /// extend the specified base report) and adds them into the specified collection
    /// with all their categories.
    /// </summary>
    private static void AddCategoriesOfDependentReports(
        string baseReportDN, List<string> propertiesToLoad, ClientContext? clientContext,
        bool pipelined, AdsPath searchBase, HashSet<string> addedReportDNs,
        Collection<AdmSearchResult> result)
    {
        ExceptionHelper.ThrowIfNull(searchBase, nameof(searchBase));
        ExceptionHelper.ThrowIfNull(addedReportDNs, nameof(addedReportDNs));
        ExceptionHelper.ThrowIfNull(result, nameof(result));

        // An empty DN ends this branch. The base report is then rebound by DN on the backend
        // server, with no client context, only to read adm-ObjectID.
        if (String.IsNullOrEmpty(baseReportDN))
            return;

        // find object id
        var baseReportObj = AdmObjectBinder.BindToObject(
            new AdsPath(BackendInfo.Instance.Server, baseReportDN), null, false, "adm-ObjectID");
        if (baseReportObj == null)
            return;

        // The base report's adm-ObjectID is hex-escaped into the filter. The filter selects proxy
        // reports that lack the ID component and whose adm-BaseReportID equals that value.
        byte[]? baseReportGuid = AdsiHelper.GetAttributeValue<byte[]>(
            baseReportObj, "adm-ObjectID", null);

        // report dependent on the current base report
        var searchForDependentReports = String.Format(CultureInfo.InvariantCulture,
                        "(&({0}={1})({2}={3})(!({4}:1.2.840.113556.1.4.803:={5}))({6}={7}))",
                        "objectCategory", "adm-Report",
                        "adm-ReportGeneratorType",
                        (int)ADM_REPORTGENERATORTYPE_ENUM.ADM_REPORTGENERATORTYPE_PROXY,
                        "adm-ProxyReportComponents",
                        (int)ADM_REPORTGENERATORPROXYCOMPONENT_ENUM.ADM_REPORTGENERATORPROXYCOMPONENT_ID,
                        "adm-BaseReportID",
                        Transform.ToRfc2254HexString(baseReportGuid));
        // Dependent reports are searched with the caller's context, pipelined flag and property
        // list, so they can be merged with the main results.
        var relatedSearcher = DirectorySearcherBuilder.Default(clientContext,
            pipelined, searchBase)
            .AddPropertiesToLoad([.. propertiesToLoad])
            .Criteria(Criteria.CreateAdvanced(searchForDependentReports, "*"))
            .Build();

        using ISearchResultIterator iterator = relatedSearcher.ExecuteSearch();
        var res = iterator.FetchAll();

        foreach (var relatedReport in res)
        {
            string reportDN = relatedReport.AdsPath.DN;
            // The DN set both prevents duplicates and bounds the recursion. For a chain where B
            // extends A and C extends B, processing A adds B, and processing B adds C. A proxy
            // already seen is neither added nor searched again.
            if (!addedReportDNs.Contains(reportDN))
            {
                addedReportDNs.Add(reportDN);
                result.Add(relatedReport);

                // recursively process related reports because
                // the related report may be the base report for another proxy reports
                AddCategoriesOfDependentReports(reportDN, propertiesToLoad,
                    clientContext, pipelined, searchBase, addedReportDNs, result);
            }
        }
    }


    /// <summary>
    /// Orders search results by the first value of one column, placing results without a value
    /// after those that have one.
    /// </summary>
    private class ColumnComparer : IComparer<IAdmSearchResult>
    {
        private readonly string columnId;
        private readonly ColumnInfo columnInfo;

        public ColumnComparer(object sortByColumn)
        {
            if (sortByColumn == null)
                throw new ArgumentNullException("sortByColumn");

            columnInfo = new(sortByColumn, ServiceDirectorySchemaProvider.Schema);
            columnId = ReportUtils.GetColumnStringIdentifier(sortByColumn)!;
        }

        public int Compare(IAdmSearchResult? x, IAdmSearchResult? y)
        {
            // Null results sort after non-null ones. For example, x null with y set returns 1, so
            // x goes later; two nulls compare equal.
            if (x == null)
                return y == null ? 0 : 1;
            else if (y == null)
                return -1;

            object? xValue = null;
            object? yValue = null;

            // Only the first value of a multi-valued property is compared. A missing property or
            // an empty value list counts as no value.
            if (x.ContainsProperty(columnId))
            {
                object?[] values = (object?[])x.GetPropertyByName(columnId).Values;
                if (!values.IsNullOrEmpty())
                {
                    xValue = values[0];
                }
            }

            if (y.ContainsProperty(columnId))
            {
                object?[] values = (object?[])y.GetPropertyByName(columnId).Values;
                if (!values.IsNullOrEmpty())
                {
                    yValue = values[0];
                }
            }

            // Results with no value sort after those with a value, just as null results do; two
            // missing values compare equal.
            if (xValue == null)
                return yValue != null ? 1 : 0;

            if (yValue == null)
                return -1;

            // Two present values are compared by the column value processor, using the column
            // information built once in the constructor.
            return ColumnValueProcessor.CompareValues(columnInfo, xValue, yValue,
                ServiceContext.Instance);
        }
    }

}
