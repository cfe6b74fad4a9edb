/*
 * Provides ordering, lookup and collection helpers for business rules and their conditioned-action
 * blocks, plus COM-visible pipelined wrappers that expose them. A peer search finds rules in the
 * BusinessRules container that share a rule's object types, operation type and execution moment. A
 * comparer then sorts those search results into execution order. When priorities or object IDs are
 * missing, the helper can renumber every peer and save it. The rule and conditioned-action
 * wrappers build their child collections lazily and cache them, passing along a holder ID that
 * comes from the custom command when the rule is one.
 */
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using COMException = System.Runtime.InteropServices.COMException;

namespace Daldalio.Adaxes.BusinessRules
{
    internal static class AdmBusinessRuleHelper
    {
        /// <summary>
        /// Attributes the execution-order comparer reads; the peer searcher loads exactly these, so
        /// sorting works on search results without binding each object.
        /// </summary>
        internal static string[] PropertiesForSorting = new string[]
        {
            "adm-Priority",
            "adm-ObjectID",
            "adm-OperationType",
            "objectGuid"
        };

        /// <summary>
        /// A single shared comparer instance; its only state is the read-only weight table, so
        /// reuse across sorts is possible.
        /// </summary>
        private static readonly BusinessRuleExecutionOrderComparer executionOrderComparer = new BusinessRuleExecutionOrderComparer();

        /// <summary>
        /// Orders results by operation type, then ascending priority, then adm-ObjectID bytes, then
        /// objectGuid bytes, and finally the default comparer. A null result sorts before any
        /// non-null one.
        /// </summary>
        private class BusinessRuleExecutionOrderComparer : IComparer<AdmSearchResult>
        {
            private const int xLessY = -1;
            private const int xEqualY = 0;
            private const int xGreaterY = 1;

            public int Compare(AdmSearchResult x, AdmSearchResult y)
            {
                if (x == null)
                {
                    if (y != null)
                        return xLessY;

                    return xEqualY;
                }

                if (y == null)
                    return xGreaterY;


                // A result without an operation type yields null here; two nulls compare equal in
                // the first step of CompareOperationTypes.
                string xOperationType = null;
                if (x.ContainsProperty("adm-OperationType"))
                    xOperationType = (string)x.Properties["adm-OperationType"].Values[0];

                string yOperationType = null;
                if (y.ContainsProperty("adm-OperationType"))
                    yOperationType = (string)y.Properties["adm-OperationType"].Values[0];

                int cmpOperationType = CompareOperationTypes(xOperationType, yOperationType);
                if (cmpOperationType != 0)
                    return cmpOperationType;


                // Missing priority defaults to Int32.MaxValue, so such rules land after all
                // numbered peers and are the ones SortBusinessRules detects for renumbering.
                int xPriority = Int32.MaxValue;
                if (x.ContainsProperty("adm-Priority"))
                    xPriority = (int)x.Properties["adm-Priority"].Values[0];

                int yPriority = Int32.MaxValue;
                if (y.ContainsProperty("adm-Priority"))
                    yPriority = (int)y.Properties["adm-Priority"].Values[0];

                // Priority order is ascending, so a lower number runs earlier; a rule without a
                // priority gets Int32.MaxValue and sorts after every rule that has one. The
                // values are compared rather than subtracted, so a priority of -1 (as written by
                // Copy) against Int32.MaxValue cannot wrap.
                if (xPriority != yPriority)
                    return xPriority < yPriority ? xLessY : xGreaterY;


                // Tries adm-ObjectID first and falls back to objectGuid only when both results
                // lack the ID. When exactly one side has the value, the side without it sorts
                // first.
                foreach (string prop in new[] { "adm-ObjectID", "objectGuid" })
                {
                    byte[] xVal = null;
                    if (x.ContainsProperty(prop))
                        xVal = (byte[])x.Properties[prop].Values[0];

                    byte[] yVal = null;
                    if (y.ContainsProperty(prop))
                        yVal = (byte[])y.Properties[prop].Values[0];

                    if (xVal != null && yVal != null)
                        return ByteArrayComparer.Default.Compare(xVal, yVal);

                    if (xVal == null && yVal != null)
                        return xLessY;

                    if (xVal != null)
                        return xGreaterY;
                }


                // Reached only when both results lack both byte identifiers.
                return Comparer<AdmSearchResult>.Default.Compare(x, y);
            }

