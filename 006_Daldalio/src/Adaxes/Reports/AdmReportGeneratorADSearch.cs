namespace Daldalio.Adaxes.Reports
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Xml;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Adsi.Exceptions;
    using Daldalio.Adaxes.Adsi.ListItems;
    using Daldalio.Adaxes.Adsi.Resources;
    using Daldalio.Adaxes.Adsi.Search;
    using Daldalio.Adaxes.Adsi.Utils;
    using Daldalio.Adaxes.BusinessRules;
    using Daldalio.Adaxes.CommandPipeline;
    using Daldalio.Adaxes.CommandPipeline.Actions;
    using Daldalio.Adaxes.Interop;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
    using Daldalio.Adaxes.Interop.Adsi.Cache;
    using Daldalio.Adaxes.Interop.Adsi.ListItems;
    using Daldalio.Adaxes.Interop.Adsi.Reports;
    using Daldalio.Adaxes.Interop.Adsi.Utils;
    using Daldalio.Adaxes.Resources;
    using Strings = Daldalio.Adaxes.Resources.Strings;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Utils.ValueReferences;

    /// <summary>
    /// Implements an ADSearch-based report generator.
    /// </summary>
    [ComVisible(true)]
    public class AdmReportGeneratorADSearch
        : AdmReportGeneratorBase,
          IAdmReportGeneratorADSearch,
          IAdmReportGenerator
    {
        /// <summary>
        /// The current serialization version.
        /// </summary>
        private const string CurrentXmlVersion = "1.0";
        /// <summary>
        /// Element and attribute names shared by Serialize and Deserialize. Changing one without
        /// the other makes stored XML unreadable. XmlElementIncludeConditions is also reused as the
        /// parameter name in ConditionChecker's ArgumentNullException.
        /// </summary>
        private const string XmlElementFilter = "filter";
        private const string XmlElementIncludeConditions = "conditions";
        private const string XmlAttributeSearchInDeleted = "searchInDeleted";
        private const string XmlAttributeConditionsExclude = "exclude";
        private const string XmlAttributeConditionsLogicalOperator = "logicalOperator";

        /// <summary>
        /// The filter.
        /// </summary>
        private string searchFilter = String.Empty;

        /// <summary>
        /// Determines whether to include deleted objects in the report or not.
        /// </summary>
        private bool searchInDeletedObjects;

        /// <summary>
        /// Object selection conditions that are used after ADSearch.
        /// </summary>
        private IAdmReportIncludeObjectConditions includeConditions;

        /// <summary>
        /// Initializes a new instance of the AdmReportGeneratorADSearch class.
        /// </summary>
        /// <param name="configuration">The report configuration storing information
        /// on the report.</param>
        public AdmReportGeneratorADSearch(AdmReportConfiguration configuration)
            : base(configuration)
        {
        }

        #region AdmReportGeneratorBase overrides

        /// <summary>
        /// Resets object properties.
        /// </summary>
        protected override void Reset()
        {
            // Returns all three generator-specific fields to their defaults. With
            // includeConditions null, Serialize skips the conditions element, GenerateCore builds
            // no ConditionChecker, and the next read of IncludeConditions creates a fresh empty
            // object.
            this.searchFilter = string.Empty;
            this.searchInDeletedObjects = false;
            this.includeConditions = null;
        }

        /// <summary>
        /// Serializes specific properties of the report to XML.
        /// </summary>
        /// <param name="report">The report to serialize.</param>
        /// <param name="writer">XmlWriter instance to be used for XML generation.</param>
        /// <returns>Additional serialization modifications.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "4", Justification = "Data is passed as XmlWriter")]
        protected override AdditionalSerializationModifications Serialize(IAdmObject report, XmlWriter writer)
        {
            #region Argument validation

            if (report == null)
            {
                throw new ArgumentNullException("report");
            }

            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            #endregion Argument validation

            // Both attributes must be written before WriteElementString, because XmlWriter rejects
            // attributes once the current element has child content. Deserialize reads them in
            // this same order: version and searchInDeleted first, then the filter element.
            XmlSerializationHelper.WriteVersionAttribute(writer, CurrentXmlVersion);
            XmlSerializationHelper.WriteBoolAttribute(writer, XmlAttributeSearchInDeleted, null, this.SearchInDeletedObjects);
            writer.WriteElementString(XmlElementFilter, this.LdapSearchFilter);

            // Checks the field rather than the property so that serializing does not create an
            // empty conditions object through the lazy getter. Only the header values go into XML;
            // the condition sets themselves are stored as directory objects below.
            if (this.includeConditions != null)
            {
                writer.WriteStartElement(XmlElementIncludeConditions);
                XmlSerializationHelper.WriteBoolAttribute(
                    writer,
                    XmlAttributeConditionsExclude,
                    null,
                    this.IncludeConditions.Exclude);

                // The operator is stored as its integer value; Deserialize rejects integers that
                // are not defined in ADM_LOGICALOPERATION_ENUM.
                XmlSerializationHelper.WriteIntAttribute(
                    writer,
                    XmlAttributeConditionsLogicalOperator,
                    null,
                    (int)this.IncludeConditions.ConditionSetLogicalOperator);

                writer.WriteEndElement();
            }

            // Every existing condition-set child of the report is queued for deletion so that the
            // newly created sets replace them instead of piling up. Because throwOnFail is false,
            // a COMException while fetching them yields an empty list rather than an exception.
            AdditionalSerializationModifications result = new AdditionalSerializationModifications();
            result.ObjectsToBeDeleted.AddRange(FindConditionSets(report, false));

            // order numbers the sets 0, 1, 2 and so on in array order. Deserialize sorts by
            // adm-CollectionItemOrder ascending, so for example three sets come back in their
            // original positions.
            var conditionSetPaths = new List<string>();
            int order = 0;
            if (this.includeConditions != null && this.includeConditions.Conditions != null)
            {
                IADsContainer reportTyped = (IADsContainer)report;
                foreach (IAdmConditionSet conditionSet in this.includeConditions.Conditions)
                {
                    // Each condition set becomes a new child container of the report with a
                    // generated RDN. Its logical operator is set and committed with SetInfo before
                    // the object class and order are edited through the non-pipelined view.
                    IAdmBusinessRuleConditionedActions serSet =
                        (IAdmBusinessRuleConditionedActions)reportTyped.Create(
                            "adm-ConditionedActionsContainer",
                            AdsiHelper.GenerateRdn("adm-ConditionedActionsContainer"));
                    serSet.ConditionsLogicalOperation = conditionSet.LogicalOperator;
                    ((IADs)serSet).SetInfo();

                    IAdmObject serSetObj = (IAdmObject)serSet;
                    IADs serSetADsi = (IADs)serSetObj.AsNonPipelined();

                    // Appends adm-CollectionItem to the existing object classes so that the object
                    // can carry adm-CollectionItemOrder. For example, if GetEx returns three
                    // values, the new array holds four, with adm-CollectionItem at index 3; the
                    // order is then set and committed.
                    var objectClass = (object[])serSetADsi.GetEx("objectClass");
                    var newObjectClass = new object[objectClass.Length + 1];
                    objectClass.CopyTo(newObjectClass, 0);
                    newObjectClass[newObjectClass.Length - 1] = "adm-CollectionItem";
                    serSetADsi.Put("objectClass", newObjectClass);
                    serSetADsi.Put("adm-CollectionItemOrder", order++);
                    serSetADsi.SetInfo();

                    // The created container is reported to the caller through the result, and its
                    // DN is kept for the report's adm-Conditions attribute in the same order as
                    // the sets.
                    result.CreatedObjects.Add(serSetObj);
                    conditionSetPaths.Add(serSetObj.ObjectInfo.DN.ToString());

                    // For each condition, the object class comes from ConditionFactory; the object
                    // is created in the set's Conditions collection, filled through SetCondition,
                    // committed, and only then added to the collection.
                    foreach (IAdmCondition condition in conditionSet.Conditions)
                    {
                        IAdmBusinessRuleCondition serCond =
                            (IAdmBusinessRuleCondition)serSet.Conditions.CreateEx(
                                ConditionFactory.GetConditionObjectClass(condition));
                        serCond.SetCondition(condition);
                        ((IADs)serCond).SetInfo();
                        serSet.Conditions.Add((IAdmTop)serCond);
                    }
                }
            }

            // With no condition sets, adm-Conditions is cleared on the report; otherwise it is
            // replaced with the DNs of the new containers. Deserialize later queries through this
            // attribute to find the sets.
            if (conditionSetPaths.Count == 0)
            {
                ((IADs)report).PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, "adm-Conditions", null);
            }
            else
            {
                ((IADs)report).PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, "adm-Conditions", conditionSetPaths.ToArray());
            }

            return result;
        }

        /// <summary>
        /// Restores specific properties of the report from XML.
        /// </summary>
        /// <param name="report">The report to deserialize.</param>
        /// <param name="reader">XmlReader instance to be used for XML parsing.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Data is passed as XmlReader")]
        protected override void Deserialize(IAdmObject report, XmlReader reader)
        {
            #region Argument validation

            if (report == null)
            {
                throw new ArgumentNullException("report");
            }

            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            #endregion Argument validation

            // Reads the deleted-objects flag from the current element, then moves to the filter
            // element and reads its text. ReadElementString leaves the reader on the node after
            // the filter.
            this.SearchInDeletedObjects = XmlSerializationHelper.ReadBoolAttribute(reader, XmlAttributeSearchInDeleted, null, true);

            reader.ReadToFollowing(XmlElementFilter);
            this.LdapSearchFilter = reader.ReadElementString(XmlElementFilter);

            // After reading the filter, the reader may already be positioned on the conditions
            // element. Calling ReadToFollowing there would move past it to a later match or to the
            // end, so it is called only when the name differs.
            if (!string.Equals(reader.Name, XmlElementIncludeConditions, StringComparison.OrdinalIgnoreCase))
            {
                reader.ReadToFollowing(XmlElementIncludeConditions);
            }

            // Reading IncludeConditions creates the object if Reset left the field null, so
            // Exclude and the operator can be assigned directly. When the element is absent, the
            // conditions are set to null, which turns off post-search filtering.
            if (string.Equals(reader.Name, XmlElementIncludeConditions, StringComparison.OrdinalIgnoreCase))
            {
                this.IncludeConditions.Exclude = XmlSerializationHelper.ReadBoolAttribute(
                    reader,
                    XmlAttributeConditionsExclude,
                    null,
                    true);

                int logicalOp = XmlSerializationHelper.ReadIntAttribute(
                    reader,
                    XmlAttributeConditionsLogicalOperator,
                    null,
                    true);

                // Throws for integers that are not defined in the enum before the value is cast
                // and stored.
                ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_LOGICALOPERATION_ENUM), logicalOp);
                this.IncludeConditions.ConditionSetLogicalOperator = (ADM_LOGICALOPERATION_ENUM)logicalOp;
                // Moves the reader past the conditions element, which carries only attributes.
                reader.Read();
            }
            else
            {
                this.IncludeConditions = null;
            }

            // The condition sets are rebuilt from the directory, not from XML. A base-scope
            // attribute-scoped query over adm-Conditions returns the objects whose DNs the report
            // lists, sorted by adm-CollectionItemOrder, so the rebuilt array keeps the order
            // Serialize gave it.
            if (this.includeConditions != null)
            {
                var serConditionSets = new List<IAdmConditionSet>();

                var finder = new DirectorySearcher(report.ObjectInfo.ClientContext, false);
                finder.SearchParameters.AttributeScopeQuery = "adm-Conditions";
                finder.SearchParameters.BaseObjectPath = report.ObjectInfo.Path;
                finder.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_BASE;
                finder.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
                finder.SearchParameters.Filter = "(objectClass=*)";
                finder.SearchParameters.Sort = new AdmSortOption("adm-CollectionItemOrder", AdmSortDirection.Ascending);

                try
                {
                    using (IEnumerator<IAdmTop> iter = new SearchResultEnumerator(finder, this.Config.ClientContext, this.Config.Pipelined))
                    {
                        while (iter.MoveNext())
                        {
                            // Each result is treated as a conditioned-actions container. Its
                            // logical operator and the conditions returned by GetCondition are
                            // copied into a new AdmConditionSet in the order the collection
                            // enumerates them.
                            var serCondSet = (IAdmBusinessRuleConditionedActions)iter.Current;

                            var conditionSet = new AdmConditionSet(this.Config.ClientContext, this.Config.Pipelined);
                            conditionSet.LogicalOperator = serCondSet.ConditionsLogicalOperation;
                            var conditions = new List<IAdmCondition>();
                            foreach (var iCond in serCondSet.Conditions)
                            {
                                var serCondition = (IAdmBusinessRuleCondition)iCond;
                                conditions.Add(serCondition.GetCondition());
                            }

                            conditionSet.Conditions = conditions.ToArray();
                            serConditionSets.Add(conditionSet);
                        }
                    }
                }
                catch (COMException e)
                {
                    // Only a COMException carrying the HRESULT built from Win32 code 8240 is
                    // swallowed; any other error propagates. When it is swallowed, the sets read
                    // before the error are kept, and the list may be empty.
                    if (e.ErrorCode != ComHresult.FromWin32(8240))
                    {
                        throw;
                    }
                }

                // An empty list becomes null. GenerateCore and ConditionChecker treat null
                // Conditions as having no condition sets, so no ConditionChecker is built.
                this.includeConditions.Conditions =
                    serConditionSets.Count == 0 ? null : serConditionSets.ToArray();
            }
        }

        /// <summary>
        /// Implements the generation algorithm.
        /// </summary>
        /// <param name="arguments">Arguments used during the generation.</param>
        /// <returns>The generated results.</returns>
        /// <exception cref="DirectoryComException">The report scope is not specified.</exception>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Returned value")]
        [SuppressMessage("Microsoft.Design", "CA1031: CatchGenericExceptionsIssue", Justification = "Exception is passed to the ListItems object")]
        protected internal override IAdmListItems GenerateCore(IAdmReportArguments arguments)
        {
            #region Argument validation

            if (arguments == null)
            {
                throw new ArgumentNullException("arguments");
            }

            #endregion Argument validation

            // Collects warnings from three sources: the arguments, the include conditions and the
            // filter. They are written to the result's generation log before the background thread
            // starts.
            var resolveWarnings = new List<string>();
            string[] warnings;
            // From here on, resolvedArgs is used for the scope, the searcher and the filter
            // context.
            IAdmReportArguments resolvedArgs = arguments.ResolveValueReferences(out warnings);
            if (warnings != null && warnings.Length > 0)
            {
                resolveWarnings.AddRange(warnings);
            }

            // Value references in the include conditions are resolved against the resolved
            // arguments. The returned object, not the stored field, drives the property loading
            // and the ConditionChecker below.
            IAdmReportIncludeObjectConditions conditions = AdmReportIncludeObjectConditions.ResolveValueReferences(this.includeConditions, resolvedArgs, out warnings);
            if (warnings != null)
            {
                resolveWarnings.AddRange(warnings);
            }

            // The filter is resolved only when it is non-empty, contains a value-reference
            // delimiter and the arguments have a recipient; otherwise it is used exactly as
            // stored. This is the same test ResolveValueReferencesInFilter applies.
            string resolvedFilter = this.searchFilter;
            if (!string.IsNullOrEmpty(resolvedFilter) &&
                ValueReferenceExpression.ContainsValueReferencesDelimiter(resolvedFilter) &&
                resolvedArgs.Recipient != null)
            {
                var resolveCtx = new ResolveReportValueReferenceContext(resolvedArgs, ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR);
                var helper = new ValueReferencesHelper(
                    Strings.ErrorInvalidReferenceInFilterTemplate,
                    Strings.ErrorInvalidReferencesInFilterTemplate,
                    Strings.ErrorEmptyFilterAfterResolvingReferencesTemplate);
                resolvedFilter = helper.ResolveValueReference(resolvedFilter, resolveCtx);
                if (helper.Warnings != null && helper.Warnings.Length > 0)
                {
                    resolveWarnings.AddRange(helper.Warnings);
                }
            }

            // A report cannot run without a scope. A missing scope fails with
            // DirectoryComException carrying the fixed HRESULT shown, before any search is built.
            if (resolvedArgs.Scope == null)
            {
                throw new DirectoryComException(ReportStrings.ErrorScopeNotSpecified, unchecked((int)0x80005008));
            }

            // The scope must implement IReportScope because it is the scope that creates the
            // searcher; any other type causes an InvalidCastException naming IReportScope.
            var scope = resolvedArgs.Scope as IReportScope;
            if (scope == null)
            {
                throw new InvalidCastException(
                    string.Format(CultureInfo.CurrentCulture, ReportStrings.ErrorCantCastReportScopeTemplate, typeof(IReportScope)));
            }

            DirectorySearcher searcher = scope.CreateSearcher(resolvedArgs, true);
            // Deleted objects are included in the search only when SearchInDeletedObjects is set.
            searcher.Tombstone = this.SearchInDeletedObjects;

            // When chart data is preloaded, the properties that chart building needs are added to
            // the search so that every result already carries them.
            if (arguments.PreloadDataForChart)
            {
                string[] chartProperties = this.GetPropertiesForChartBuilding();
                if (chartProperties != null && chartProperties.Length > 0)
                {
                    searcher.SearchParameters.PropertiesToLoad.AddRange(chartProperties);
                }
            }

            // The resolved filter is appended to the searcher the scope produced; an empty filter
            // leaves the scope's search as it is.
            if (!string.IsNullOrEmpty(resolvedFilter))
            {
                searcher.AppendFilter(resolvedFilter);
            }

            // ReportCondition sets UsePropertyCacheOnly, so conditions read values only from what
            // the search loaded. Adding each IAdmCondition2's InvolvedProperties here makes those
            // values present on every result; null sets and conditions that are not IAdmCondition2
            // add nothing.
            if (conditions != null && conditions.Conditions != null)
            {
                foreach (IAdmConditionSet conditionSet in conditions.Conditions)
                {
                    if (conditionSet != null)
                    {
                        foreach (IAdmCondition condition in conditionSet.Conditions)
                        {
                            var condition2 = condition as IAdmCondition2;
                            if (condition2 != null)
                            {
                                string[] involvedPorperties = condition2.InvolvedProperties;

                                if (involvedPorperties != null)
                                {
                                    searcher.SearchParameters.PropertiesToLoad.AddRange(involvedPorperties);
                                }
                            }
                        }
                    }
                }
            }

            // A checker is built only when at least one condition set exists; otherwise it is null
            // and ThreadProc adds every search result without testing it.
            ConditionChecker conditionChecker = conditions != null && conditions.Conditions != null && conditions.Conditions.Length > 0 ?
                new ConditionChecker(conditions, this.Config.ClientContext, arguments) :
                null;
            // The result collection exists as soon as the thread object is constructed. The
            // warnings go into its log before Start, so they come before any entries the
            // background thread writes.
            var thread = new GenerateReportThread(resolvedArgs, searcher, conditionChecker, this.Config.ClientContext, true);
            IAdmListItems result = thread.Results;

            if (resolveWarnings.Count > 0)
            {
                AddWarningsToExecutionLog(result.GenerationLog, resolveWarnings.ToArray());
            }

            // Returns while the background thread is still filling the list. The thread sets
            // Completed when it ends and sets Exception if generation fails.
            thread.Start();

            return result;
        }

        #endregion AdmReportGeneratorBase overrides

        #region IAdmReportGeneratorADSearch Members

        /// <summary>
        /// Gets report type.
        /// </summary>
        /// <value>Report type (in this case ADM_REPORTGENERATOR_ADSSEARCH).</value>
        public override ADM_REPORTGENERATORTYPE_ENUM Type
        {
            get
            {
                return ADM_REPORTGENERATORTYPE_ENUM.ADM_REPORTGENERATORTYPE_SEARCH;
            }
        }

        /// <summary>
        /// Gets or sets the LDAP search filter.
        /// </summary>
        public string LdapSearchFilter
        {
            get
            {
                return this.searchFilter;
            }

            set
            {
                this.searchFilter = value;
            }
        }

        /// <summary>
        /// Determines whether to include deleted objects in the report or not.
        /// </summary>
        /// <value>bool</value>
        public bool SearchInDeletedObjects
        {
            get
            {
                return this.searchInDeletedObjects;
            }

            set
            {
                this.searchInDeletedObjects = value;
            }
        }

        /// <summary>
        /// Object selection conditions that are used after ADSearch.
        /// </summary>
        /// <value>IAdmReportIncludeObjectConditions</value>
        public IAdmReportIncludeObjectConditions IncludeConditions
        {
            // Lazily creates an empty conditions object, so this getter never returns null. Code
            // that must tell "no conditions" apart, such as Serialize and GenerateCore, reads the
            // field instead.
            get
            {
                if (this.includeConditions == null)
                {
                    this.includeConditions = new AdmReportIncludeObjectConditions(this.Config.ClientContext, this.Config.Pipelined);
                }

                return this.includeConditions;
            }

            set
            {
                this.includeConditions = value;
            }
        }

        /// <summary>
        /// Resolves value references in report LDAP search filter.
        /// </summary>
        /// <param name="argumentsArg">The arguments of report search.</param>
        /// <param name="filterArg">Report LDAP search filter to resolve.</param>
        /// <param name="warningsArg">Warnings produced as the result of the operation.</param>
        /// <returns>Resolved report LDAP search filter.</returns>
        public string ResolveValueReferencesInFilter(
                IAdmReportArguments argumentsArg,
                string filterArg,
                out string[] warningsArg)
        {
            // Assigned first so that the early return below leaves warnings null.
            warningsArg = null;

            #region Argument validation

            if (argumentsArg == null)
            {
                throw new ArgumentNullException("argumentsArg");
            }

            #endregion Argument validation

            // Returns the input unchanged when it is null or empty, contains no value-reference
            // delimiter, or the arguments have no recipient; nothing is resolved in those cases.
            if (string.IsNullOrEmpty(filterArg) ||
                !ValueReferenceExpression.ContainsValueReferencesDelimiter(filterArg) ||
                argumentsArg.Recipient == null)
            {
                return filterArg;
            }

            var resolveCtx = new ResolveReportValueReferenceContext(
                                argumentsArg,
                                ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR);
            var helper = new ValueReferencesHelper(
                                Strings.ErrorInvalidReferenceInFilterTemplate,
                                Strings.ErrorInvalidReferencesInFilterTemplate,
                                Strings.ErrorEmptyFilterAfterResolvingReferencesTemplate);
            string result = helper.ResolveValueReference(filterArg, resolveCtx);
            // Warnings are passed out only when the helper produced at least one; otherwise the
            // out value stays null.
            if (helper.Warnings != null && helper.Warnings.Length != 0)
            {
                warningsArg = helper.Warnings;
            }

            return result;
        }

        #endregion IAdmReportGeneratorADSearch Members

        /// <summary>
        /// Cleans the additional (for ADSearch report generator) AD objects.
        /// </summary>
        /// <param name="report">The report data.</param>
        [SuppressMessage("Microsoft.Design", "CA1031: CatchGenericExceptionsIssue", Justification = "Clean-up errors are ignored")]
        protected internal static void CleanupReportObject(IAdmObject report)
        {
            #region Argument validation

            // Deletes every condition-set container under the report together with its subtree.
            // Each deletion error is ignored on its own, so one failure does not stop the rest.
            if (report == null)
            {
                throw new ArgumentNullException("report");
            }

            #endregion Argument validation

            foreach (IAdmObject conditionSet in FindConditionSets(report, false))
            {
                try
                {
                    ((IADsDeleteOps)conditionSet).DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
                }
                catch (Exception)
                {
                    // ignore
                }
            }
        }

        /// <summary>
        /// Finds the condition sets.
        /// </summary>
        /// <param name="baseObject">The base object (should be an report object). Can not be  null.</param>
        /// <param name="throwOnFail">if set to <c>true</c> exceptions are rethrown otherwise there are ignored.</param>
        /// <returns>Found condition sets. The result is never null.</returns>
        private static IEnumerable<IAdmObject> FindConditionSets(IAdmObject baseObject, bool throwOnFail)
        {
            // Searches one level below baseObject for objects of category
            // adm-ConditionedActionsContainer, without chasing referrals, and binds all matches at
            // once. Both callers in this class pass throwOnFail as false.
            if (baseObject == null)
            {
                throw new ArgumentNullException("baseObject");
            }

            var finder = new DirectorySearcher(baseObject.ObjectInfo.ClientContext, false);
            finder.SearchParameters.BaseObjectPath = baseObject.ObjectInfo.Path;
            finder.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;
            finder.SearchParameters.Filter = string.Format(
                CultureInfo.InvariantCulture,
                "(objectCategory={0})",
                "adm-ConditionedActionsContainer");
            finder.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;

            using (ISearchResultIterator iter = finder.ExecuteSearch())
            {
                try
                {
                    // FetchAll returns every match in one call; a null result falls through to the
                    // empty list. Only a COMException raised inside this try is governed by
                    // throwOnFail; errors from ExecuteSearch itself are not caught here.
                    AdmSearchResult[] items = ((IAdmSearchResultIterator)iter).FetchAll();
                    if (items != null)
                    {
                        var conditionSetsPaths = new Collection<AdsPath>();
                        foreach (AdmSearchResult conditionSet in items)
                        {
                            conditionSetsPaths.Add(conditionSet.AdsPath);
                        }

                        return AdmObjectBinder.BindToObjects(conditionSetsPaths, baseObject.ObjectInfo.ClientContext, false, null);
                    }
                }
                catch (COMException)
                {
                    if (throwOnFail)
                    {
                        throw;
                    }
                }
            }

            // Keeps the stated contract of never returning null, whether nothing was found or an
            // error was swallowed.
            return new List<IAdmObject>();
        }

        /// <summary>
        /// Generates the report in the separate thread.
        /// </summary>
        private class GenerateReportThread
        {
            /// <summary>
            /// The search results will be loaded by chunks.
            /// This parameter defines a size of the chunk.
            /// </summary>
            private const int PageSize = 100;

            /// <summary>
            /// The thread where the search will be performed.
            /// </summary>
            private readonly Thread thread;

            /// <summary>
            /// Generated results.
            /// </summary>
            private readonly AdmListItems result;

            /// <summary>
            /// The searcher.
            /// </summary>
            private DirectorySearcher searcher;

            /// <summary>
            /// The condition checker.
            /// </summary>
            private ConditionChecker conditionChecker;

            /// <summary>
            /// Initializes a new instance of the GenerateReportThread class.
            /// </summary>
            /// <param name="args">Report arguments.</param>
            /// <param name="searcher">Report directory searcher.</param>
            /// <param name="conditionChecker">The condition checker.</param>
            /// <param name="clientContext">Client context to use for communication.</param>
            /// <param name="pipelined">Value indicating whether resulting items are to be presented in a
            /// pipelined format or not (see Access class description for details).</param>
            public GenerateReportThread(IAdmReportArguments args, DirectorySearcher searcher, ConditionChecker conditionChecker, ClientContext clientContext, bool pipelined)
            {
                if (searcher == null)
                {
                    throw new ArgumentNullException("searcher");
                }

                // The result is created in the constructor so that the caller can read Results and
                // add log entries before the thread runs.
                this.result = new AdmListItems(clientContext, pipelined, args);
                this.searcher = searcher;
                this.conditionChecker = conditionChecker;

                // A background thread does not keep the process alive if generation is still
                // running when the foreground threads exit.
                this.thread = new Thread(this.ThreadProc);
                this.thread.IsBackground = true;
                this.thread.Priority = ThreadPriority.Normal;
            }

            /// <summary>
            /// Gets the report results.
            /// </summary>
            /// <value>Report results.</value>
            [SuppressMessage("Microsoft.Design", "CA1020:AvoidNamespacesWithFewTypes", Justification = "Nested util class")]
            public AdmListItems Results
            {
                get
                {
                    return this.result;
                }
            }

            /// <summary>
            /// Starts generation of report.
            /// </summary>
            public void Start()
            {
                // A second Start while the thread is still running does nothing.
                if (this.thread.IsAlive)
                {
                    // thread is already started
                    return;
                }

                this.thread.Start();
            }

            /// <summary>
            /// Thread processing function.
            /// </summary>
            [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Exception is passed to the other thread.")]
            private void ThreadProc()
            {
                try
                {
                    // Results arrive in pages of PageSize items. The list of requested properties
                    // is captured before the search so that missing values can be filled on each
                    // result.
                    this.searcher.PageSize = PageSize;
                    string[] reqProperties = this.searcher.GetPropertiesToLoad();
                    using (IAdmSearchResultIterator iter = this.searcher.ExecuteSearch())
                    {
                        // Polling loop. It stops when the user aborts, and stops when MoveNext
                        // returns false and the search reports completion. When MoveNext returns
                        // false but the search is still running, it sleeps one millisecond and
                        // tries again.
                        while (true)
                        {
                            if (this.result.Aborted)
                            {
                                // User clicked on STOP => the results are truncated.
                                break;
                            }

                            if (!iter.MoveNext())
                            {
                                if (iter.IsSearchCompleted)
                                {
                                    break;
                                }

                                Thread.Sleep(1);
                                continue;
                            }

                            // After each tested item, the checker's log is copied into the report
                            // log and cleared, whether or not the item is excluded, so no entry is
                            // copied twice.
                            AdmSearchResult current = iter.Current;
                            if (this.conditionChecker != null)
                            {
                                bool exclude = this.conditionChecker.ExcludeItem(current);

                                // Always copy the log
                                if (this.conditionChecker.Log.Count > 0)
                                {
                                    this.conditionChecker.Log.CopyTo(this.result.GenerationLog);
                                    this.conditionChecker.Log.Clear();
                                }

                                if (exclude)
                                {
                                    continue;
                                }
                            }

                            // Requested properties missing on the object are added as empty values
                            // before the item joins the results.
                            current.AddEmptyValuesForNonExistingProperties(reqProperties, true);
                            this.result.Add(current, null, null);
                        }
                    }
                }
                catch (Exception e)
                {
                    // whole report generation failed
                    this.result.Exception = e;
                }
                finally
                {
                    // Runs on every exit path, whether by completion, abort or exception, so that
                    // consumers waiting on Completed always see the end. Any exception, including
                    // ReportItemProcessingException from a condition, is stored in
                    // result.Exception instead of escaping the thread.
                    this.result.Completed = true;
                }
            }
        }

        /// <summary>
        /// Used to perform submittion of report results through the conditions.
        /// </summary>
        private class ConditionChecker
        {
            /// <summary>
            /// The conditions.
            /// </summary>
            private IAdmReportIncludeObjectConditions conditions;

            /// <summary>
            /// The condition sets.
            /// </summary>
            private List<ReprotConditionSet> sets;

            /// <summary>
            /// The log.
            /// </summary>
            private IAdmExecutionLogEntryCollection log;

            /// <summary>
            /// Report arguments.
            /// </summary>
            private IAdmReportArguments args;

            /// <summary>
            /// CA client context.
            /// </summary>
            private ClientContext clientContext;

            /// <summary>
            /// Initializes a new instance of the ConditionChecker class.
            /// </summary>
            /// <param name="conditions">Object include conditions.</param>
            /// <param name="clientContext">Related CA client context.</param>
            /// <param name="args">Report arguments.</param>
            [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Processed object")]
            public ConditionChecker(
                                IAdmReportIncludeObjectConditions conditions,
                                ClientContext clientContext,
                                IAdmReportArguments args)
            {
                #region Argument validation

                // Requires a non-null Conditions array; the array may still be empty or hold
                // nulls.
                if (conditions == null || conditions.Conditions == null)
                {
                    throw new ArgumentNullException(XmlElementIncludeConditions);
                }

                if (clientContext == null)
                {
                    throw new ArgumentNullException("clientContext");
                }

                #endregion Argument validation

                this.clientContext = clientContext;
                this.conditions = conditions;
                this.args = args;
                // Null sets are skipped, so sets can be shorter than the array. If every entry is
                // null, ExcludeItem keeps every item.
                this.sets = new List<ReprotConditionSet>(conditions.Conditions.Length);
                foreach (IAdmConditionSet conditionSet in conditions.Conditions)
                {
                    if (conditionSet != null)
                    {
                        this.sets.Add(new ReprotConditionSet(conditionSet));
                    }
                }
            }

            /// <summary>
            /// Gets the log.
            /// </summary>
            /// <value>The log entries are to be copied to.</value>
            public IAdmExecutionLogEntryCollection Log
            {
                get
                {
                    if (this.log == null)
                    {
                        this.log = new AdmExecutionLogEntryCollection();
                    }

                    return this.log;
                }
            }

            /// <summary>
            /// Excludes the specified item using logic of linked conditions.
            /// </summary>
            /// <param name="item">The item to test.</param>
            /// <returns>
            /// True if the item is excluded and false otherwise.
            /// </returns>
            public bool ExcludeItem(AdmSearchResult item)
            {
                // A null item, or a checker with no sets, is never excluded.
                if (item == null)
                {
                    return false;
                }

                if (this.sets.Count == 0)
                {
                    // No conditions.
                    return false;
                }

                // For AND, the first set that fails sets include to false and stops; if all pass
                // it stays true. For OR, the first passing set sets true and stops, and each
                // failing set sets false, so it ends false only when all fail. For example, OR
                // over results [false, true] goes false, then true.
                bool include = true;
                // Each item is bound to a directory object and wrapped in a command built from a
                // GenerateReportAction carrying the report arguments. Conditions test that command
                // rather than the raw search result.
                var obj = new GenerateReportAction(this.clientContext, false);
                obj.Arguments = this.args;

                IAdmObject itemObj = AdmObjectBinder.BindToObject(item, this.clientContext, false);
                ICommand command = obj.ToCommand(itemObj, CommandSender.Client, this.clientContext);

                ADM_LOGICALOPERATION_ENUM itemLogicalOp = this.conditions.ConditionSetLogicalOperator;

                foreach (ReprotConditionSet conditionSet in this.sets)
                {
                    if (conditionSet.TestCondition(command))
                    {
                        if (itemLogicalOp == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR)
                        {
                            // No need to test further.
                            include = true;
                            break;
                        }
                    }
                    else if (itemLogicalOp == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND)
                    {
                        // No need to test further.
                        include = false;
                        break;
                    }
                    else if (itemLogicalOp == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR)
                    {
                        // Keep results as they are - wait for further calculation of OR-ed sets.
                        include = false;
                    }
                }

                // Log entries the conditions wrote to the command are copied into this checker's
                // Log, and ThreadProc then moves them into the report log.
                var commandLog = command.ExecutionLog as IAdmExecutionLogEntryCollection;
                if (commandLog != null && commandLog.Count > 0)
                {
                    commandLog.CopyTo(this.Log);
                }

                // Exclude flips the meaning of a match. When Exclude is false, an item whose sets
                // match gives include true and is returned as not excluded, so it is kept. When
                // Exclude is true, that same item is dropped.
                return this.conditions.Exclude ? include : !include;
            }
        }

        /// <summary>
        /// Report condition set - group logically linked conditions.
        /// </summary>
        private class ReprotConditionSet
        {
            /// <summary>
            /// The interop condition set.
            /// </summary>
            private IAdmConditionSet set;

            /// <summary>
            /// Linked conditions.
            /// </summary>
            private List<ReportCondition> conditions;

            /// <summary>
            /// Initializes a new instance of the ReprotConditionSet class.
            /// </summary>
            /// <param name="set">The source condition set.</param>
            [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Passed object")]
            public ReprotConditionSet(IAdmConditionSet set)
            {
                #region Argument validation

                if (set == null)
                {
                    throw new ArgumentNullException("set");
                }

                #endregion Argument validation

                // set.Conditions must not be null, since its Length is read. Null entries are
                // skipped, and an empty set tests as true.
                this.set = set;
                this.conditions = new List<ReportCondition>(set.Conditions.Length);
                foreach (IAdmCondition condition in set.Conditions)
                {
                    if (condition != null)
                    {
                        this.conditions.Add(new ReportCondition(condition));
                    }
                }
            }

            /// <summary>
            /// Tests the report condition against the specified report item.
            /// </summary>
            /// <param name="itemCommand">The report item command.</param>
            /// <returns>True if the result matches the condition.</returns>
            [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "conditionInstance is managed object and wont be wrapped")]
            public bool TestCondition(ICommand itemCommand)
            {
                if (itemCommand == null)
                {
                    return false;
                }

                // Uses the same short-circuit rule as ExcludeItem but over single conditions. For
                // example, AND over [true, false, true] stops at the second condition and returns
                // false. OR over [false, false] returns false.
                ADM_LOGICALOPERATION_ENUM itemLogicalOp = this.set.LogicalOperator;
                bool include = true;
                foreach (ReportCondition condition in this.conditions)
                {
                    if (condition.TestCondition(itemCommand))
                    {
                        if (itemLogicalOp == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR)
                        {
                            // No need to test further.
                            include = true;
                            break;
                        }
                    }
                    else if (itemLogicalOp == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND)
                    {
                        // No need to test further.
                        include = false;
                        break;
                    }
                    else if (itemLogicalOp == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR)
                    {
                        // Keep results as they are - wait for calculation of OR-ed sets.
                        include = false;
                    }
                }

                return include;
            }
        }

        /// <summary>
        /// Report wrapper around the report condition - provide additional optimization.
        /// </summary>
        private class ReportCondition
        {
            /// <summary>
            /// The condition.
            /// </summary>
            private IAdmCondition condition;

            /// <summary>
            /// Indicates that the report condition result is an constant.
            /// </summary>
            private bool invariable;

            /// <summary>
            /// The invariable condition result.
            /// </summary>
            private bool? invariableConditionResult;

            /// <summary>
            /// Initializes a new instance of the ReportCondition class.
            /// </summary>
            /// <param name="condition">The wrapped condition.</param>
            public ReportCondition(IAdmCondition condition)
            {
                #region Argument validation

                if (condition == null)
                {
                    throw new ArgumentNullException("condition");
                }

                #endregion Argument validation

                // Whether the condition is invariable is decided once per wrapper.
                // UsePropertyCacheOnly makes IAdmCondition2 tests read only loaded properties,
                // which is why GenerateCore adds their InvolvedProperties to the search.
                this.condition = condition;
                this.invariable = IsConditionInvariable(condition);

                var condition2 = condition as IAdmCondition2;
                if (condition2 != null)
                {
                    condition2.UsePropertyCacheOnly = true;
                }
            }

            /// <summary>
            /// Tests the report condition against the specified item.
            /// </summary>
            /// <param name="itemCommand">The report item command.</param>
            /// <returns>True if the result matches the condition.</returns>
            public bool TestCondition(ICommand itemCommand)
            {
                // For invariable conditions, the first computed result is reused for every later
                // item. The nullable field tells "not yet computed" apart from a cached false.
                if (this.invariable && this.invariableConditionResult != null)
                {
                    // condition is immutable - condition test result can be cached
                    return (bool)this.invariableConditionResult;
                }

                // The cast is outside the try, so a condition that does not implement
                // IConditionTest fails with InvalidCastException instead of being wrapped.
                var condition = (IConditionTest)this.condition;

                // InappropriateObjectTypeException counts as a non-match, and the result is not
                // cached even for invariable conditions. Any other exception is wrapped in
                // ReportItemProcessingException. That exception passes through ExcludeItem and
                // stops the whole generation in ThreadProc.
                try
                {
                    bool result = condition.Test(itemCommand);
                    if (this.invariable)
                    {
                        this.invariableConditionResult = result;
                    }

                    return result;
                }
                catch (InappropriateObjectTypeException)
                {
                    // ignore
                    return false;
                }
                catch (Exception e)
                {
                    string conditionDescr;
                    // A description of the condition is added to the error message when one can be
                    // produced; otherwise the not-available text is used.
                    if (condition is IAdmCondition)
                    {
                        conditionDescr = string.Format(
                            CultureInfo.CurrentCulture,
                            Strings.ConditionDescriptionTemplate,
                            this.condition.GetDescription(null));
                    }
                    else
                    {
                        conditionDescr = Strings.NotAvailable;
                    }

                    throw new ReportItemProcessingException(
                        string.Format(CultureInfo.CurrentCulture, Strings.ErrorFailedToCheckConditionTemplate, conditionDescr), e);
                }
            }

            /// <summary>
            /// Determines whether the specified condition test produces the same results for all types of objects.
            /// </summary>
            /// <param name="condition">The condition under test.</param>
            /// <returns>True if the specified condition test produces the same results for all types of objects.</returns>
            private static bool IsConditionInvariable(IAdmCondition condition)
            {
                if (condition == null)
                {
                    return false;
                }
                
                // Only these four condition types count as invariable. Every other condition is
                // tested again for each item.
                return condition is IAdmTrusteeBusinessUnitCondition
                    || condition is TrusteeMembershipCondition
                    || condition is TrusteeRoleCondition
                    || condition is TrusteeUserCondition;
            }
        }
    }
}
