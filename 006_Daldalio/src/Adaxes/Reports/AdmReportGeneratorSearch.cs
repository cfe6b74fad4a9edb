/*
 * Builds a directory-search report: it holds a search criteria, a deleted-objects flag and
 * optional condition sets, saves and loads them as XML plus child directory objects, and runs the
 * search on a background thread. Serialize writes the criteria and the conditions header to XML
 * and recreates one adm-ConditionedActionsContainer child per condition set, listing their DNs in
 * the report's adm-Conditions attribute. Deserialize reads the XML back and rebuilds the sets by
 * searching that attribute in adm-CollectionItemOrder order. GenerateCore resolves parameter and
 * value references, builds the searcher from the report scope, and hands it with a
 * ConditionChecker to GenerateReportThread, which fills the returned list while the caller reads
 * it. ConditionChecker, ReportConditionSet and ReportCondition apply the AND/OR logic to each
 * item, and the two visitors convert between parameter IDs and %name% references in the criteria.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.BusinessRules;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Reports;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.BusinessRules;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Criteria.CriteriaParsing;
using Daldalio.Adaxes.Interop;
using CriteriaImpl = Daldalio.Adaxes.Directory.Criteria.Criteria;
using AdmListItems = Daldalio.Adaxes.Adsi.ListItems.AdmListItems;
using Strings = Daldalio.Adaxes.Resources.Strings;
using XmlSerializationHelper = Daldalio.Adaxes.Utils.XmlSerializationHelper;
using ExceptionHelper = Daldalio.Adaxes.Utils.ExceptionHelper;
using IHolderInfo = Daldalio.Adaxes.Utils.IHolderInfo;
using IADs = Daldalio.Adaxes.Interop.Adsi.IADs;
using IADsContainer = Daldalio.Adaxes.Interop.Adsi.IADsContainer;
using IADsDeleteOps = Daldalio.Adaxes.Interop.Adsi.Utils.IADsDeleteOps;
using ADS_CHASE_REFERRALS_ENUM = Daldalio.Adaxes.Interop.Adsi.ADS_CHASE_REFERRALS_ENUM;
using ADS_SCOPEENUM = Daldalio.Adaxes.Interop.Adsi.ADS_SCOPEENUM;
using ADM_DELETEOBJECTFLAGS_ENUM = Daldalio.Adaxes.Interop.Adsi.ADM_DELETEOBJECTFLAGS_ENUM;
using ADS_PROPERTY_OPERATION_ENUM = Daldalio.Adaxes.Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM;
using ADM_LOGICALOPERATION_ENUM = Daldalio.Adaxes.Interop.Adsi.BusinessRules.ADM_LOGICALOPERATION_ENUM;
using IAdmCondition = Daldalio.Adaxes.Interop.Adsi.BusinessRules.IAdmCondition;
using IAdmCondition2 = Daldalio.Adaxes.Interop.Adsi.BusinessRules.IAdmCondition2;
using IAdmTrusteeBusinessUnitCondition = Daldalio.Adaxes.Interop.Adsi.BusinessRules.IAdmTrusteeBusinessUnitCondition;
using IAdmBusinessRuleCondition = Daldalio.Adaxes.Interop.Adsi.BusinessRules.IAdmBusinessRuleCondition;
using IAdmBusinessRuleConditionedActions = Daldalio.Adaxes.Interop.Adsi.BusinessRules.IAdmBusinessRuleConditionedActions;
using IAdmConditionSet = Daldalio.Adaxes.Interop.Adsi.IAdmConditionSet;
using IAdmCriteria = Daldalio.Adaxes.Interop.Adsi.Criteria.IAdmCriteria;
using IAdmListItems = Daldalio.Adaxes.Interop.Adsi.ListItems.IAdmListItems;
using IAdmListItemStyle = Daldalio.Adaxes.Interop.Adsi.ListItems.IAdmListItemStyle;
using IAdmObject = Daldalio.Adaxes.Adsi.IAdmObject;
using IAdmReport = Daldalio.Adaxes.Interop.Adsi.Reports.IAdmReport;
using IAdmReportGeneratorSearch = Daldalio.Adaxes.Interop.Adsi.Reports.IAdmReportGeneratorSearch;
using ADM_REPORTGENERATORTYPE_ENUM = Daldalio.Adaxes.Interop.Adsi.Reports.ADM_REPORTGENERATORTYPE_ENUM;
using IAdmReportConditions = Daldalio.Adaxes.Interop.Adsi.Reports.IAdmReportConditions;
using IAdmReportArguments = Daldalio.Adaxes.Interop.Adsi.Reports.IAdmReportArguments;
using IAdmReportParameter = Daldalio.Adaxes.Interop.Adsi.Reports.IAdmReportParameter;
using IAdmSearchResult = Daldalio.Adaxes.Interop.Adsi.Search.IAdmSearchResult;

namespace Daldalio.Adaxes.Reports
{
    /// <summary>
    /// Search-type report generator exposed to COM; the three instance fields below hold all of its
    /// per-report state and are cleared by Reset.
    /// </summary>
    [ComVisible(true)]
    public class AdmReportGeneratorSearch : AdmReportGeneratorBase, IAdmReportGeneratorSearch
    {
        /// <summary>
        /// Version written as the version attribute on each save.
        /// </summary>
        private const string currentXmlVersion = "1.0";

        /// <summary>
        /// Element name of the older form of the criteria, which holds a plain LDAP filter string;
        /// this class only reads it and never writes it.
        /// </summary>
        private const string xmlElementFilter = "filter";
        /// <summary>
        /// Element that Serialize writes only when conditions exist; its attributes hold the
        /// top-level exclude flag and logical operator, while the sets themselves live in child
        /// directory objects.
        /// </summary>
        private const string xmlElementConditions = "conditions";

        /// <summary>
        /// Attribute on the generator element that stores IncludeDeletedObjects.
        /// </summary>
        private const string xmlAttributeIncludeDeleted = "searchInDeleted";
        /// <summary>
        /// Attribute on the conditions element that stores the Exclude flag.
        /// </summary>
        private const string xmlAttributeConditionsExclude = "exclude";
        /// <summary>
        /// Attribute that stores the top-level ADM_LOGICALOPERATION_ENUM as an integer; on load the
        /// value is checked against the enum.
        /// </summary>
        private const string xmlAttributeConditionLogicalOperator = "logicalOperator";

        /// <summary>
        /// Lazy, so a criteria loaded from a legacy LDAP filter is parsed only on first use of
        /// Value; a Lazy built without a factory yields a new empty CriteriaImpl from its
        /// parameterless constructor.
        /// </summary>
        private Lazy<CriteriaImpl> criteria = new Lazy<CriteriaImpl>();

        /// <summary>
        /// Passed to the searcher as Tombstone and to the legacy filter parser.
        /// </summary>
        private bool includeDeletedObjects;

        /// <summary>
        /// Null means the report has no conditions. The Conditions getter creates an instance on
        /// demand, so code that must tell "none" apart reads this field directly.
        /// </summary>
        private IAdmReportConditions conditions;

        public AdmReportGeneratorSearch(AdmReportConfiguration configuration)
            : base(configuration) { }

        public override ADM_REPORTGENERATORTYPE_ENUM Type
        {
            get { return ADM_REPORTGENERATORTYPE_ENUM.ADM_REPORTGENERATORTYPE_SEARCH; }
        }

        /// <summary>
        /// Restores the defaults of a new report: an empty criteria, no deleted objects and no
        /// conditions.
        /// </summary>
        protected override void Reset()
        {
            this.criteria = new Lazy<CriteriaImpl>();
            this.includeDeletedObjects = false;
            this.conditions = null;
        }

        /// <summary>
        /// Writes the generator settings to XML and, as a side effect, stages the child condition
        /// objects. The returned modifications tell the caller which objects were created and which
        /// old ones to delete. Both arguments must be non-null.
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

            //write whether to search in deleted objects
            XmlSerializationHelper.WriteBoolAttribute(writer, xmlAttributeIncludeDeleted, null, this.IncludeDeletedObjects);

            //write filter
            CriteriaSerializer.Serialize(writer, this.criteria.Value, true, true);

            // Collects objects for the caller to act on after the XML is written; this method
            // itself deletes nothing.
            var modifications = new AdditionalSerializationModifications();

            //write conditions set      
            if (this.conditions != null)
            {
                // Only the header goes into the XML; each set is stored as a separate directory
                // object further down.
                writer.WriteStartElement(xmlElementConditions);
                {
                    XmlSerializationHelper.WriteBoolAttribute(writer, xmlAttributeConditionsExclude, null, Conditions.Exclude);
                    XmlSerializationHelper.WriteIntAttribute(writer, xmlAttributeConditionLogicalOperator, null, (int)Conditions.LogicalOperator);
                }
                writer.WriteEndElement();
            }

            // Delete all external adm-ConditionedActionsContainer objects prior to creating new ones.
            modifications.ObjectsToBeDeleted.AddRange(FindConditions(report, false));

            var createdConditionObjectsPaths = new List<string>();
            // Running index stored on each container so Deserialize can sort the sets back into
            // their saved order: the first set gets 0, the second 1, and so on.
            int collectionItemOrder = 0;
            if (this.conditions != null && this.conditions.Conditions != null)
            {
                var parentReportContainer = (IADsContainer)report;

                foreach (var includedSet in this.conditions.Conditions)
                {
                    // One container per set, created under the report with a generated RDN and
                    // committed with SetInfo before its object classes are changed.
                    var conditionedActionContainer = (IAdmBusinessRuleConditionedActions)parentReportContainer.Create("adm-ConditionedActionsContainer", AdsiHelper.GenerateRdn("adm-ConditionedActionsContainer"));
                    conditionedActionContainer.ConditionsLogicalOperation = includedSet.LogicalOperator;
                    conditionedActionContainer.SetInfo();

                    IAdmObject admConditionedActionsContainer = (IAdmObject)conditionedActionContainer;
                    // The object class list is read through the non-pipelined binding, copied into
                    // an array one entry longer, given adm-CollectionItem as its last entry and
                    // written back with the order number. With two existing classes the new array
                    // has three, the third being adm-CollectionItem.
                    IADs x = (IADs)admConditionedActionsContainer.AsNonPipelined();

                    object[] oldObjectClasses = (object[])x.GetEx("objectClass");
                    object[] newObjectClasses = new object[oldObjectClasses.Length + 1];
                    oldObjectClasses.CopyTo(newObjectClasses, 0);
                    newObjectClasses[newObjectClasses.Length - 1] = "adm-CollectionItem";
                    x.Put("objectClass", newObjectClasses);
                    x.Put("adm-CollectionItemOrder", collectionItemOrder++);
                    x.SetInfo();

                    modifications.CreatedObjects.Add(admConditionedActionsContainer);
                    // DN recorded for the adm-Conditions attribute that is set on the report
                    // below.
                    createdConditionObjectsPaths.Add(admConditionedActionsContainer.ObjectInfo.DN.ToString());

                    foreach (var include in includedSet.Conditions)
                    {
                        // Each condition becomes a child object whose class ConditionFactory
                        // chooses for that condition type. It is committed with SetInfo and then
                        // added to the container's Conditions collection.
                        IAdmBusinessRuleCondition xs = (IAdmBusinessRuleCondition)conditionedActionContainer.Conditions.CreateEx(ConditionFactory.GetConditionObjectClass(include));
                        xs.SetCondition(include);
                        xs.SetInfo();
                        conditionedActionContainer.Conditions.Add(xs);
                    }
                }
            }

            // An empty list clears adm-Conditions, so a report saved without sets keeps no links
            // to the containers being deleted; otherwise the attribute is replaced with the new
            // DNs. The change goes only into the property cache here, because this method calls no
            // SetInfo on the report.
            if (createdConditionObjectsPaths.Count == 0)
            {
                ((IADs)report).PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, "adm-Conditions", null);
            }
            else
            {
                ((IADs)report).PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, "adm-Conditions", createdConditionObjectsPaths.ToArray());
            }

            return modifications;
        }

        /// <summary>
        /// Reads the XML written by Serialize, or an older format, and restores the three state
        /// fields. The reader must be positioned on the generator element so its attributes can be
        /// read first.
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

            //read search in tombstone
            IncludeDeletedObjects = XmlSerializationHelper.ReadBoolAttribute(reader, xmlAttributeIncludeDeleted, null, true);
            // Moves past the element start to its first child, which the checks below test by
            // name.
            reader.Read();

            //deserialize report filter
            string strSearchFilter = null;

            //adaxes 3.5 or older case -- search filter element
            if (string.Equals(reader.Name, xmlElementFilter, StringComparison.OrdinalIgnoreCase))
            {
                strSearchFilter = reader.ReadElementString(xmlElementFilter);
            }

            // Left null when neither format is present; the fallback assignment below then gives
            // an empty criteria.
            Lazy<CriteriaImpl> lazyCriteria = null;
            if (string.Equals(reader.Name, "criteria", StringComparison.OrdinalIgnoreCase))
            {
                //adaxes 3.6 -- search filter is a serialized CriteriaImpl
                //deserialize it
                var criteriaInstance = CriteriaSerializer.Deserialize(reader, true, true);
                // Already deserialized, so the Lazy just returns this instance.
                lazyCriteria = new Lazy<CriteriaImpl>(() => criteriaInstance);
            }
            else if (!string.IsNullOrEmpty(strSearchFilter))
            {
                //3.3 or older case -- search filter is an LDAP filter string
                lazyCriteria = new Lazy<CriteriaImpl>(GetParseCriteriaFn(strSearchFilter));
            }

            this.criteria = lazyCriteria ?? new Lazy<CriteriaImpl>();

            //conditions element should follow the criteria element
            //but if not, we need to skip everything till we find it
            //reportItemEventSet is just an obsolete result
            if (string.Compare(reader.Name, xmlElementConditions, StringComparison.OrdinalIgnoreCase) != 0)
            {
                reader.ReadToFollowing(xmlElementConditions);
            }

            //now, if we still find no conditions element, then reset current conditions to null
            if (string.Compare(reader.Name, xmlElementConditions, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Reached only when a conditions element was found. The Conditions getter creates
                // an empty AdmReportConditions here if none exists yet, so the field is non-null
                // afterwards.
                Conditions.Exclude = XmlSerializationHelper.ReadBoolAttribute(reader, xmlAttributeConditionsExclude, null, true);
                int logicalOperator = XmlSerializationHelper.ReadIntAttribute(reader, xmlAttributeConditionLogicalOperator, null, true);
                // An integer outside ADM_LOGICALOPERATION_ENUM makes this throw before the value
                // is assigned.
                ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_LOGICALOPERATION_ENUM), logicalOperator);
                Conditions.LogicalOperator = (ADM_LOGICALOPERATION_ENUM)logicalOperator;
                reader.Read();
            }
            else
            {
                // Setting null discards any earlier sets, so the search for condition objects
                // below is skipped.
                Conditions = null;
            }

            if (this.conditions != null)
            {
                const bool useCache = false;
                // Attribute-scoped query: it follows the DNs stored in the report's adm-Conditions
                // attribute rather than searching a subtree. It skips the cache and referrals, and
                // it sorts by adm-CollectionItemOrder so the sets return in the order Serialize
                // numbered them.
                var searcher = new DirectorySearcherBuilder(report.ObjectInfo.ClientContext, useCache)
                               .BaseObjectPath(report.ObjectInfo.Path)
                               .AttributeScope("adm-Conditions")
                               .ReferralChasing(ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER)
                               .Sort(new AdmSortOption("adm-CollectionItemOrder", AdmSortDirection.Ascending))
                               .Build();

                var conditionSets = new List<IAdmConditionSet>();

                try
                {
                    // Results are bound through the configuration's client context and pipelining
                    // setting.
                    using (var iterator = new SearchResultEnumerator(searcher, Config.ClientContext, Config.Pipelined))
                    {
                        while (iterator.MoveNext())
                        {
                            IAdmBusinessRuleConditionedActions curConditionedActions = (IAdmBusinessRuleConditionedActions)iterator.Current;
                            if (curConditionedActions != null)
                            {
                                // The holder id is the pipelined report's ReportId, or null if the
                                // report cannot be bound as IAdmReport. It is given both to the
                                // container and to each rebuilt set.
                                var parentReport = AdsiHelper.GetPipelined(report, false) as IAdmReport;
                                string holderId = parentReport?.ReportId;
                                var curHolderInfo = curConditionedActions as IHolderInfo;
                                if (curHolderInfo != null)
                                {
                                    curHolderInfo.HolderId = holderId;
                                }

                                var admConditionSet = new AdmConditionSet(holderId, Config.ClientContext, Config.Pipelined) { LogicalOperator = curConditionedActions.ConditionsLogicalOperation };

                                var conditions = new List<IAdmCondition>();
                                // Each child condition object is turned back into a condition with
                                // GetCondition, in the order the Conditions collection enumerates
                                // them.
                                foreach (IAdmBusinessRuleCondition childCondition in curConditionedActions.Conditions)
                                {
                                    IAdmCondition condition = childCondition.GetCondition();
                                    conditions.Add(condition);
                                }

                                admConditionSet.Conditions = conditions.ToArray();
                                conditionSets.Add(admConditionSet);

                            }
                        }
                    }
                }
                catch (COMException ex)
                {
                    // This one HRESULT ends the read quietly and keeps the sets collected so far;
                    // every other COM error propagates.
                    if (ex.ErrorCode != ComHresult.FromWin32(8240))
                    {
                        throw;
                    }
                }


                // No sets found means null rather than an empty array, which matches the null
                // checks in GenerateCore.
                this.conditions.Conditions = conditionSets.Count == 0 ? null : conditionSets.ToArray();
            }
        }

        /// <summary>
        /// Prepares everything on the calling thread and returns the result list before the search
        /// has produced anything; GenerateReportThread later fills in the items, log entries and
        /// the Completed flag. Throws when arguments is null, when the scope is missing, or when
        /// the scope is not an IReportScope.
        /// </summary>
        protected internal override IAdmListItems GenerateCore(IAdmReportArguments arguments)
        {
            if (arguments == null)
            {
                throw new ArgumentNullException("arguments");
            }

            var warnings = new List<string>();

            string[] tempWarnings;
            // Warnings from each resolution step are gathered here and written to the generation
            // log once the result list exists.
            var transformedArgs = arguments.ResolveValueReferences(out tempWarnings);
            if (tempWarnings != null && tempWarnings.Length > 0)
            {
                warnings.AddRange(tempWarnings);
            }

            string[] tempWarnings2;
            // The result of this call, not this.conditions, is what the property loading and the
            // checker below use.
            var transformedConditions = AdmReportConditions.ResolveValueReferences(this.conditions, transformedArgs, out tempWarnings2);
            if (tempWarnings2 != null)
            {
                warnings.AddRange(tempWarnings2);
            }

            // Reading Value here triggers the deferred parse of a legacy filter, if there is one.
            var criteria = this.criteria.Value;

            // Parameter and value references in the criteria are resolved only when the arguments
            // carry a recipient; otherwise the stored criteria is used as is.
            if (transformedArgs.Recipient != null)
            {
                string[] tempWarnings3;
                criteria = (CriteriaImpl)ResolveValueReferencesInCriteria(transformedArgs, criteria, out tempWarnings3);
                if (tempWarnings3 != null && tempWarnings3.Length > 0)
                {
                    warnings.AddRange(tempWarnings3);
                }
            }

            if (transformedArgs.Scope == null)
            {
                // Raised as a DirectoryComException with this HRESULT, so COM callers receive an
                // error code.
                throw new DirectoryComException(ReportStrings.ErrorScopeNotSpecified, -2147463160);
            }

            IReportScope scope = transformedArgs.Scope as IReportScope;

            if (scope == null)
            {
                throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture, ReportStrings.ErrorCantCastReportScopeTemplate, typeof(IReportScope)));
            }

            AdmReportGeneratorSearch.ConditionChecker conditionChecker;

            var searcher = scope.CreateSearcher(transformedArgs, true);
            searcher.Tombstone = this.IncludeDeletedObjects;
            // Chart properties are loaded only on request, so plain runs fetch no extra
            // attributes.
            if (arguments.PreloadDataForChart)
            {
                var propertiesForChartBuilding = GetPropertiesForChartBuilding();
                if (propertiesForChartBuilding != null && propertiesForChartBuilding.Length > 0)
                {
                    searcher.SearchParameters.PropertiesToLoad.AddRange(propertiesForChartBuilding);
                }
            }
            // The report criteria is ANDed onto whatever criteria the scope put on the searcher,
            // so an item must match both to be returned.
            searcher.Criteria = searcher.Criteria.And(criteria, false);
            if((transformedConditions?.Conditions != null))
            {
                foreach (var conditionSet in transformedConditions.Conditions)
                {
                    if (conditionSet != null)
                    {
                        foreach (var condition in conditionSet.Conditions)
                        {
                            // ReportCondition makes each condition read only the property cache,
                            // so the properties a condition reports through InvolvedProperties are
                            // added to the search's load list here.
                            string[] neededProperties = (condition as IAdmCondition2)?.InvolvedProperties;
                            if (neededProperties != null)
                            {
                                searcher.SearchParameters.PropertiesToLoad.AddRange(neededProperties);
                            }
                        }
                    }
                }
            }


            // Without a checker every item found is added; a checker is built only when at least
            // one set exists.
            if (transformedConditions?.Conditions == null || transformedConditions.Conditions.Length == 0)
            {
                conditionChecker = null;
            }
            else
            {
                conditionChecker = new ConditionChecker(transformedConditions, this.Config.ClientContext, arguments);
            }

            // The thread object creates the result list in its constructor, so warnings can be
            // logged into it before the search starts.
            var thread = new GenerateReportThread(transformedArgs, searcher, conditionChecker, Config.ClientContext, true);
            IAdmListItems results = thread.Results;
            if (warnings.Count > 0)
            {
                AddWarningsToExecutionLog(results.GenerationLog, warnings.ToArray());
            }
            // Started last, so the warnings are in the log before any item arrives; the caller
            // gets the list while it is still being filled.
            thread.Start();
            return results;
        }

        /// <summary>
        /// The getter never returns null: on first access it creates AdmReportConditions, using the
        /// pipelined report's ReportId as holder id, or null if the report is not an IAdmReport.
        /// Assigning null makes the next read create a fresh empty instance.
        /// </summary>
        public IAdmReportConditions Conditions
        {
            get
            {
                IAdmObject report = AdsiHelper.GetPipelined<IAdmObject>(Config.Report, false);
                var parentReport = report as IAdmReport;
                string holderId = parentReport?.ReportId;
                return conditions ?? (conditions = new AdmReportConditions(holderId, Config.ClientContext, Config.Pipelined));
            }
            set { conditions = value; }
        }

        public bool IncludeDeletedObjects
        {
            get { return includeDeletedObjects; }
            set { includeDeletedObjects = value; }
        }

        /// <summary>
        /// Returns the instance cached by the Lazy, parsing a legacy filter first if needed, so
        /// changes made to it affect the report's criteria.
        /// </summary>
        public IAdmCriteria GetCriteria()
        {
            return this.criteria.Value;
        }

        /// <summary>
        /// A null argument is stored as a new empty criteria. The cast to CriteriaImpl runs inside
        /// the Lazy, so an argument of another type fails on the first read of Value rather than
        /// here.
        /// </summary>
        public void SetCriteria(IAdmCriteria criteriaArg)
        {
            this.criteria = new Lazy<CriteriaImpl>(() => (CriteriaImpl)(criteriaArg ?? new CriteriaImpl()));
        }

        /// <summary>
        /// Produces a criteria for one run: parameter IDs are turned into %name% references, and
        /// those references are then resolved from the arguments. The visitor and the resolution
        /// act on the result of Clone rather than on the argument. A null criteria gives a new
        /// empty one with null warnings.
        /// </summary>
        public IAdmCriteria ResolveValueReferencesInCriteria(IAdmReportArguments argumentsArg, IAdmCriteria criteriaArg, out string[] warningsArg)
        {
            if (argumentsArg == null)
            {
                throw new ArgumentNullException(nameof(argumentsArg));
            }

            if (criteriaArg == null)
            {
                warningsArg = null;
                return new CriteriaImpl();
            }

            var criteria = (CriteriaImpl)criteriaArg.Clone();

            // Null when the arguments have no usable parameters; the ID replacement is then
            // skipped.
            var visitor = ReplaceParameterIdWithValueRefVisitor.Create(argumentsArg);
            if (visitor != null)
            {
                criteria.AcceptVisitor(visitor);
            }

            var context = new ResolveReportValueReferenceContext(argumentsArg);

            criteria = criteria.ResolveValueReferences(context, CriteriaResolveValueReferenceOptions.None, out warningsArg);

            return criteria;
        }

        /// <summary>
        /// Returns the factory for a Lazy. It parses the LDAP filter with the IncludeDeletedObjects
        /// value current when the factory runs, not when it is created, then replaces %name%
        /// references to the report's parameters with their IDs. For example, with a parameter
        /// named dept whose ID is p1, a property %dept% becomes p1; at run time
        /// ReplaceParameterIdWithValueRefVisitor turns p1 back into %dept% before the values are
        /// resolved.
        /// </summary>
        private Func<CriteriaImpl> GetParseCriteriaFn(string ldapFilter)
        {
            return () =>
            {
                var criteria = CriteriaParser.ParseSafe(ldapFilter, new CriteriaParsingContext(this.IncludeDeletedObjects, true, ServiceContext.Instance));

                var parameters = this.Config.Parameters;
                if (parameters != null && parameters.Length > 0)
                {
                    var visitor = new ReplaceParameterValRefWithIdVisitor(parameters);
                    criteria.AcceptVisitor(visitor);
                }

                return criteria;
            };
        }



        
        /// <summary>
        /// Deletes each condition container directly under the report, together with its subtree.
        /// Each delete is tried on its own and failures are ignored, so one bad container does not
        /// stop the rest; a failed search deletes nothing.
        /// </summary>
        protected internal static void CleanupDirectoryObject(Adsi.IAdmObject report)
        {
            if (report == null)
            {
                throw new ArgumentNullException("report");
            }

            foreach (var condition in FindConditions(report, false))
            {
                try
                {
                    ((IADsDeleteOps)condition).DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Finds adm-ConditionedActionsContainer objects one level under baseObject and binds them
        /// without pipelining. A COMException gives an empty list unless throwOnFail is set, and so
        /// does a null result from FetchAll.
        /// </summary>
        private static IEnumerable<Adsi.IAdmObject> FindConditions(Adsi.IAdmObject baseObject, bool throwOnFail)
        {
            if (baseObject == null)
            {
                throw new ArgumentNullException("baseObject");
            }

            var criteria = new CriteriaImpl()
                .AddType("adm-ConditionedActionsContainer");

            using (var iterator = DirectorySearcherBuilder.Default(baseObject.ObjectInfo.ClientContext, false, baseObject.ObjectInfo.Path)
                    .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
                    .Criteria(criteria)
                    .Build()
                    .ExecuteSearch())
            {
                try
                {
                    var results = iterator.FetchAll();
                    if (results != null)
                    {
                        var paths = new Collection<AdsPath>();
                        foreach (var result in results)
                        {
                            paths.Add(result.AdsPath);
                        }
                        return AdmObjectBinder.BindToObjects(paths, baseObject.ObjectInfo.ClientContext, false);
                    }
                }
                catch (COMException)
                {
                    if (throwOnFail)
                    {
                        throw;
                    }
                }
                return new List<Adsi.IAdmObject>();
            }
        }

        /// <summary>
        /// Owns the result list and a background thread that fills it. The list exists from the
        /// constructor on, so the caller can return it before the search runs.
        /// </summary>
        private class GenerateReportThread
        {
            /// <summary>
            /// Results are requested from the directory in pages of this size.
            /// </summary>
            private const int pageSize = 100;

            private readonly Thread thread;
            private readonly AdmListItems result;
            private readonly DirectorySearcher searcher;
            private readonly ConditionChecker conditionChecker;

            public GenerateReportThread(IAdmReportArguments args, DirectorySearcher searcher, AdmReportGeneratorSearch.ConditionChecker conditionChecker, ClientContext clientContext, bool pipelined)
            {
                if (searcher == null)
                {
                    throw new ArgumentNullException("searcher");
                }

                this.result = new AdmListItems(clientContext, pipelined, args);
                this.searcher = searcher;
                this.conditionChecker = conditionChecker;

                // As a background thread, it does not keep the process alive if it is still
                // searching when the process exits.
                this.thread = new Thread(ThreadProc)
                              {
                                  IsBackground = true,
                                  Priority = ThreadPriority.Normal
                              };
            }

            public AdmListItems Results { get { return this.result; } }

            /// <summary>
            /// Does nothing if the thread is currently running.
            /// </summary>
            public void Start()
            {
                //without this check was getting "ThreadState.Running: Start may not be called on a thread that has already started" exception in .NET 5.0+
                if (this.thread.IsAlive)
                {
                    return;
                }

                this.thread.Start();
            }

            /// <summary>
            /// Runs the paged search, adds each item that passes the condition checker, and copies
            /// the checker's log entries into the result's generation log as it goes. Any exception
            /// is stored on the result instead of being thrown, and Completed is set in every case.
            /// </summary>
            private async void ThreadProc()
            {
                try
                {
                    //fill in the list of results 
                    this.searcher.PageSize = pageSize;
                    string[] propertiesToLoad = this.searcher.GetPropertiesToLoad();
                    using (var iterator = this.searcher.ExecuteSearch())
                    {
                        while (true)
                        {
                            // Checked before each fetch, so an abort stops the loop at the next
                            // item.
                            if (result.Aborted)
                            {
                                break;
                            }

                            // If no item has arrived yet but the search is still running, the loop
                            // waits one millisecond and polls again; only a completed search ends
                            // it.
                            if (!await iterator.MoveNextAsync())
                            {
                                if (iterator.IsSearchCompleted)
                                {
                                    break;
                                }
                                Thread.Sleep(1);
                                continue;
                            }

                            var item = iterator.Current;

                            if (conditionChecker != null)
                            {
                                bool exclude = this.conditionChecker.ExcludeItem(item);
                                // Log entries from testing this item are moved to the result and
                                // the checker's log is cleared, so each entry is copied once.
                                if (conditionChecker.Log.Count > 0)
                                {
                                    conditionChecker.Log.CopyTo(result.GenerationLog);
                                    conditionChecker.Log.Clear();
                                }

                                if (exclude)
                                {
                                    continue;
                                }
                            }

                            // Fills in properties that were requested but are absent on the
                            // object, so every item carries the same property set.
                            item.AddEmptyValuesForNonExistingProperties(propertiesToLoad, true);
                            this.result.Add(item, null, null);
                        }
                    }
                }
                catch (Exception e)
                {
                    // The exception reaches callers through the result list.
                    this.result.Exception = e;
                }
                finally
                {
                    this.result.Completed = true;
                }
            }
        }

        /// <summary>
        /// Decides for each found item whether it is dropped, by combining the results of all
        /// condition sets with the top-level logical operator and then applying the Exclude flag.
        /// Its log is shared state that the thread loop reads and clears after each item.
        /// </summary>
        private class ConditionChecker
        {
            private readonly ClientContext clientContext;
            private readonly IAdmReportArguments args;
            private readonly IAdmReportConditions conditions;
            private readonly List<ReportConditionSet> sets;
            private IAdmExecutionLogEntryCollection log;

            public ConditionChecker(IAdmReportConditions conditions, ClientContext clientContext, IAdmReportArguments args)
            {
                // Requires a non-null set array; null sets inside it are skipped, so sets can end
                // up empty, and ExcludeItem then keeps every item.
                if (conditions?.Conditions == null)
                {
                    throw new ArgumentNullException("conditions");
                }

                if (clientContext == null)
                {
                    throw new ArgumentNullException("clientContext");
                }

                this.clientContext = clientContext;
                this.conditions = conditions;
                this.args = args;
                this.sets = new List<ReportConditionSet>(conditions.Conditions.Length);
                foreach (var set in conditions.Conditions)
                {
                    if (set != null)
                    {
                        this.sets.Add(new ReportConditionSet(set));
                    }
                }
            }

            /// <summary>
            /// Created on first access; collects entries from the item commands until the thread
            /// loop copies and clears them.
            /// </summary>
            public IAdmExecutionLogEntryCollection Log { get { return this.log ?? (this.log = new AdmExecutionLogEntryCollection()); } }

            /// <summary>
            /// Returns true when the item must be left out of the report; a null item is kept.
            /// </summary>
            public bool ExcludeItem(AdmSearchResult item)
            {
                if (item == null)
                {
                    return false;
                }

                if (this.sets.Count == 0)
                {
                    return false;
                }

                bool includeItem = true;
                // Each item is bound and wrapped in the command of a report-generation action that
                // carries the run's arguments, because conditions are tested against a command
                // rather than a raw search result.
                var generateReportAction = new GenerateReportAction(this.clientContext, false);
                generateReportAction.Arguments = this.args;
                IAdmObject admResult = AdmObjectBinder.BindToObject(item, this.clientContext, false);
                ICommand itemCommand = generateReportAction.ToCommand(admResult, CommandSender.Client, this.clientContext);

                var conditionsOperator = this.conditions.LogicalOperator;
                // With OR, the first passing set ends the loop as included, and each failing set
                // before it sets the flag to false. With AND, the first failing set ends the loop
                // as excluded. Example with OR and sets [fails, passes]: after the first set
                // includeItem is false, and the second sets it to true and stops the loop.
                foreach (var set in this.sets)
                {
                    if (set.TestCondition(itemCommand))
                    {
                        if (conditionsOperator == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR)
                        {
                            includeItem = true;
                            break;
                        }

                        continue;
                    }

                    if (conditionsOperator == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND)
                    {
                        includeItem = false;
                        break;
                    }

                    if(conditionsOperator == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR)
                    {
                        includeItem = false;
                    }
                }

                var curLog = itemCommand.ExecutionLog;
                if (curLog != null && curLog.Count > 0)
                {
                    curLog.CopyTo(this.Log);
                }

                // With Exclude true the matching items are dropped; with Exclude false the
                // non-matching ones are. Example: Exclude false and includeItem false return true,
                // so the item is dropped.
                return this.conditions.Exclude ? includeItem : !includeItem;
            }
        }

        /// <summary>
        /// One condition set with its own logical operator; null conditions are skipped when it is
        /// built.
        /// </summary>
        private class ReportConditionSet
        {
            private readonly IAdmConditionSet set;
            private readonly List<ReportCondition> conditions;

            public ReportConditionSet(IAdmConditionSet set)
            {
                this.set = set ?? throw new ArgumentNullException("set");
                this.conditions = new List<ReportCondition>(set.Conditions.Length);
                foreach (var condition in set.Conditions)
                {
                    if (condition != null)
                    {
                        this.conditions.Add(new ReportCondition(condition));
                    }
                }
            }

            /// <summary>
            /// Evaluates the same way as ExcludeItem, one level down: OR passes on the first
            /// passing condition, and AND fails on the first failing one. A set with no conditions
            /// passes, and a null command fails.
            /// </summary>
            public bool TestCondition(ICommand itemCommand)
            {
                if (itemCommand == null)
                {
                    return false;
                }

                var conditionsOperator = this.set.LogicalOperator;
                bool result = true;
                foreach (var condition in this.conditions)
                {
                    if (condition.TestCondition(itemCommand))
                    {
                        if (conditionsOperator == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR)
                        {
                            result = true;
                            break;
                        }

                        continue;
                    }

                    if (conditionsOperator == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND)
                    {
                        result = false;
                        break;
                    }

                    if(conditionsOperator == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR)
                    {
                        result = false;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Wraps one condition, switches it to property-cache-only testing, and caches the result
        /// of conditions that do not depend on the item.
        /// </summary>
        private class ReportCondition
        {
            private readonly IAdmCondition condition;
            private readonly bool invariable;
            /// <summary>
            /// Filled by the first successful test of an invariable condition and reused for every
            /// later item.
            /// </summary>
            private bool? invariableConditionResult;

            public ReportCondition(IAdmCondition condition)
            {
                if (condition == null)
                {
                    throw new ArgumentNullException("condition");
                }

                this.condition = condition;
                this.invariable = IsConditionInvariable(condition);
                IAdmCondition2 condition2 = condition as IAdmCondition2;
                if (condition2 != null)
                {
                    // Tests then read only properties already loaded on the item, which is why
                    // GenerateCore adds each condition's InvolvedProperties to the search.
                    condition2.UsePropertyCacheOnly = true;
                }
            }

            /// <summary>
            /// An InappropriateObjectTypeException counts as no match and is not cached. Any other
            /// exception is rethrown wrapped in ReportItemProcessingException with the condition's
            /// description, and it ends the search thread through that thread's catch block.
            /// </summary>
            public bool TestCondition(ICommand itemCommand)
            {
                if (this.invariable && this.invariableConditionResult.HasValue)
                {
                    return this.invariableConditionResult.Value;
                }

                IConditionTest test = (IConditionTest)this.condition;
                try
                {
                    bool result = test.Test(itemCommand);
                    if (this.invariable)
                    {
                        this.invariableConditionResult = result;
                    }
                    return result;
                }
                catch (InappropriateObjectTypeException)
                {
                    // Maybe something isn't loaded yet.. No match found.. but we won't cache the result
                    return false;
                }
                catch (Exception ex)
                {
                    string desc;
                    if (test is IAdmCondition)
                    {
                        desc = string.Format(CultureInfo.CurrentCulture, Strings.ConditionDescriptionTemplate, condition.GetDescription(null));
                    }
                    else
                    {
                        desc = Strings.NotAvailable;
                    }

                    throw new ReportItemProcessingException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorFailedToCheckConditionTemplate, desc), ex);
                }
            }

            // For invariable conditions, result must not depend on the enumerated item.
            // So the result calculated for the first one can safely be used below.
            private static bool IsConditionInvariable(IAdmCondition condition)
            {
                if (condition == null)
                {
                    return false;
                }

                // Only these four trustee-based condition types count as invariable; any other
                // condition, and null, is tested for each item.
                return (condition is TrusteeUserCondition
                    || condition is TrusteeMembershipCondition
                    || condition is TrusteeRoleCondition
                    || condition is IAdmTrusteeBusinessUnitCondition);
            }
        }

        /// <summary>
        /// Replaces %ParamValRef% references with parameter IDs.
        /// </summary>
        private class ReplaceParameterValRefWithIdVisitor : CriteriaVisitor
        {
            /// <summary>
            /// Maps a parameter name to its parameter ID, case-insensitively; when two parameters
            /// share a name, the first one is kept.
            /// </summary>
            private readonly Dictionary<string, string> replacements;

            public ReplaceParameterValRefWithIdVisitor(IAdmReportParameter[] parameters)
            {
                replacements = new Dictionary<string, string>(parameters.Length, StringComparer.OrdinalIgnoreCase);
                foreach (var p in parameters)
                {
                    if (!replacements.ContainsKey(p.Name))
                    {
                        replacements.Add(p.Name, p.ID);
                    }
                }
            }

            /// <summary>
            /// Rewrites a property of the form %name% to the ID of the parameter with that name and
            /// leaves anything else unchanged. Properties of two characters or fewer are skipped,
            /// since %% has no name between the markers.
            /// </summary>
            public override void Visit(SimpleCriteriaItem item)
            {
                if (string.IsNullOrEmpty(item.Property) || (item.Property.Length <= 2))
                {
                    return;
                }

                // Strip value reference operators.
                //See GuidUtils.IsValueReference()
                if (item.Property[0] != '%' || item.Property[item.Property.Length - 1] != '%')
                {
                    return;
                }

                string valRef = item.Property.Substring(1, item.Property.Length - 2);
                string id;
                if (!replacements.TryGetValue(valRef, out id))
                {
                    return;
                }

                item.Property = id;
            }
        }

        /// <summary>
        /// Replaces parameter IDs with %ParamValRef% references.
        /// </summary>
        private class ReplaceParameterIdWithValueRefVisitor : CriteriaVisitor
        {
            /// <summary>
            /// Maps a parameter ID to its parameter name; Create builds it.
            /// </summary>
            private readonly Dictionary<string, string> replacements;

            public ReplaceParameterIdWithValueRefVisitor(Dictionary<string, string> replacements)
            {
                this.replacements = replacements;
            }

            /// <summary>
            /// A property equal to a known parameter ID, compared case-insensitively, becomes
            /// %name%; for example, p1 with the name dept gives %dept%.
            /// </summary>
            public override void Visit(SimpleCriteriaItem item)
            {
                if (string.IsNullOrEmpty(item.Property))
                {
                    return;
                }

                string valueRef;
                if (!replacements.TryGetValue(item.Property, out valueRef))
                {
                    return;
                }

                item.Property = "%" + valueRef + "%";
            }

            /// <summary>
            /// Returns null when the arguments have no parameter names or none of them resolves to
            /// a parameter, so callers skip visiting. For a given ID, the first parameter seen
            /// wins.
            /// </summary>
            public static ReplaceParameterIdWithValueRefVisitor Create(IAdmReportArguments reportArgs)
            {
                string[] paramNames = reportArgs.GetAllParameterNames(false);
                if (paramNames == null || paramNames.Length == 0)
                {
                    return null;
                }

                var replacements = new Dictionary<string, string>(paramNames.Length, StringComparer.OrdinalIgnoreCase);
                foreach (string name in paramNames)
                {
                    var parameter = reportArgs.GetParameter(name);
                    if (parameter != null && !replacements.ContainsKey(parameter.ID))
                    {
                        replacements.Add(parameter.ID, parameter.Name);
                    }
                }

                if (replacements.Count == 0)
                {
                    return null;
                }

                return new ReplaceParameterIdWithValueRefVisitor(replacements);
            }
        }
    }
}