            /// <summary>
            /// Operation types that are equal ignoring case return 0. Known types run in weight
            /// order create, set properties, change membership and come before unknown ones. Two
            /// unknown types fall back to the case-insensitive ordinal order. Example: "Set
            /// Properties" against "create" gives 2 - 1 = 1, so create sorts first; "delete"
            /// against "create" returns 1 because only y is weighted.
            /// </summary>
            private int CompareOperationTypes(string x, string y)
            {
                int cmp = StringComparer.OrdinalIgnoreCase.Compare(x, y);
                if (cmp == xEqualY)
                    return cmp;


                if (operationTypeWeights.ContainsKey(x))
                {
                    if (!operationTypeWeights.ContainsKey(y))
                        return xLessY;

                    int xOpTypeWeight = operationTypeWeights[x];
                    int yOpTypeWeight = operationTypeWeights[y];

                    // The weights are 1 to 3, so the subtraction cannot overflow and its sign
                    // gives the order.
                    return xOpTypeWeight - yOpTypeWeight;
                }
                else if (operationTypeWeights.ContainsKey(y))
                {
                    return xGreaterY;
                }


                return cmp;
            }

            /// <summary>
            /// Case-insensitive keys match the case-insensitive equality check above.
            /// </summary>
            private readonly Dictionary<string, int> operationTypeWeights = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
            {
                { "create", 1 },
                { "set properties", 2 },
                { "change membership", 3 },
            };
        }

        /// <summary>
        /// For a custom command, the command ID of its pipelined form becomes the holder ID of the
        /// collection; any other rule gets a null holder ID. Items are sorted conditioned-action
        /// containers.
        /// </summary>
        public static AdmCollectionBase CreateConditionedActions(IAdmObject rule)
        {
            string holderId = null;
            IAdmCustomCommand customCommand = rule as IAdmCustomCommand;
            if (customCommand != null)
                holderId = AdsiHelper.GetPipelined<IAdmCustomCommand>(customCommand, false).CommandID;

            return AdmCollectionBase.Create(new AdmCollectionSettings(rule, "adm-ConditionedActions")
            {
                DefaultItemObjectClass = "adm-ConditionedActionsContainer",
                CanManageItems = true,
                Sorted = true,
                HolderId = holderId
            });
        }

        /// <summary>
        /// Unlike the conditioned-actions collection, scope items are kept unsorted.
        /// </summary>
        public static AdmCollectionBase CreateActivityScopeItems(IAdmObject rule)
        {
            return AdmCollectionBase.Create(new AdmCollectionSettings(rule, "adm-ActivityScopeItems")
            {
                DefaultItemObjectClass = "adm-ActivityScopeItem",
                CanManageItems = true,
                Sorted = false
            });
        }

        /// <summary>
        /// Disabled is stored inverted as adm-Enabled. Only the COM error code handled below maps
        /// to "not disabled"; every other COM error propagates.
        /// </summary>
        public static bool GetDisabled(IAdmObject rule)
        {
            try
            {
                return !(bool)((IADs)rule).Get("adm-Enabled");
            }
            catch (COMException e)
            {
                if (e.ErrorCode == -2147463155)
                {
                    // attribute has not been set
                    return false;
                }

                throw;
            }
        }

        /// <summary>
        /// Generates a fresh GUID for each call; see the overload for when it is actually written.
        /// </summary>
        public static void SetObjectId(WritePropertiesContext writePropertiesContext)
        {
            SetObjectId(writePropertiesContext, Guid.NewGuid());
        }

        /// <summary>
        /// Queues adm-ObjectID as a 16-byte octet string in the pending write set. If an ID is
        /// already queued, the call does nothing, so an explicitly supplied ID is not overwritten.
        /// </summary>
        public static void SetObjectId(WritePropertiesContext writePropertiesContext, Guid value)
        {
            if (writePropertiesContext == null)
                throw new ArgumentNullException(nameof(writePropertiesContext));


            if (writePropertiesContext.PropertiesToWrite.ContainsKey("adm-ObjectID"))
                return;


            var modification = new PropertyModification(
                "adm-ObjectID", ADSTYPEENUM.ADSTYPE_OCTET_STRING,
                ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, new object[] { value.ToByteArray() });

            writePropertiesContext.PropertiesToWrite.Add("adm-ObjectID", modification);
        }

