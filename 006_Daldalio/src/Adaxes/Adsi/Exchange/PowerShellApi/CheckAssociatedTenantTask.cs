/*
 * Runs on its own thread and clears Microsoft 365 association properties from objects whose
 * recorded tenant no longer matches. For each registered tenant, it collects the objects whose
 * extending records name that tenant. It then walks the tenant's associated objects and resets any
 * whose recorded tenant is not backed by such a record. Records left unmatched are resolved
 * through a search that includes deleted objects, and their extending objects are reset. Last,
 * extending objects that name an unregistered tenant are reset. An abort stops the work at the
 * next check.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.ExtendingObjects;
using Daldalio.Adaxes.Utils;
using Task = Daldalio.Adaxes.Utils.Task;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
    /// <summary>
    /// Performs consistency check for associating of objects with turned off Microsoft 365 tenants.
    /// </summary>
    internal class CheckAssociatedTenantTask : Task
    {
        /// <summary>
        /// Returned by ToString as the task's display name.
        /// </summary>
        private const string taskName = "Check Associated Microsoft 365 Tenant";
        private readonly Microsoft365.IM365TenantManager tenantManager;
        private readonly IExtendingObjectFetcher extendingObjectFetcher;


        public CheckAssociatedTenantTask(Microsoft365.IM365TenantManager tenantManager, IExtendingObjectFetcher extendingObjectFetcher)
        {
            this.tenantManager = tenantManager;
            this.extendingObjectFetcher = extendingObjectFetcher;
        }

        #region Task Members

        public override TaskExecutionMode ExecutionMode
        {
            get { return TaskExecutionMode.SeparateThread; }
        }

        /// <summary>
        /// Tenants are processed one at a time, and the unregistered-tenant sweep runs only after
        /// the loop. An abort inside ProcessTenant ends only that tenant; the check at the top of
        /// the next pass ends the loop.
        /// </summary>
        public override void Execute()
        {
            IList<Microsoft365.M365Tenant> registeredTenants = this.tenantManager.GetRegisteredTenants();
            foreach (Microsoft365.M365Tenant tenant in registeredTenants)
            {
                if (Aborted)
                {
                    return;
                }

                this.ProcessTenant(tenant);
            }

            ResetUnregisteredTenantsObjects(registeredTenants);
        }

        public override string ToString()
        {
            return taskName;
        }

        #endregion

        /// <summary>
        /// Builds the set of object GUIDs recorded as associated with this tenant. It then removes
        /// from the set each GUID the tenant's own search confirms. What remains is recorded but
        /// not confirmed, and those objects are reset too.
        /// </summary>
        private void ProcessTenant(Microsoft365.M365Tenant tenant)
        {
            var validExtendingObjectsGuids = new System.Collections.Generic.HashSet<Guid>();

            // Matches extending records whose last known tenant id equals this tenant's id.
            Directory.Criteria.Criteria criteria = Directory.Criteria.Criteria.Create("adm-O365LastKnownAssociatedTenantId", new[] { tenant.Id }, "*");
            foreach (Search.AdmSearchResult result in extendingObjectFetcher.FetchExtendingObjects(criteria, new[] { "adm-ExtendingObjectGuid" }, false))
            {
                if (Aborted)
                {
                    return;
                }

                // Records without an extending GUID cannot be matched and are skipped.
                if (result.Properties.Contains("adm-ExtendingObjectGuid"))
                {
                    byte[] bytes = (byte[])result.Properties["adm-ExtendingObjectGuid"].Value;
                    validExtendingObjectsGuids.Add(new Guid(bytes));
                }
            }

            foreach (Search.AdmSearchResult result in tenant.GetAssociatedObjectsSearcher(new[] { "objectGuid", "objectClass" }))
            {
                if (Aborted)
                {
                    return;
                }

                if (result.Properties.Contains("objectGuid"))
                {
                    byte[] bytes = (byte[])result.Properties["objectGuid"].Value;
                    Guid objectGuid = new Guid(bytes);

                    // Removing a confirmed GUID leaves the set holding only records the tenant did
                    // not return.
                    if (validExtendingObjectsGuids.Contains(objectGuid))
                    {
                        validExtendingObjectsGuids.Remove(objectGuid);
                        continue;
                    }

                    IAdmObject admObject = AdmObjectBinder.BindToObject(result, null, false);
                    // Only objects that still carry a recorded tenant id are written, so objects
                    // with nothing to clear get no SetInfo.
                    if (AdsiHelper.GetGuidAttributeValue(admObject, "adm-O365LastKnownAssociatedTenantId", false) != null)
                    {
                        ResetM365ExchangeProperties(admObject);
                    }

                }
            }

            // Leftover GUIDs are looked up everywhere, deleted objects included, with results not
            // cached. The reset is then applied to each one's extending object, fetched by GUID.
            if (validExtendingObjectsGuids.Count != 0)
            {
                foreach (Search.AdmSearchResult result in Search.DirectorySearcherBuilder.Everywhere()
                    .DoNotCacheResults()
                    .AddPropertiesToLoad("objectGuid")
                    .Criteria(Directory.Criteria.Criteria.Create(validExtendingObjectsGuids, "*"))
                    .Tombstone(true)
                    .Build())
                {
                    if (Aborted)
                    {
                        return;
                    }

                    Guid? objectGuid = result.GetObjectGuid();
                    if (objectGuid != null)
                    {
                        Search.AdmSearchResult valid = extendingObjectFetcher.FetchExtendingObject(objectGuid.Value, new[] { "objectClass", "objectGuid" });
                        if (valid != null)
                        {
                            ResetM365ExchangeProperties(AdmObjectBinder.BindToObject(valid, null, false));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets extending objects whose tenant id is set but equals no registered tenant. With no
        /// registered tenants, only the not-empty clause applies, so every object with a recorded
        /// tenant is reset.
        /// </summary>
        private void ResetUnregisteredTenantsObjects(IList<Microsoft365.M365Tenant> registeredTenants)
        {
            Directory.Criteria.Criteria criteria = new Directory.Criteria.Criteria();
            criteria.AddType("*", new CompoundCriteriaItem()
            {
                LogicalOperator = LogicalOperator.And,
                Items ={
                            new SimpleCriteriaItem() { Property = "adm-O365LastKnownAssociatedTenantId", Operator = "empty", Values = { false } },
                           },
            });

            // The "ne" values are ANDed. With tenants A and B, a match needs an id that is neither
            // A nor B.
            if (registeredTenants.Count > 0)
            {
                SimpleCriteriaItem excludingRegisteredClause = new SimpleCriteriaItem()
                {
                    Property = "adm-O365LastKnownAssociatedTenantId",
                    Operator = "ne",
                    ValueLogicalOperator = LogicalOperator.And
                };

                foreach (Microsoft365.M365Tenant registeredTenant in registeredTenants)
                {
                    excludingRegisteredClause.AddValue(registeredTenant.Id.ToByteArray());
                }

                criteria["*"].Items.Add(excludingRegisteredClause);
            }

            foreach (Search.AdmSearchResult result in extendingObjectFetcher.FetchExtendingObjects(criteria, new[] { "objectClass", "objectGuid" }, false))
            {
                if (Aborted)
                {
                    return;
                }
                IAdmObject obj = AdmObjectBinder.BindToObject(result, null, false);
                ResetM365ExchangeProperties(obj);
            }
        }

        /// <summary>
        /// Clears all five Microsoft 365 association properties and commits them with a single
        /// SetInfo.
        /// </summary>
        private static void ResetM365ExchangeProperties(IAdmObject admObject)
        {
            admObject.Put("adm-O365LastKnownAssociatedTenantId", null);
            admObject.Put("adm-O365ExchangeRecipientType", null);
            admObject.Put("adm-O365ExchangeRecipientTypeDetails", null);
            admObject.Put("adm-O365ExchangeObjectId", null);
            admObject.Put("adm-O365ObjectId", null);
            admObject.SetInfo();
        }
    }
}
