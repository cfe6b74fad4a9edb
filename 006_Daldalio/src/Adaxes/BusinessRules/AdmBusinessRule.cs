/*
 * Represents a business rule stored as a directory object. Its typed properties map to directory
 * attributes, and its lists of conditioned actions and activity scope items are built on first
 * access. Before the base class writes, the create and modify hooks adjust "adm-Priority". On
 * create, a priority is added if the caller supplied none. In either hook, a single-value update
 * of -1 is replaced with the next execution order from AdmBusinessRuleHelper. Copy writes that
 * same -1 marker onto the new rule.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.ActivityScope;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BusinessRules
{
	[DirectoryObjectType("adm-BusinessRule")]
	public class AdmBusinessRule : AdmContainer, IAdmBusinessRule
	{
        /// <summary>
        /// Built on first access by the ConditionedActions and ActivityScopeItems getters, then
        /// reused, so each instance returns the same collection object on every later call.
        /// </summary>
        private AdmCollectionBase actions;
        private AdmCollectionBase scopeItems;

        /// <summary>
        /// One static instance shared by every business rule. It pairs the pipelined wrapper type
        /// with the interface it exposes.
        /// </summary>
        private static readonly AdmObjectTypeInfo objectTypeInfo =
            new AdmObjectTypeInfo(typeof (AdmBusinessRulePipelined), typeof (IAdmBusinessRule));

        public AdmBusinessRule()
        {}

        public AdmBusinessRule(AdmObjectInfo objectInfo, AdmSearchResult entry) :
            base(objectInfo, entry)
        {}

        public override AdmObjectTypeInfo ObjectTypeInfo
        {
            get { return objectTypeInfo; }
        }

        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            return new AdmBusinessRulePipelined(this);
        }

        #region Create / Modify hooks

        /// <summary>
        /// Order matters here. The object id and the priority are added to the pending properties
        /// before base.CreateObject runs, so they are part of the same write. Passing true assigns
        /// a priority even when the caller set none.
        /// </summary>
        protected override void CreateObject(WritePropertiesContext writePropertiesContext)
        {
            ExceptionHelper.ThrowIfNull(writePropertiesContext, "writePropertiesContext");

            AdmBusinessRuleHelper.SetObjectId(writePropertiesContext);
            UpdateExecutionOrder(writePropertiesContext, true);
            base.CreateObject(writePropertiesContext);
        }

        /// <summary>
        /// Passing false means a modify that doesn't touch "adm-Priority" leaves it as it is. Only
        /// an explicit single-value update of -1 causes a new execution order to be computed.
        /// </summary>
        protected override void ModifyObject(WritePropertiesContext writePropertiesContext)
        {
            ExceptionHelper.ThrowIfNull(writePropertiesContext, "writePropertiesContext");

            UpdateExecutionOrder(writePropertiesContext, false);
            base.ModifyObject(writePropertiesContext);
        }

        #endregion Create / Modify hooks

		public override IAdmObject Copy(string targetPath)
		{
			// -1 is the marker that UpdateExecutionOrder looks for. When it is written as a
			// single-value update, it is swapped for the next execution order instead of being
			// stored.
			IAdmObject newRule = base.Copy(targetPath);
            // copy the rule with lowest priority
            ((IADs)newRule).Put("adm-Priority", -1);

			return newRule;
		}

        #region IAdmBusinessRule

		public string RuleName
		{
		    get
		    {
		        // The name is parsed as a relative distinguished name, and only its value part is
		        // returned.
		        Rdn rdn = new Rdn(Name);
		        return rdn.Value;
		    }
		}

        public string Description
        {
            get { return Get("description") as string; }
            set { this.Put("description", value); }
        }

        public string ObjectType
        {
            get { return Get("adm-ObjectType") as string; }
            set { this.Put("adm-ObjectType", value); }
        }

        public string AdditionalObjectType
        {
            get { return Get("adm-AdditionalObjectType") as string; }
            set { this.Put("adm-AdditionalObjectType", value); }
        }

        public string OperationType
        {
            get { return Get("adm-OperationType") as string; }
            set { this.Put("adm-OperationType", value); }
        }

        public ADM_BUSINESSRULEEXECMOMENT_ENUM ExecutionMoment
        {
            get { return (ADM_BUSINESSRULEEXECMOMENT_ENUM) Get("adm-ExecutionMoment"); }
            set { this.Put("adm-ExecutionMoment", (int) value); }
        }

        public IAdmCollection ConditionedActions
        {
            get { return this.actions ?? (actions = AdmBusinessRuleHelper.CreateConditionedActions(this)); }
        }

        public IAdmCollection ActivityScopeItems
        {
            get { return this.scopeItems ?? (scopeItems = AdmBusinessRuleHelper.CreateActivityScopeItems(this)); }
        }

        /// <summary>
        /// Reading goes through the helper, but writing stores the inverse in "adm-Enabled", so
        /// setting Disabled to true writes false.
        /// </summary>
        public bool Disabled
        {
            get { return AdmBusinessRuleHelper.GetDisabled(this); }
            set { Put("adm-Enabled", !value); }
        }

        public bool IsInScope(IAdmTop obj)
        {
            ExceptionHelper.ThrowIfNull(obj, "obj");

            string[] actScopeItems;
            try
            {
                // A missing attribute is turned into an empty array instead of an error. Any other
                // COM error is rethrown unchanged.
                actScopeItems = AdsiConvert.ToArray<string>(GetEx("adm-ActivityScopeItems"));
            }
            catch (COMException ex)
            {
                // property not found
                if (ex.ErrorCode == unchecked((int) 0x8000500D))
                {
                    actScopeItems = new string[0];
                }
                else
                {
                    throw;
                }
            }

            ActivityScope scope = new ActivityScope(actScopeItems);
            return scope.IsInScope(obj);
        }

        public object FindAffectedObjects()
        {
            // The search parameters are derived from this rule and run in the rule's own client
            // context. The caller receives the built searcher typed as object.
            return DirectorySearcherBuilder.WithParameters(
                FindAffectedObjectsHelper.GetFindAffectedObjectsSearchParameters(this, false),
                this.ObjectInfo.ClientContext,
                false
            ).Build();
        }

        public IAdmBusinessRule[] GetBusinessRulesInExecutionOrder()
        {
            return AdmBusinessRuleHelper.GetBusinessRulesInExecutionOrder(this);
        }

        #endregion IAdmBusinessRule

        /// <summary>
        /// There are three cases. If "adm-Priority" is absent, an order is assigned only when
        /// setIfEmpty is true. If it is a single-value update of -1, the computed order replaces
        /// it. Anything else is written exactly as given.
        /// </summary>
        private void UpdateExecutionOrder(WritePropertiesContext context, bool setIfEmpty)
        {
            // if the priority should have not been changed
            if (!context.PropertiesToWrite.ContainsKey("adm-Priority"))
            {
                if (setIfEmpty)
                {
                    SetExecutionOrder(context);
                }
                return;
            }

            PropertyModification property = context.PropertiesToWrite["adm-Priority"];
            // Example: Copy's Put of -1 arrives as an update with one value, -1, so the order is
            // recomputed. A value of 5, two values, or any other operation is left untouched. If
            // Values is null, the ?. yields null, the count test fails, and nothing changes.
            bool shouldUpdateOrder = property.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE &&
                                     property.Values?.Count == 1 && (int)property.Values[0] == -1;
            if (!shouldUpdateOrder)
			{
                return;
            }

			// removing the lowest priority marker value from collection, it shouldn't appear in directory
			context.PropertiesToWrite.Remove("adm-Priority");

			// set priority to proper value
			SetExecutionOrder(context);
        }

        private void SetExecutionOrder(WritePropertiesContext context)
		{
			// The helper computes the next order from this rule. The result is written as a single
			// integer value with an update operation.
			int executionOrder = AdmBusinessRuleHelper.GetNextExecutionOrder(this);
			PropertyModification newPriority = new PropertyModification(
                "adm-Priority", ADSTYPEENUM.ADSTYPE_INTEGER,
                ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                new object[] { executionOrder });

            context.PropertiesToWrite.Add("adm-Priority", newPriority);
        }
    }
}