        /// <summary>
        /// Searches the rule's peers excluding itself and returns one more than the highest
        /// priority, or 1 when there are none. Example: peers with priorities 1, 2 and 5 give 6.
        /// </summary>
        public static int GetNextExecutionOrder(IAdmBusinessRule rule)
        {
            DirectorySearcher searcher = CreatePeerSearcher(rule, true);
            int executionOrder = 0;
            using (ISearchResultIterator searchResults = searcher.ExecuteSearch())
            {
                AdmSearchResult[] results = searchResults.FetchAll();
                if (!results.IsNullOrEmpty())
                {
                    // Get the highest priority.
                    bool needsUpdate = SortBusinessRules(results, true);
                    AdmSearchResult result = results[results.Length - 1];
                    // With no renumbering, every result still carries its priority, so the value
                    // is read straight from the search result.
                    if (!needsUpdate)
                    {
                        executionOrder = (int)result.Properties["adm-Priority"].Values[0];
                    }
                    else
                    {
                        // After renumbering, the loaded search result holds the old value, so the
                        // saved object is bound again. The last rule then has priority equal to
                        // the peer count n, giving n + 1.
                        IAdmObject lastObject = AdmObjectBinder.BindToObject(result, (ClientContext)null, false);
                        executionOrder = (int)((IADs)lastObject).Get("adm-Priority");
                    }
                }

                return executionOrder + 1;
            }
        }

        /// <summary>
        /// Unlike GetNextExecutionOrder, the search includes the rule itself and never rewrites
        /// priorities. Returns null when nothing matches. Each result is bound with the caller's
        /// client context and pipelined flag.
        /// </summary>
        public static IAdmBusinessRule[] GetBusinessRulesInExecutionOrder(IAdmObject rule)
        {
            DirectorySearcher searcher = CreatePeerSearcher((IAdmBusinessRule)rule, false);
            using (ISearchResultIterator searchResults = searcher.ExecuteSearch())
            {
                AdmSearchResult[] results = searchResults.FetchAll();
                if (results.IsNullOrEmpty())
                    return null;

                SortBusinessRules(results, false);
                var businessRules = new List<IAdmBusinessRule>(results.Length);
                foreach (AdmSearchResult result in results)
                {
                    try
                    {
                        IAdmObject obj = AdmObjectBinder.BindToObject(result, rule.ObjectInfo.ClientContext, rule.Pipelined);
                        businessRules.Add((IAdmBusinessRule)obj);
                    }
                    catch (COMException e)
                    {
                        // For this one error code, a null entry is added instead of the rule, so
                        // the array keeps one slot per sorted result in execution order.
                        if (e.ErrorCode == ComHresult.FromWin32(8240))
                        {
                            businessRules.Add(null);
                        }
                        else
                        {
                            throw;
                        }
                    }
                }

                return businessRules.ToArray();
            }
        }

        // Returns whether changes were made.
        public static bool SortBusinessRules(AdmSearchResult[] searchResults, bool allowUpdate)
        {
            if (searchResults == null || searchResults.Length == 0)
                return false;


            Array.Sort(searchResults, executionOrderComparer);

            bool modified = false;
            if (allowUpdate)
            {
                foreach (AdmSearchResult result in searchResults)
                {
                    // One incomplete result is enough to trigger renumbering of the whole array,
                    // so the priorities stay consecutive.
                    if (!result.ContainsProperty("adm-Priority") || !result.ContainsProperty("adm-ObjectID"))
                    {
                        modified = true;
                        break;
                    }
                }

                if (modified)
                {
                    for (int i = 0; i < searchResults.Length; i++)
                    {
                        IAdmObject obj = AdmObjectBinder.BindToObject(searchResults[i], (ClientContext)null, false);
                        if (AdsiHelper.GetAttributeValue<byte[]>(obj, "adm-ObjectID", null, false) == null)
                            ((IADs)obj).Put("adm-ObjectID", Guid.NewGuid().ToByteArray());

                        ((IADs)obj).Put("adm-Priority", (i + 1));
                        ((IADs)obj).SetInfo();
                    }
                }
            }

            return modified;
        }

