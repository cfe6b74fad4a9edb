/*
 * Pairs a directory object with its counterpart in the other directory type, on-premise against
 * Azure AD, wrapping each in an ExtendingObjectSyncDecorator; the secondary stays null when no
 * partner is found. A partner is either looked up by querying extending objects that share any
 * adm-ExtendingObjectSyncIds value with the primary, or chosen from candidates the caller
 * supplies. For an Azure AD primary a candidate matches when its adm-ExtendingObjectGuid equals a
 * GUID decoded from the primary's sync ids. For an on-premise primary a candidate matches when its
 * sync ids contain the primary's encoded adm-ExtendingObjectGuid, and several matches are narrowed
 * by the onPremisesObjectGuid of the bound object. An object without adm-DirectoryType counts as
 * on-premise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Directory.ExtendingObjects.Sync
{
    internal class ExtendingObjectSyncPair
    {
        private readonly ExtendingObjectSyncDecorator primary;
        /// <summary>
        /// Null when the pair has no partner; callers must check it before use.
        /// </summary>
        private readonly ExtendingObjectSyncDecorator secondary;

        public ExtendingObjectSyncPair(IAdmObject primary, IAdmObject secondary)
        {
            this.primary = new ExtendingObjectSyncDecorator(primary);

            if (secondary != null)
            {
                this.secondary = new ExtendingObjectSyncDecorator(secondary);
            }
        }

        public static ExtendingObjectSyncPair Create(IAdmObject primary)
        {
            // Runs a directory query to find the partner.
            var secondary = FindSyncPartner(primary);

            return new(primary, secondary);
        }

        public static ExtendingObjectSyncPair Create(IAdmObject primary, IEnumerable<IAdmObject> secondaryCandidates)
        {
            DirectoryType primaryDirectoryType = GetDirectoryType(primary);

            // Filter candidates from the same directory
            var candidates = secondaryCandidates.Where(x => primaryDirectoryType != GetDirectoryType(x)).ToArray();

            var secondary = SelectSyncPartner(primary, candidates);

            return new(primary, secondary);
        }

        public ExtendingObjectSyncDecorator Primary => primary;
        public ExtendingObjectSyncDecorator Secondary => secondary;

        /// <summary>
        /// An empty group fails, and a single object becomes a pair with no secondary. Otherwise
        /// the objects are split by directory type, and a type that has exactly one object supplies
        /// the primary. Azure AD wins when both types qualify: one on-premise object plus one Azure
        /// AD object gives an Azure AD primary whose only candidate, the on-premise object, becomes
        /// its partner. Two of each type gives false.
        /// </summary>
        public static bool TryCreate(IList<IAdmObject> objGroup, out ExtendingObjectSyncPair result)
        {
            result = null;

            if (objGroup.Count == 0)
            {
                return false;
            }

            if (objGroup.Count == 1)
            {
                result = new(objGroup[0], null);
                return true;
            }

            var azureObjects = new List<IAdmObject>();
            var onPremiseObjects = new List<IAdmObject>();

            for (int i = 0; i < objGroup.Count; i++)
            {
                var obj = objGroup[i];

                if (GetDirectoryType(obj) == DirectoryType.AzureAD)
                {
                    azureObjects.Add(obj);
                }
                else
                {
                    onPremiseObjects.Add(obj);
                }
            }

            // May be overwritten by the Azure AD branch below, so the on-premise primary survives
            // only when there is not exactly one Azure AD object.
            if (onPremiseObjects.Count == 1)
            {
                result = new(onPremiseObjects[0], SelectSyncPartner(onPremiseObjects[0], azureObjects));
            }

            if (azureObjects.Count == 1)
            {
                result = new(azureObjects[0], SelectSyncPartner(azureObjects[0], onPremiseObjects));
                return true;
            }

            return result != null;
        }

        private static IAdmObject FindSyncPartner(IAdmObject obj)
        {
            // Without stored sync ids there is nothing to match on, so no query runs.
            string[] syncIds = AdsiHelper.GetAttributeValues<string>(obj, "adm-ExtendingObjectSyncIds");

            if (syncIds == null)
            {
                return null;
            }

            // Any shared sync id, combined with a filter on the opposite directory type.
            // On-premise extending objects may lack adm-DirectoryType, so for an Azure AD primary
            // an empty value also matches. Other directory types get no type filter.
            var criteria = new CompoundCriteriaItem
            {
                LogicalOperator = LogicalOperator.And,
                Items = { SimpleCriteriaItem.CombineWithOr("adm-ExtendingObjectSyncIds", syncIds) }
            };

            var directoryType = GetDirectoryType(obj);

            if (directoryType == DirectoryType.OnPremise)
            {
                criteria.Add(SimpleCriteriaItem.CreateEqual("adm-DirectoryType", (int)DirectoryType.AzureAD));
            }
            else if (directoryType == DirectoryType.AzureAD)
            {
                criteria.Add(new CompoundCriteriaItem()
                {
                    LogicalOperator = LogicalOperator.Or,
                    Items =
                    {
                        SimpleCriteriaItem.CreateEqual("adm-DirectoryType", (int)DirectoryType.OnPremise),
                        SimpleCriteriaItem.CreateEmpty("adm-DirectoryType", isEmpty: true)
                    }
                });
            }

            var fetcher = ExtendingObjectFetcher.Instance;

            // Only objectGuid and objectClass are requested; the matching helpers read the adm-
            // attributes from each bound object.
            var candidates = fetcher.FetchExtendingObjects(new Criteria.Criteria(criteria, "*"), propertiesToLoad: ["objectGuid", "objectClass"]).
                Select(x => AdmObjectBinder.BindToObject(x)).
                ToList();

            return SelectSyncPartner(obj, candidates);
        }

        /// <summary>
        /// A single candidate is returned without checking any ids; matching happens only when
        /// there are two or more.
        /// </summary>
        private static IAdmObject SelectSyncPartner(IAdmObject obj, IList<IAdmObject> candidates)
        {
            if (candidates.Count == 0)
            {
                return null;
            }

            if (candidates.Count == 1)
            {
                return candidates[0];
            }

            if (GetDirectoryType(obj) == DirectoryType.AzureAD)
            {
                return SelectSyncPartnerForAzureAD(obj, candidates);
            }
            else
            {
                return SelectSyncPartnerForOnPremise(obj, candidates);
            }
        }

        private static IAdmObject SelectSyncPartnerForAzureAD(IAdmObject obj, IList<IAdmObject> candidates)
        {
            // The primary's sync ids are tried in stored order, and ids that do not decode to a
            // GUID are skipped. The first candidate whose adm-ExtendingObjectGuid equals the
            // current id wins, so earlier ids take priority over later ones.
            var fromAzureAD = AdsiHelper.GetAttributeValues<string>(obj, "adm-ExtendingObjectSyncIds") ?? [];

            foreach (string str in fromAzureAD)
            {
                var primaryId = ExtendingObjectSyncIds.ToGuid(str);

                if (primaryId == null)
                {
                    continue;
                }

                foreach (var candidate in candidates)
                {
                    var secondaryId = AdsiHelper.GetGuidAttributeValue(candidate, "adm-ExtendingObjectGuid");

                    if (secondaryId != null)
                    {
                        if (primaryId.Value.Equals(secondaryId.Value))
                        {
                            return candidate;
                        }
                    }
                }
            }

            return null;
        }

        private static IAdmObject SelectSyncPartnerForOnPremise(IAdmObject obj, IList<IAdmObject> candidates)
        {
            List<IAdmObject> list = null;

            // Without this GUID the list stays null and no partner is chosen.
            Guid? secondaryId = AdsiHelper.GetGuidAttributeValue(obj, "adm-ExtendingObjectGuid");

            if (secondaryId != null)
            {
                // Encoded the same way ExtendingObjectSyncIds.Get builds ids, so an exact string
                // match against the candidates' stored ids works.
                string query = ExtendingObjectSyncIds.ToSyncId(secondaryId.Value);

                foreach (var candidate in candidates)
                {
                    var fromAzureAD = AdsiHelper.GetAttributeValues<string>(candidate, "adm-ExtendingObjectSyncIds") ?? [];

                    if (fromAzureAD.Contains(query))
                    {
                        list ??= [];
                        list.Add(candidate);
                    }
                }
            }

            // There were no direct matches.
            if (list == null)
            {
                return null;
            }

            // len(candidates) > 1, the only one is the best.
            if (list.Count == 1)
            {
                return list[0];
            }

            // More than one.
            // Try OnPremisesObjectGuid attribute of Azure AD object if present.
            foreach (var candidate in list)
            {
                try
                {
                    // Each remaining candidate's object is bound by its extending GUID, and the
                    // first whose onPremisesObjectGuid equals this object's GUID is chosen.
                    // Failing to bind one candidate does not stop the loop.
                    var candidateId = AdsiHelper.GetGuidAttributeValue(candidate, "adm-ExtendingObjectGuid");

                    if (candidateId != null)
                    {
                        var onPremisesObjectGuid = AdsiHelper.GetGuidAttributeValue(AdmObjectBinder.BindToObject(candidateId.Value, requiredAttributes: ["onPremisesObjectGuid"]), "onPremisesObjectGuid");

                        if (onPremisesObjectGuid != null && onPremisesObjectGuid.Equals(secondaryId.Value))
                        {
                            return candidate;
                        }
                    }
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    // Object was deleted
                }
            }

            // Several direct matches with no onPremisesObjectGuid match leave the pair without a
            // partner.
            return null;
        }

        private static DirectoryType GetDirectoryType(IAdmObject obj)
        {
            // Falls back to OnPremise when the attribute is absent.
            var val = AdsiHelper.GetAttributeValue(obj, "adm-DirectoryType", (int)DirectoryType.OnPremise);

            return (DirectoryType)val;
        }
    }
}