        /// <summary>
        /// Builds a search of the BusinessRules container for rules whose adm-ObjectType and
        /// adm-AdditionalObjectType both equal one of this rule's types. Matches must also share
        /// the same operation type and execution moment. With exclude set, the rule itself is
        /// filtered out by objectGuid.
        /// </summary>
        private static DirectorySearcher CreatePeerSearcher(IAdmBusinessRule rule, bool exclude)
        {
            ExceptionHelper.ThrowIfNull(rule, nameof(rule));

            var ruleObj = (IAdmObject)rule;
            string additionalObjType = AdsiHelper.GetAttributeValue<string>(ruleObj, "adm-AdditionalObjectType", null, false);
            // The additional type is included only when non-empty, so the OR lists hold one or two
            // values.
            var objTypes = string.IsNullOrEmpty(additionalObjType) ? new[] { rule.ObjectType } : new[] { rule.ObjectType, additionalObjType };

            var objectTypeFilterCondition = new CompoundCriteriaItem
            {
                LogicalOperator = LogicalOperator.And,
                Items =
                {
                    new CompoundCriteriaItem
                    {
                        LogicalOperator = LogicalOperator.And,
                        Items =
                        {
                            new SimpleCriteriaItem { Property = "adm-ObjectType", Operator = "eq", ValueLogicalOperator = LogicalOperator.Or }
                            .AddValues<string>(objTypes),
                            new SimpleCriteriaItem { Property = "adm-AdditionalObjectType", Operator = "eq", ValueLogicalOperator = LogicalOperator.Or }
                            .AddValues<string>(objTypes),
                        }
                    },
                    new SimpleCriteriaItem { Property = "adm-OperationType", Operator = "eq", Values = { rule.OperationType } },
                    new SimpleCriteriaItem { Property = "adm-ExecutionMoment", Operator = "eq", Values = { (int)rule.ExecutionMoment } },
                }
            };
            if (exclude)
            {
                objectTypeFilterCondition.Add(new SimpleCriteriaItem
                {
                    Property = "objectGuid",
                    Operator = "ne",
                    Values = { ruleObj.ObjectInfo.ObjectGuid },
                });
            }

            // The server sorts by priority, but callers still sort again with the comparer, which
            // also orders by operation type and identifiers.
            return DirectorySearcherBuilder.Default(BackendInfo.GetContainerPath("BusinessRules"))
                .AddPropertiesToLoad(PropertiesForSorting)
                .Sort(new AdmSortOption("adm-Priority", AdmSortDirection.Ascending))
                .Criteria(new Directory.Criteria.Criteria().AddType(
                    "adm-BusinessRule",
                    objectTypeFilterCondition))
                .Build();
        }
    }
    #region Daldalio.Adaxes.BusinessRules.AdmBusinessRule

    /// <summary>
    /// COM-facing wrapper for a business rule. RuleName and IsInScope delegate to the wrapped
    /// object, while the other properties read and write attributes through this wrapper.
    /// </summary>
    [ComVisible(true)]
    public class AdmBusinessRulePipelined : AdmContainerPipelined, IAdmBusinessRule
    {
        public AdmBusinessRulePipelined(AdmBusinessRule nonPipelinedObject) : base(nonPipelinedObject) { }

        /// <summary>
        /// The copy gets priority -1, which the comparer places before every rule with a positive
        /// priority.
        /// </summary>
        public override IAdmObject Copy(string targetPath)
        {
            IAdmObject obj = base.Copy(targetPath);
            ((IADs)obj).Put("adm-Priority", -1);
            return obj;
        }

        public string RuleName
        {
            get { return ((IAdmBusinessRule)NonPipelinedObject).RuleName; }
        }

        public string Description
        {
            get { return Get("description") as string; }
            set { Put("description", value); }
        }

        public string ObjectType
        {
            get { return Get("adm-ObjectType") as string; }
            set { Put("adm-ObjectType", value); }
        }

        public string AdditionalObjectType
        {
            get { return Get("adm-AdditionalObjectType") as string; }
            set { Put("adm-AdditionalObjectType", value); }
        }

        public string OperationType
        {
            get { return Get("adm-OperationType") as string; }
            set { Put("adm-OperationType", value); }
        }

        public ADM_BUSINESSRULEEXECMOMENT_ENUM ExecutionMoment
        {
            get { return (ADM_BUSINESSRULEEXECMOMENT_ENUM)Get("adm-ExecutionMoment"); }
            set { Put("adm-ExecutionMoment", (int)value); }
        }

        private AdmCollectionBase actions;
        /// <summary>
        /// Built on first access and cached for the life of this wrapper instance.
        /// </summary>
        public IAdmCollection ConditionedActions
        {
            get { return actions ?? (actions = AdmBusinessRuleHelper.CreateConditionedActions(this)); }
        }

        private AdmCollectionBase scopeItems;
        public IAdmCollection ActivityScopeItems
        {
            get { return scopeItems ?? (scopeItems = AdmBusinessRuleHelper.CreateActivityScopeItems(this)); }
        }

        /// <summary>
        /// Writes the inverse into adm-Enabled, matching how GetDisabled reads it.
        /// </summary>
        public bool Disabled
        {
            get { return AdmBusinessRuleHelper.GetDisabled(this); }
            set { Put("adm-Enabled", !value); }
        }

        public bool IsInScope(IAdmTop obj)
        {
            return ((IAdmBusinessRule)NonPipelinedObject).IsInScope(obj);
        }

        /// <summary>
        /// Returns a pipelined search built from this rule's parameters and bound to this wrapper's
        /// client context.
        /// </summary>
        public object FindAffectedObjects()
        {
            return new AdmDirectorySearchPipelined(
                FindAffectedObjectsHelper.GetFindAffectedObjectsSearchParameters(this, false),
                this.ObjectInfo.ClientContext);
        }

        public IAdmBusinessRule[] GetBusinessRulesInExecutionOrder()
        {
            return AdmBusinessRuleHelper.GetBusinessRulesInExecutionOrder(this);
        }
    }

    #endregion

    #region Daldalio.Adaxes.BusinessRules.AdmConditionedActions

    /// <summary>
    /// Conditioned-action block: a set of conditions combined by a logical operation, with actions,
    /// else-if blocks and else actions, each held as a lazily created child collection.
    /// </summary>
    [DirectoryObjectType("adm-ConditionedActionsContainer")]
    public class AdmConditionedActions : AdmContainer, IAdmBusinessRuleConditionedActions2, IHolderInfo
    {
        /// <summary>
        /// Pairs the pipelined wrapper type with the interface it exposes; it is shared by every
        /// instance.
        /// </summary>
        private static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(typeof(AdmConditionedActionsPipelined), typeof(IAdmBusinessRuleConditionedActions));

        /// <summary>
        /// Passed into each child collection when it is first created. Set HolderId before the
        /// first collection access, because collections already cached keep the value they were
        /// built with.
        /// </summary>
        private string holderId;

        public AdmConditionedActions()
            : base() { }

        public AdmConditionedActions(AdmObjectInfo objectInfo, AdmSearchResult entry)
            : base(objectInfo, entry) { }

        public override AdmObjectTypeInfo ObjectTypeInfo
        {
            get { return objectTypeInfo; }
        }

        /// <summary>
        /// Wraps this object; the wrapper forwards HolderId back here.
        /// </summary>
        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            return new AdmConditionedActionsPipelined(this);
        }

        private AdmCollectionBase conditionCollection;
        public IAdmCollection Conditions
        {
            get { return conditionCollection ?? (conditionCollection = AdmConditionedActionsHelper.CreateConditions(this, holderId)); }
        }

        public ADM_LOGICALOPERATION_ENUM ConditionsLogicalOperation
        {
            get { return (ADM_LOGICALOPERATION_ENUM)Get("adm-ConditionLogicalOperation"); }
            set { Put("adm-ConditionLogicalOperation", (int)value); }
        }

        private AdmCollectionBase actionCollection;
        public IAdmCollection Actions
        {
            get { return actionCollection ?? (actionCollection = AdmConditionedActionsHelper.CreateActions(this, holderId)); }
        }

        private AdmCollectionBase elseIfConditionedActionsCollection;
        public IAdmCollection ElseIfConditionedActions
        {
            // Else-if items default to the conditioned-actions container class, so each branch
            // nests its own conditions and actions.
            get { return elseIfConditionedActionsCollection ?? (elseIfConditionedActionsCollection = AdmConditionedActionsHelper.CreateElseIfConditionedActions(this, holderId)); }
        }

        private AdmCollectionBase elseActionCollection;
        public IAdmCollection ElseActions
        {
            get { return elseActionCollection ?? (elseActionCollection = AdmConditionedActionsHelper.CreateElseActions(this, holderId)); }
        }

        public void PingIAdmBusinessRuleConditionedActions2()
        {
        }

        #region IHolderInfo

        public string HolderId
        {
            get { return holderId; }
            set { holderId = value; }
        }

        #endregion
    }

    /// <summary>
    /// Creates the four child collections of a conditioned-action block. All of them are sorted,
    /// allow item management and carry the holder ID.
    /// </summary>
    internal static class AdmConditionedActionsHelper
    {
        public static AdmCollectionBase CreateConditions(IAdmObject conditionedActions, string holderId)
        {
            return AdmCollectionBase.Create(new AdmCollectionSettings(conditionedActions, "adm-Conditions")
            {
                CanManageItems = true,
                Sorted = true,
                HolderId = holderId
            });
        }

        public static AdmCollectionBase CreateActions(IAdmObject conditionedActions, string holderId)
        {
            return AdmCollectionBase.Create(new AdmCollectionSettings(conditionedActions, "adm-Actions")
            {
                CanManageItems = true,
                Sorted = true,
                HolderId = holderId
            });
        }

        public static AdmCollectionBase CreateElseIfConditionedActions(IAdmObject conditionedActions, string holderId)
        {
            return AdmCollectionBase.Create(new AdmCollectionSettings(conditionedActions, "adm-ElseIfConditionedActions")
            {
                DefaultItemObjectClass = "adm-ConditionedActionsContainer",
                CanManageItems = true,
                Sorted = true,
                HolderId = holderId
            });
        }
        public static AdmCollectionBase CreateElseActions(IAdmObject conditionedActions, string holderId)
        {
            return AdmCollectionBase.Create(new AdmCollectionSettings(conditionedActions, "adm-ElseActions")
            {
                CanManageItems = true,
                Sorted = true,
                HolderId = holderId
            });
        }
    }

    /// <summary>
    /// COM-facing wrapper whose collections are created against the wrapper itself and cached
    /// separately from those of the wrapped object.
    /// </summary>
    [ComVisible(true)]
    public class AdmConditionedActionsPipelined : AdmContainerPipelined, IAdmBusinessRuleConditionedActions2, IHolderInfo
    {
        public AdmConditionedActionsPipelined(AdmConditionedActions nonPipelinedObject) : base(nonPipelinedObject) { }


        private AdmCollectionBase conditionCollection;
        public IAdmCollection Conditions
        {
            get { return conditionCollection ?? (conditionCollection = AdmConditionedActionsHelper.CreateConditions(this, HolderId)); }
        }

        public ADM_LOGICALOPERATION_ENUM ConditionsLogicalOperation
        {
            get { return (ADM_LOGICALOPERATION_ENUM)Get("adm-ConditionLogicalOperation"); }
            set { Put("adm-ConditionLogicalOperation", (int)value); }
        }

        private AdmCollectionBase actionCollection;
        public IAdmCollection Actions
        {
            get { return actionCollection ?? (actionCollection = AdmConditionedActionsHelper.CreateActions(this, HolderId)); }
        }

        private AdmCollectionBase elseIfConditionedActionsCollection;
        public IAdmCollection ElseIfConditionedActions
        {
            get { return elseIfConditionedActionsCollection ?? (elseIfConditionedActionsCollection = AdmConditionedActionsHelper.CreateElseIfConditionedActions(this, HolderId)); }
        }

        private AdmCollectionBase elseActionCollection;
        public IAdmCollection ElseActions
        {
            get { return elseActionCollection ?? (elseActionCollection = AdmConditionedActionsHelper.CreateElseActions(this, HolderId)); }
        }

        public void PingIAdmBusinessRuleConditionedActions2()
        {
        }

        /// <summary>
        /// Stored on the wrapped object, so the wrapper and the wrapped object always report the
        /// same holder ID.
        /// </summary>
        public string HolderId
        {
            get { return ((IHolderInfo)NonPipelinedObject).HolderId; }
            set { ((IHolderInfo)NonPipelinedObject).HolderId = value; }
        }
    }

    #endregion
}
