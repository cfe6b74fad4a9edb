/*
 * Builds one combined directory schema from a backend schema and any number of per-forest schemas.
 * Every attribute type, object class, content rule and reference is tagged with the real forest
 * names it applies to, plus the pseudo forests "Backend", "OnPremiseAD" or "AzureAD". The
 * constructor deduplicates forests by name into a case-insensitive sorted list, then derives the
 * context id, latest modify timestamp and a hash, all computed in name order rather than input
 * order. Build either merges the forest schemas and adds artificial mailbox classes, or, with no
 * forests, seeds five base classes. It then always appends the backend schema, adds owner and
 * extending-object attributes to existing target classes, and finally drops references to names
 * that have no builder. Nested merger classes decide per attribute whether it may spread to every
 * forest or only to on-premises ones.
 */
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Directory.Schema
{
    /// <summary>
    /// Holds all build state between construction and Build: the merge steps fill the base class's
    /// AttributeTypes, ObjectClasses and ContentRules maps, and the finished builder is passed to
    /// ServiceDirectorySchema.
    /// </summary>
    internal class ServiceDirectorySchemaBuilder: DirectorySchemaBuilder
    {
        /// <summary>
        /// The caller's collection is copied into a new sorted list here, so adding to it after
        /// construction has no effect on the built schema.
        /// </summary>
        public ServiceDirectorySchemaBuilder(IAdmServiceContext serviceContext, IDirectorySchema backendSchema,
            ICollection<ForestDirectorySchemaInfo> forestSchemas, IDirectorySchema azureADSchema)
            : base(serviceContext)
        {
            this.backendSchema = backendSchema;
            // Keyed case-insensitively and kept in ascending name order. When two entries share a
            // name ignoring case, such as "Corp" and "corp", only the first one seen is kept and
            // the later one is silently dropped.
            this.forestSchemas = new SortedList<string, ForestDirectorySchemaInfo>(forestSchemas.Count, StringComparer.OrdinalIgnoreCase);

            foreach (var item in forestSchemas)
            {
                if (!this.forestSchemas.ContainsKey(item.ForestName))
                {
                    this.forestSchemas.Add(item.ForestName, item);
                }
            }

            this.azureADSchema = azureADSchema;
            // These calls must follow the copy above because each of them iterates the sorted
            // forest list.
            SetContextId(CalculateContextId());
            SetModifyTimestamp(CalculateModifyTimestamp());
            // Cached once so the ModifyTimestampHash override returns it without recomputing.
            modifyTimestampHash = CalculateModifyTimestampHash();
        }
        /// <summary>
        /// The order matters. Forest items go in first so backend items merge into them. The owner
        /// and extending-attribute steps inside AppendBackendSchema need their target classes to
        /// exist already. NormalizeReferencedItems must run last so it prunes references added by
        /// every earlier step.
        /// </summary>
        public override DirectorySchema Build()
        {
            if (forestSchemas.Count > 0)
            {
                MergeSchemas();
            }
            else
            {
                // With no forests, only five base classes tagged with both pseudo forests are
                // seeded, giving the backend step classes such as top, user and group to extend.
                AppendBaseSchemaItems();
            }
            AppendBackendSchema();
            NormalizeReferencedItems();
            return new ServiceDirectorySchema(this);
        }
        public override int ModifyTimestampHash
        {
            get { return modifyTimestampHash; }
        }
        public IList<string> Warnings
        {
            get { return warnings; }
        }
        public IDirectorySchema AzureADSchema
        {
            get { return azureADSchema; }
        }
        /// <summary>
        /// Starts with the backend ContextId, then adds "$" per forest in name order: the schema's
        /// ContextId for an on-premises forest, or the forest name for any other type. Example:
        /// backend id B, on-premises corp with id C and AzureAD cloud give
        /// "B$C$cloud@ServiceSchema".
        /// </summary>
        private string CalculateContextId()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(backendSchema.ContextId);
            foreach (ForestDirectorySchemaInfo forestSchemaInfo in forestSchemas.Values)
            {
                sb.Append("$");
                if (forestSchemaInfo.ForestType == DirectoryType.OnPremise)
                {
                    sb.Append(forestSchemaInfo.Schema.ContextId);
                }
                else //AzureAD
                {
                    sb.Append(forestSchemaInfo.ForestName);
                }
            }
            sb.Append("@ServiceSchema");
            return sb.ToString();
        }
        /// <summary>
        /// Returns the latest of the backend and all forest timestamps, so a change in any one
        /// source moves it forward; with no forests it equals the backend's timestamp.
        /// </summary>
        private DateTime CalculateModifyTimestamp()
        {
            DateTime modifyTimestamp = backendSchema.ModifyTimestamp;
            foreach (ForestDirectorySchemaInfo forestSchemaInfo in forestSchemas.Values)
            {
                if (modifyTimestamp < forestSchemaInfo.Schema.ModifyTimestamp)
                {
                    modifyTimestamp = forestSchemaInfo.Schema.ModifyTimestamp;
                }
            }
            return modifyTimestamp;
        }
        /// <summary>
        /// Operator precedence makes the seed 127 ^ (backendHash * 397); each forest then folds in
        /// as running * 397 ^ forestHash. Example: a backend hash of 1 gives 498, and a forest hash
        /// of 5 then gives 197706 ^ 5 = 197711. Forests are folded in sorted order, so the same set
        /// gives the same value whatever order the caller used.
        /// </summary>
        private int CalculateModifyTimestampHash()
        {
            int modifyTimestampHash = 127 ^ backendSchema.ModifyTimestampHash * 397;
            foreach (ForestDirectorySchemaInfo forestSchemaInfo in forestSchemas.Values)
            {
                modifyTimestampHash = modifyTimestampHash * 397 ^ forestSchemaInfo.Schema.ModifyTimestampHash;
            }
            return modifyTimestampHash;
        }
        /// <summary>
        /// Merges backend attribute types, object classes and content rules into the builders
        /// already filled from forests or base items, then widens owner attributes and applies the
        /// backend extending classes.
        /// </summary>
        private void AppendBackendSchema()
        {
            // Items first created here carry only this pseudo forest; items already present from
            // forest schemas get it through MergeWith instead.
            const string backendForest = "Backend";
            string[] backendForests = new string[] { backendForest };

            // Used as a case-insensitive set whose values are always null; Add would throw if
            // BackendAttributesToIgnore held the same name twice ignoring case.
            Dictionary<string, string> backendSchemaAttributesToIgnore =
                new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string attributeName in BackendAttributesToIgnore)
            {
                backendSchemaAttributesToIgnore.Add(attributeName, null);
            }

            //append attribute types from Backend schema
            foreach (AttributeType attributeType in backendSchema.AttributeTypes)
            {
                // Attributes matched by OID in IsAzureADBackendAttribute are neither created nor
                // merged into an existing builder from a forest.
                if (IsAzureADBackendAttribute(attributeType))
                {
                    continue;
                }
                if (!backendSchemaAttributesToIgnore.ContainsKey(attributeType.Name))
                {
                    AttributeTypeBuilder builder;
                    // Lookup goes through the base class's attribute map, so a name already merged
                    // from a forest schema reaches the merge branch.
                    if (!AttributeTypes.TryGetValue(attributeType.Name, out builder))
                    {
                        builder = new AttributeTypeBuilder(attributeType, backendForests);
                        // DN syntax and SetRanges are applied only when the builder is first
                        // created here; an existing forest builder keeps its own syntax and just
                        // gains the Backend forest.
                        if (AttributeNames.BackendDNAttributes.Contains(builder.Name))
                        {
                            builder.SetSyntax(SyntaxType.DN).SetRanges();
                        }
                        AttributeTypes.Add(builder.Name, builder);
                    }
                    else
                    {
                        builder.MergeWith(attributeType, backendForests);
                    }
                }
            }

            //append objectClasses from Backend schema
            // default OIDs may conflict with objectClasses already in schema
            // but Backend objectClasses are abstract so can be ignored
            foreach (ObjectClass objectClass in backendSchema.ObjectClasses)
            {
                // The check is an ordinal prefix match on the OID text; matching classes are
                // neither added nor merged.
                if (objectClass.Oid.StartsWith("1.3.6.1.4.1.15741.2.6", StringComparison.Ordinal)) //Backend base object classes
                {
                    continue;
                }
                ObjectClassBuilder builder;
                if (!ObjectClasses.TryGetValue(objectClass.Name, out builder))
                {
                    // Receives the same ignore set that filtered the attribute types above.
                    builder = new ObjectClassBuilder(objectClass,
                        backendSchemaAttributesToIgnore,
                        backendForests);
                    ObjectClasses.Add(builder.Name, builder);
                }
                else
                {
                    builder.MergeWith(objectClass,
                        backendSchemaAttributesToIgnore,
                        backendForests);
                }
            }

            // Content rules are taken without any OID filter, unlike the object classes above.
            foreach (ContentRule contentRule in backendSchema.ContentRules)
            {
                ContentRuleBuilder builder;
                if (!ContentRules.TryGetValue(contentRule.Name, out builder))
                {
                    builder = new ContentRuleBuilder(contentRule,
                        backendSchemaAttributesToIgnore,
                        backendForests);
                    ContentRules.Add(builder.Name, builder);
                }
                else
                {
                    builder.MergeWith(contentRule,
                        backendSchemaAttributesToIgnore,
                        backendForests);
                }
            }

            // When MAD in OnPremAD mode, on-premises forests are always in AD mode, thus owners attributes can be added to AD mode schema
            AddOwnersAttributesForOnPremiseForests();


            //merge extending object classes
            ExtendingObjectAttributesMerger extendingObjectAttributesMerger =
                new ExtendingObjectAttributesMerger(this, backendSchema);
            // Must run after every class and content rule is in place, because each
            // extending-class merge silently skips a target class that has no builder.
            extendingObjectAttributesMerger.Merge();
        }
        /// <summary>
        /// Returns true for three OID patterns: two prefixes and one exact OID. Ordinal and
        /// ignore-case comparisons behave the same here because OIDs contain only digits and dots.
        /// </summary>
        private static bool IsAzureADBackendAttribute(AttributeType attributeType)
        {
            if (attributeType.Oid.StartsWith("1.3.6.1.4.1.15741.2.5", StringComparison.Ordinal)) return true; // "adm-" attributes

            // ADFS attributes 
            if (attributeType.Oid.StartsWith("1.2.840.113556.1.4.7000.102.", StringComparison.OrdinalIgnoreCase)) return true; // MS Directory
            if (attributeType.Oid.Equals("1.2.840.113556.1.2.447", StringComparison.OrdinalIgnoreCase)) return true; // lastKnownParent

            return false;
        }
        /// <summary>
        /// Widens adm-ManagedByList and adm-Owners to the on-premises forests, and adds both as
        /// optional references to each class that references managedBy. Nothing changes unless both
        /// attribute builders exist and at least one on-premises forest is configured.
        /// </summary>
        private void AddOwnersAttributesForOnPremiseForests()
        {
            var managedByList = GetAttributeTypeBuilder("adm-ManagedByList");
            var owners = GetAttributeTypeBuilder("adm-Owners");

            // If either attribute builder is missing, the method returns before touching any
            // class.
            if (managedByList == null || owners == null)
            {
                return;
            }

            if (forestSchemas.Count == 0)
            {
                return;
            }

            // Names come out in the sorted list's ascending case-insensitive order, which
            // GetForestInterception below relies on.
            List<string> onPremiseForests = new List<string>(forestSchemas.Count);
            foreach (var forest in forestSchemas)
            {
                if (forest.Value.ForestType == DirectoryType.OnPremise)
                {
                    onPremiseForests.Add(forest.Value.ForestName);
                }
            }


            if (onPremiseForests.Count == 0)
            {
                return;
            }

            const string onPremADForest = "OnPremiseAD";
            // Appends the OnPremiseAD pseudo forest so it is tagged alongside the real forest
            // names on both attribute types and every reference added below.
            DirectorySchemaUtils.AddForestTo(onPremiseForests, new [] { onPremADForest });

            var forests = onPremiseForests.ToArray();

            managedByList.AddForests(forests);
            owners.AddForests(forests);


            // Add AdmManagedByList and Owners to all object classes which have Managed by attribute and extend managedBy's Forest list)
            foreach (var objectClass in ObjectClasses)
            {
                var optAttrs = objectClass.Value.OptionalAttributes;
                var reqAttrs = objectClass.Value.RequiredAttributes;
                var objClassForests = objectClass.Value.Forests;


                // Skips classes with no forest list and classes whose only forest is Backend. A
                // class tagged with Backend plus other forests is still processed.
                if (objClassForests == null) 
                {
                    continue;
                }

                if (objClassForests.Length == 1)
                {
                    if (objClassForests[0] == "Backend")
                    {
                        continue;
                    }
                }

                // Both the required and optional lists are checked for managedBy, but the two
                // owner attributes are always added as optional.
                if (!reqAttrs.HasItem("managedBy") && !optAttrs.HasItem("managedBy"))
                {
                    continue;
                }

                // Example: forests [corp, OnPremiseAD] and class forests [corp, dev, OnPremiseAD]
                // give [corp, OnPremiseAD]. An empty result is passed on as it is.
                var forestInterception = GetForestInterception(forests, objClassForests);

                // An existing reference gains the forests; otherwise a new optional reference is
                // created with them. adm-Owners is handled the same way below.
                if (optAttrs.HasItem("adm-ManagedByList"))
                {
                    optAttrs.AddForests("adm-ManagedByList", forestInterception);
                }
                else
                {
                    optAttrs.AddItem("adm-ManagedByList", forestInterception);
                }

                if (optAttrs.HasItem("adm-Owners"))
                {
                    optAttrs.AddForests("adm-Owners", forestInterception);
                }
                else
                {
                    optAttrs.AddItem("adm-Owners", forestInterception);
                }
            }
        }
        /// <summary>
        /// Used only when no forest schemas were given. All five classes carry both pseudo forests,
        /// and every class except top gets top as its superior.
        /// </summary>
        private void AppendBaseSchemaItems()
        {
            //Top
            AddObjectClassTop()
                .AddForests("AzureAD", "OnPremiseAD");

            //User
            AddObjectClassUser()
                .AddForests("AzureAD", "OnPremiseAD")
                .AddSuperior("top");

            //Group
            AddObjectClassGroup()
                .AddForests("AzureAD", "OnPremiseAD")
                .AddSuperior("top");

            //OrganizationalUnit
            AddObjectClassOrganizationalUnit()
                .AddForests("AzureAD", "OnPremiseAD")
                .AddSuperior("top");

            //DomainDns
            AddObjectClassDomainDns()
                .AddForests("AzureAD", "OnPremiseAD")
                .AddSuperior("top");
        }
        /// <summary>
        /// Merges on-premises forests one by one in name order, then a single AzureAD schema for
        /// all AzureAD forests, and finally adds artificial mailbox classes on top of the merged
        /// user class.
        /// </summary>
        private void MergeSchemas()
        {
            //1.split schemas by type: AzureAD-based and OnPrem-based
            List<ForestDirectorySchemaInfo> azureADSchemas =
                new List<ForestDirectorySchemaInfo>(forestSchemas.Count);
            List<ForestDirectorySchemaInfo> onPremiseSchemas =
                new List<ForestDirectorySchemaInfo>(forestSchemas.Count);
            // Any forest type other than AzureAD lands in the on-premises list here.
            foreach (ForestDirectorySchemaInfo forestSchemaInfo in forestSchemas.Values)
            {
                if (forestSchemaInfo.ForestType == DirectoryType.AzureAD)
                {
                    azureADSchemas.Add(forestSchemaInfo);
                }
                else
                {
                    onPremiseSchemas.Add(forestSchemaInfo);
                }
            }

            // The same skip set is also passed to the AzureAD merge below; Add would throw on a
            // name repeated ignoring case.
            Dictionary<string, string> onPremiseAttributesToSkip =
                new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string name in AttributeNames.AttributesToIgnore)
            {
                onPremiseAttributesToSkip.Add(name, null);
            }

            //2.merge on prem schemas
            foreach (ForestDirectorySchemaInfo forestSchemaInfo in onPremiseSchemas)
            {
                // Every item from this forest is tagged with the forest's own name and
                // OnPremiseAD.
                string[] forestNames = GetForestNames(forestSchemaInfo);

                //merge AttributeTypes
                MergeAttributes(forestSchemaInfo.Schema.AttributeTypes,
                    onPremiseAttributesToSkip, forestNames);

                //merge ObjectClasses
                MergeObjectClasses(forestSchemaInfo.Schema.ObjectClasses,
                    onPremiseAttributesToSkip, forestNames);

                //merge ContentRules
                MergeContentRules(forestSchemaInfo.Schema.ContentRules,
                    onPremiseAttributesToSkip, forestNames);
            }

            //3.merge AzureAD schema
            if (azureADSchemas.Count > 0)
            {
                //per schema data has been validated earlier, thus only first one may be accessed
                IDirectorySchema firstAzureADSchema = azureADSchemas[0].Schema;

                // One extra slot holds the AzureAD pseudo forest at the end. Example: AzureAD
                // forests "a" and "b" give ["a", "b", "AzureAD"].
                string[] forestNames = new string[azureADSchemas.Count + 1];
                for (int i = 0; i < azureADSchemas.Count; i++)
                {
                    forestNames[i] = azureADSchemas[i].ForestName;
                }
                forestNames[forestNames.Length - 1] = "AzureAD";
                // Only the first schema's items are merged, but they are tagged with every AzureAD
                // forest name.
                MergeAzureADSchema(firstAzureADSchema, onPremiseAttributesToSkip, forestNames);
            }
            // Runs after both merges so the user content rule and the classes that reference user
            // already exist.
            AddArtificialMailboxObjectClasses(onPremiseSchemas, azureADSchemas);
        }
        /// <summary>
        /// Adds artificial structural classes under user. Room and equipment mailboxes cover every
        /// qualifying on-premises forest and every AzureAD forest. Linked, public folder and system
        /// mailboxes cover the on-premises ones only. An on-premises forest qualifies only if its
        /// schema defines msExchRecipientTypeDetails, while every AzureAD forest qualifies.
        /// </summary>
        private void AddArtificialMailboxObjectClasses(
            List<ForestDirectorySchemaInfo> onPremiseForests,
            List<ForestDirectorySchemaInfo> azureADForests)
        {
            List<string> onPremForestNames = new List<string>();
            List<string> azureADForestNames = new List<string>();

            //select all AD and AzureAD forests that have exchange attributes
            foreach (ForestDirectorySchemaInfo forestInfo in onPremiseForests)
            {
                if (forestInfo.Schema.TryGetAttributeType("msExchRecipientTypeDetails") != null)
                {
                    onPremForestNames.Add(forestInfo.ForestName);
                }
            }
            // The pseudo forest is added only when a real forest qualifies, so an empty list stays
            // empty and the early return below can fire.
            if (onPremForestNames.Count > 0)
            {
                onPremForestNames.Add("OnPremiseAD");
            }
            if (azureADForests.Count > 0)
            {
                foreach (ForestDirectorySchemaInfo forestInfo in azureADForests)
                {
                    azureADForestNames.Add(forestInfo.ForestName);
                }
                azureADForestNames.Add("AzureAD");
            }

            if (onPremForestNames.Count == 0 && azureADForestNames.Count == 0)
            {
                return;
            }

            // Example: on-premises [corp, OnPremiseAD] and AzureAD [cloud, AzureAD] give [corp,
            // OnPremiseAD, cloud, AzureAD]; the combined array is not re-sorted.
            string[] allForests = new string[onPremForestNames.Count + azureADForestNames.Count];
            onPremForestNames.CopyTo(allForests, 0);
            azureADForestNames.CopyTo(allForests, onPremForestNames.Count);

            //create all mailbox object classes
            var objectClassToForestsMap = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            var roomMailboxBulder = AddMailboxArtificialObjectClass("adm-RoomMailbox",
                "1.3.6.1.4.1.15741.2.4.1", ObjectClassGuids.AdmRoomMailbox, allForests);
            AddResourceMailboxRequiredAttributes(roomMailboxBulder, onPremForestNames, azureADForestNames);
            objectClassToForestsMap.Add("adm-RoomMailbox", allForests);

            var equipMailboxBuilder = AddMailboxArtificialObjectClass("adm-EquipmentMailbox",
                "1.3.6.1.4.1.15741.2.4.2", ObjectClassGuids.AdmEquipmentMailbox, allForests);
            AddResourceMailboxRequiredAttributes(equipMailboxBuilder, onPremForestNames, azureADForestNames);
            objectClassToForestsMap.Add("adm-EquipmentMailbox", allForests);

            // Linked, public folder and system mailboxes exist only when some on-premises forest
            // has Exchange attributes.
            if (onPremForestNames.Count > 0)
            {
                string[] onPremAllForests = onPremForestNames.ToArray();
                AddMailboxArtificialObjectClass("adm-LinkedMailbox",
                    "1.3.6.1.4.1.15741.2.4.4", ObjectClassGuids.AdmLinkedMailbox, onPremAllForests);
                objectClassToForestsMap.Add("adm-LinkedMailbox", onPremAllForests);

                AddMailboxArtificialObjectClass("adm-PublicFolderMailbox",
                    "1.3.6.1.4.1.15741.2.4.5", ObjectClassGuids.AdmPublicFolderMailbox, onPremAllForests);
                objectClassToForestsMap.Add("adm-PublicFolderMailbox", onPremAllForests);

                AddMailboxArtificialObjectClass("adm-SystemMailbox",
                    "1.3.6.1.4.1.15741.2.4.6", ObjectClassGuids.AdmSystemMailbox, onPremAllForests);
                objectClassToForestsMap.Add("adm-SystemMailbox", onPremAllForests);
            }

            //add all mailbox object classes to allowed inferiors/superiors of user object class
            foreach (var objectClassBuilder in GetAllObjectClassBuilders())
            {
                string[] inferiorForests;
                // A class that lists user as a possible inferior also gets each mailbox class,
                // limited to forests shared by the mailbox class and that user entry. Example:
                // user in [corp, OnPremiseAD] and adm-RoomMailbox in [corp, OnPremiseAD, cloud,
                // AzureAD] add adm-RoomMailbox for [corp, OnPremiseAD]. A mailbox class with no
                // shared forest is not added.
                if (objectClassBuilder.PossibleInferiors.TryGetItem("user", out inferiorForests))
                {
                    foreach (var entry in objectClassToForestsMap)
                    {
                        var common = new HashSet<string>(entry.Value, StringComparer.OrdinalIgnoreCase);
                        common.IntersectWith(inferiorForests);
                        if (common.Count == 0)
                        {
                            continue;
                        }

                        objectClassBuilder.PossibleInferiors.AddItem(entry.Key, common.ToArray());
                    }
                }

                string[] superiorForests;
                // The same rule applies to classes that list user as a possible superior.
                if (objectClassBuilder.PossibleSuperiors.TryGetItem("user", out superiorForests))
                {
                    foreach (var entry in objectClassToForestsMap)
                    {
                        var common = new HashSet<string>(entry.Value, StringComparer.OrdinalIgnoreCase);
                        common.IntersectWith(superiorForests);
                        if (common.Count == 0)
                        {
                            continue;
                        }

                        objectClassBuilder.PossibleSuperiors.AddItem(entry.Key, common.ToArray());
                    }
                }
            }
        }
        /// <summary>
        /// mailNickname becomes required only in the on-premises forests and mail only in the
        /// AzureAD forests; an empty list adds nothing.
        /// </summary>
        private void AddResourceMailboxRequiredAttributes(
            ObjectClassBuilder builder,
            List<string> onPremForests,
            List<string> azureADForests)
        {
            if (onPremForests.Count > 0)
            {
                builder.RequiredAttributes.AddItem("mailNickname", onPremForests.ToArray());
            }

            if (azureADForests.Count > 0)
            {
                builder.RequiredAttributes.AddItem("mail", azureADForests.ToArray());
            }
        }
        /// <summary>
        /// When a user content rule exists, also creates a content rule of the same name. It copies
        /// the user rule's optional, required and auxiliary lists, limited to forests shared with
        /// the user rule. If no forest is shared, no content rule is added, but the object class is
        /// still created and returned.
        /// </summary>
        private ObjectClassBuilder AddMailboxArtificialObjectClass(string name, string oid, Guid guid, string[] forests)
        {
            ContentRuleBuilder userContentRule = GetContentRuleBuilder("user");

            if (userContentRule != null)
            {
                var contentRuleBuilder = new ContentRuleBuilder(name, oid);

                bool noIntersection = false;

                var userForests = new HashSet<string>(userContentRule.Forests, StringComparer.OrdinalIgnoreCase);
                // A null forests array keeps every forest of the user content rule.
                if (forests != null)
                {
                    userForests.IntersectWith(forests);
                }
                if (userForests.Count == 0)
                {
                    noIntersection = true;
                }
                else
                {
                    contentRuleBuilder.AddForests(userForests.ToArray());
                }


                if (!noIntersection)
                {
                    contentRuleBuilder.OptionalAttributes.CopyFrom(userContentRule.OptionalAttributes);
                    contentRuleBuilder.RequiredAttributes.CopyFrom(userContentRule.RequiredAttributes);
                    contentRuleBuilder.AuxiliaryClasses.CopyFrom(userContentRule.AuxiliaryClasses);

                    AddContentRule(contentRuleBuilder);
                }
            }

            // Only the room and equipment mailbox classes stay creatable; every other name passed
            // here is marked non-creatable.
            bool nonCreatable = !StringComparer.OrdinalIgnoreCase.Equals(name, "adm-RoomMailbox") &&
                                !StringComparer.OrdinalIgnoreCase.Equals(name, "adm-EquipmentMailbox");
            var builder = AddObjectClass(name, oid, guid)
                                .SetKind(ObjectClassKind.Structural)
                                .SetRdnAttribute("cn")
                                .SetIsArtificial(true)
                                .SetNonCreatable(nonCreatable);
            // User is added as superior in the same forests the class itself is tagged with.
            builder.Superiors.AddItem("user", forests);
            builder.AddForests(forests);

            return builder;
        }
        /// <summary>
        /// Skips names found in attributeMap, while a null map skips none. A first-seen name
        /// creates a builder tagged with forestNames; a name already present from an earlier forest
        /// is merged with these forest names.
        /// </summary>
        private void MergeAttributes(IEnumerable<AttributeType> attributes, Dictionary<string, string> attributeMap,
            string[] forestNames)
        {
            foreach (AttributeType attributeType in attributes)
            {
                if (attributeMap != null && attributeMap.ContainsKey(attributeType.Name))
                {
                    continue;
                }
                AttributeTypeBuilder builder;
                if (!AttributeTypes.TryGetValue(attributeType.Name, out builder))
                {
                    builder = new AttributeTypeBuilder(attributeType, forestNames);
                    AttributeTypes.Add(builder.Name, builder);
                }
                else
                {
                    builder.MergeWith(attributeType, forestNames);
                }
            }
        }
        /// <summary>
        /// Unlike MergeAttributes, no class is skipped here; attributeMap is only handed on to the
        /// builder.
        /// </summary>
        private void MergeObjectClasses(IEnumerable<ObjectClass> objectClasses, Dictionary<string, string> attributeMap,
            string[] forestNames)
        {
            foreach (ObjectClass objectClass in objectClasses)
            {
                ObjectClassBuilder builder;
                if (!ObjectClasses.TryGetValue(objectClass.Name, out builder))
                {
                    builder = new ObjectClassBuilder(objectClass, attributeMap, forestNames);
                    ObjectClasses.Add(builder.Name, builder);
                }
                else
                {
                    builder.MergeWith(objectClass, attributeMap, forestNames);
                }
            }
        }
        /// <summary>
        /// Same create-or-merge pattern as MergeObjectClasses, keyed by content rule name.
        /// </summary>
        private void MergeContentRules(IEnumerable<ContentRule> contentRules, Dictionary<string, string> attributeMap,
            string[] forestNames)
        {
            foreach (ContentRule contentRule in contentRules)
            {
                ContentRuleBuilder builder;
                if (!ContentRules.TryGetValue(contentRule.Name, out builder))
                {
                    builder = new ContentRuleBuilder(contentRule, attributeMap, forestNames);
                    ContentRules.Add(builder.Name, builder);
                }
                else
                {
                    builder.MergeWith(contentRule, attributeMap, forestNames);
                }
            }
        }
        private void MergeAzureADSchema(IDirectorySchema schema, Dictionary<string, string> attributeMap,
            string[] forestNames)
        {
            MergeAttributes(schema.AttributeTypes, attributeMap, forestNames);
            MergeObjectClasses(schema.ObjectClasses, attributeMap, forestNames);
            //no content rules in AzureAD
        }
        /// <summary>
        /// Every superior, possible inferior and possible superior must name an existing class, and
        /// every attribute reference must name an existing attribute type; anything else is
        /// removed. Content rules get the same check for their auxiliary classes and attributes.
        /// </summary>
        private void NormalizeReferencedItems()
        {
            foreach (KeyValuePair<string, ObjectClassBuilder> pair in ObjectClasses)
            {
                //remove not existing superiors
                NormalizeReferencedItemsCore(pair.Value.Superiors, ObjectClasses);

                //remove not existing possible inferiors
                NormalizeReferencedItemsCore(pair.Value.PossibleInferiors, ObjectClasses);

                //remove not existing possible superiors
                NormalizeReferencedItemsCore(pair.Value.PossibleSuperiors, ObjectClasses);

                //remove not existing attributes
                NormalizeReferencedItemsCore(pair.Value.OptionalAttributes, AttributeTypes);
                NormalizeReferencedItemsCore(pair.Value.RequiredAttributes, AttributeTypes);
            }

            foreach (KeyValuePair<string, ContentRuleBuilder> pair in ContentRules)
            {
                //remove not existing auxiliary classes
                NormalizeReferencedItemsCore(pair.Value.AuxiliaryClasses, ObjectClasses);

                //remove not existing attributes
                NormalizeReferencedItemsCore(pair.Value.OptionalAttributes, AttributeTypes);
                NormalizeReferencedItemsCore(pair.Value.RequiredAttributes, AttributeTypes);
            }
        }
        /// <summary>
        /// Existence is decided by the target map's own key lookup, so its key comparison decides
        /// how casing is matched.
        /// </summary>
        private static void NormalizeReferencedItemsCore<TRefItem>(
            DirectorySchemaItemRefsBuilder itemRefsBuilder, IDictionary<string, TRefItem> referencedItemsMap)
            where TRefItem : DirectorySchemaItemBuilder
        {
            foreach (string itemName in itemRefsBuilder.GetAllItemNames())
            {
                if (!referencedItemsMap.ContainsKey(itemName))
                {
                    itemRefsBuilder.RemoveItem(itemName);
                }
            }
        }
        /// <summary>
        /// Example: on-premises forest corp gives [corp, OnPremiseAD] and AzureAD forest cloud
        /// gives [cloud, AzureAD]; any other type gets only its own name.
        /// </summary>
        private static string[] GetForestNames(ForestDirectorySchemaInfo schemaInfo)
        {
            switch (schemaInfo.ForestType)
            {
                case DirectoryType.OnPremise:
                    return new string[] { schemaInfo.ForestName, "OnPremiseAD" };
                case DirectoryType.AzureAD:
                    return new string[] { schemaInfo.ForestName, "AzureAD" };
                default:
                    return new string[] { schemaInfo.ForestName };
            }
        }
        /// <summary>
        /// Walks both lists once in merge style, so it finds every common name only when both are
        /// in ascending OrdinalIgnoreCase order; out-of-order input misses matches. Example: x =
        /// [a, c, d] and y = [b, c, d, e] step past a and b and return [c, d]. Matched names keep
        /// x's casing.
        /// </summary>
        private static string[] GetForestInterception(IList<string> x, IList<string> y)
        {
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            int index1 = 0, index2 = 0;
            List<string> intersection = new List<string>();
            while (index1 < x.Count && index2 < y.Count)
            {
                string value1 = x[index1];
                string value2 = y[index2];
                int compareResult = comparer.Compare(value1, value2);
                if (compareResult < 0)
                {
                    index1++;
                    continue;
                }
                else if (compareResult > 0)
                {
                    index2++;
                    continue;
                }
                else
                {
                    intersection.Add(value1);
                    index1++;
                    index2++;
                }
            }
            return intersection.ToArray();
        }

        /// <summary>
        /// Backend attribute types with these names are not added, and the same names are passed to
        /// the backend object class and content rule builders.
        /// </summary>
        internal static readonly string[] BackendAttributesToIgnore =
        {
            "groupType",
            "adm-ManagedByListGuids"
        };

        //adm attributes that are supported for On-Premise forests only
        // these attributes should not be placed to AzureAD mode schema
        // attributes will be added to appropritate object classes, which contain them, for AD forests only
        internal static readonly string[] OnPremiseOnlyExtendingAttributes = {
            "adm-CanNotChangePassword",
            "adm-ManagerCanUpdateMembershipViaNativeTools",

            //adm-InitiatorSecretary*
            "adm-InitiatorSecretaryDN",
            "adm-InitiatorSecretaryEmail",
            "adm-InitiatorSecretaryFirstName",
            "adm-InitiatorSecretaryFullName",
            "adm-InitiatorSecretaryLastName",
            "adm-InitiatorSecretaryUserName",
            "adm-InitiatorSecretaryDisplayName",
            "adm-InitiatorSecretaryMobile",
            "adm-InitiatorSecretaryPhone",
            "adm-InitiatorSecretaryParentDN",

            //adm-InitiatorAssistant*
            "adm-InitiatorAssistantDN",
            "adm-InitiatorAssistantEmail",
            "adm-InitiatorAssistantFirstName",
            "adm-InitiatorAssistantFullName",
            "adm-InitiatorAssistantLastName",
            "adm-InitiatorAssistantUserName",
            "adm-InitiatorAssistantDisplayName",
            "adm-InitiatorAssistantMobile",
            "adm-InitiatorAssistantPhone",
            "adm-InitiatorAssistantParentDN",

            //adm-Secretary*
            "adm-SecretaryEmail",
            "adm-SecretaryFirstName",
            "adm-SecretaryFullName",
            "adm-SecretaryLastName",
            "adm-SecretaryUserName",
            "adm-SecretaryDisplayName",
            "adm-SecretaryMobile",
            "adm-SecretaryPhone",
            "adm-SecretaryParentDN",

            //adm-Assistant*
            "adm-AssistantEmail",
            "adm-AssistantFirstName",
            "adm-AssistantFullName",
            "adm-AssistantLastName",
            "adm-AssistantUserName",
            "adm-AssistantDisplayName",
            "adm-AssistantMobile",
            "adm-AssistantPhone",
            "adm-AssistantParentDN",

            //adm-UserOrGroupThatCanJoinComputerToDomain
            "adm-UserOrGroupThatCanJoinComputerToDomain",

            //adm-ManagedBy*
            "adm-ManagedByEmail",
            "adm-ManagedByFirstName",
            "adm-ManagedByFullName",
            "adm-ManagedByLastName",
            "adm-ManagedByDisplayName",
            "adm-ManagedByMobile",
            "adm-ManagedByPhone",
            "adm-ManagedByUserName",
            "adm-ManagedByParentDN",

            // ADFS
            "adm-PrincipalsAllowedToDelegateToAccount"// msDS-AllowedToDelegateTo
        };

        #region Extending object attributes merger

        /// <summary>
        /// Copies attribute references from backend extending classes onto real target classes.
        /// Forest lists are computed once in the constructor and shared by every per-attribute
        /// merger.
        /// </summary>
        private class ExtendingObjectAttributesMerger
        {
            public ExtendingObjectAttributesMerger(ServiceDirectorySchemaBuilder schemaBuilder,
                IDirectorySchema backendSchema)
            {
                // The extra capacity leaves room for the pseudo forests appended below.
                List<string> azureADForests = new List<string>(schemaBuilder.forestSchemas.Count + 1);
                List<string> onPremiseForests = new List<string>(schemaBuilder.forestSchemas.Count + 1);
                List<string> allForests = new List<string>(schemaBuilder.forestSchemas.Count + 2);

                foreach (var item in schemaBuilder.forestSchemas)
                {
                    switch (item.Value.ForestType)
                    {
                        case DirectoryType.AzureAD:
                            azureADForests.Add(item.Value.ForestName);
                            break;
                        case DirectoryType.OnPremise:
                            onPremiseForests.Add(item.Value.ForestName);
                            break;
                        default:
                            break;
                    }
                }

                // With no AzureAD or on-premises forests at all, both pseudo forests stand alone.
                // Otherwise a pseudo forest is added only for a type that has real forests.
                // Example: only on-premises corp gives an empty AzureADForests and
                // OnPremiseForests [corp, OnPremiseAD].
                if (azureADForests.Count == 0 && onPremiseForests.Count == 0)
                {
                    azureADForests.Add("AzureAD");
                    onPremiseForests.Add("OnPremiseAD");
                }
                else
                {
                    if (azureADForests.Count > 0) DirectorySchemaUtils.AddForestTo(azureADForests, new[] { "AzureAD" });
                    if (onPremiseForests.Count > 0) DirectorySchemaUtils.AddForestTo(onPremiseForests, new[] { "OnPremiseAD" });
                }

                // AllForests starts from the AzureAD list and takes in the on-premises list
                // through AddForestTo.
                allForests.AddRange(azureADForests);
                DirectorySchemaUtils.AddForestTo(allForests, onPremiseForests);

                SchemaBuilder = schemaBuilder;
                this.backendSchema = backendSchema;
                AllForests = allForests.ToArray();
                AzureADForests = azureADForests.ToArray();
                OnPremiseForests = onPremiseForests.ToArray();

                // Turns the static name list into a case-insensitive set for the lookups in
                // Create.
                onPremiseOnlyAttributes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                onPremiseOnlyAttributes.UnionWith(OnPremiseOnlyExtendingAttributes);
            }

            public ServiceDirectorySchemaBuilder SchemaBuilder { get; }

            public string[] AllForests { get; } // incudes on and off prem AD

            public string[] OnPremiseForests { get; }

            public string[] AzureADForests { get; }

            /// <summary>
            /// Maps each backend extending class to a fixed target class. A target with no builder
            /// at this point is skipped without error, so the mailbox targets are extended only if
            /// builders of those names exist.
            /// </summary>
            public void Merge()
            {
                const string admTopBackedName = "adm-Top";
                ObjectClass admTopObjectClass = backendSchema.GetObjectClass(admTopBackedName);
                MergeObjectClass(admTopObjectClass, "top");

                const string admCustomAttributesBackedName = "adm-CustomAttributes";
                ObjectClass customAttributesObjectClass = backendSchema.GetObjectClass(admCustomAttributesBackedName);
                MergeObjectClass(customAttributesObjectClass, "top");

                const string admGroupBackedName = "adm-Group";
                ObjectClass admGroupObjectClass = backendSchema.GetObjectClass(admGroupBackedName);
                MergeObjectClass(admGroupObjectClass, "group");

                const string admUserBackedName = "adm-User";
                ObjectClass admUserObjectClass = backendSchema.GetObjectClass(admUserBackedName);
                MergeObjectClass(admUserObjectClass, "user");

                const string admScheduledTaskExtendingObjectName = "adm-ScheduledTaskExtendingObject";
                ObjectClass admScheduledTaskExtendingObjectClass =
                    backendSchema.GetObjectClass(admScheduledTaskExtendingObjectName);
                // Scheduled-task attributes go through MergeBackendClassExtensions, which copies
                // the reference lists as they are instead of choosing forests per attribute.
                MergeBackendClassExtensions(admScheduledTaskExtendingObjectClass, "adm-ScheduledTask");

                const string admResourceMailboxExtendingObjectName = "adm-ResourceMailboxExtendingObject";
                ObjectClass admResourceMailboxExtendingObjectClass =
                    backendSchema.GetObjectClass(admResourceMailboxExtendingObjectName);
                MergeObjectClass(admResourceMailboxExtendingObjectClass, "adm-RoomMailbox");
                MergeObjectClass(admResourceMailboxExtendingObjectClass, "adm-EquipmentMailbox");

                const string admMsaExtendingObjectName = "adm-GroupManagedServiceAccountExtendingObject";
                ObjectClass admMsaExtendingObjectClass = backendSchema.GetObjectClass(admMsaExtendingObjectName);
                MergeObjectClass(admMsaExtendingObjectClass, "msDS-GroupManagedServiceAccount");

                const string admDMSAExtendingObjectName = "adm-DelegatedManagedServiceAccountExtendingObject";
                ObjectClass admDMSAExtendingObjectClass = backendSchema.GetObjectClass(admDMSAExtendingObjectName);
                MergeObjectClass(admDMSAExtendingObjectClass, "msDS-DelegatedManagedServiceAccount");

            }
            /// <summary>
            /// Merges the two reference lists wholesale through their own MergeWith, so the
            /// on-premises-only rule and the forest intersection used by MergeObjectClass are not
            /// applied here.
            /// </summary>
            private void MergeBackendClassExtensions(ObjectClass extendingObjectClass, string toObjectClass)
            {
                ObjectClassBuilder toBuilder = SchemaBuilder.GetObjectClassBuilder(toObjectClass);
                if (toBuilder == null)
                {
                    //not required objectClasses could be excluded from AD and AzureAD schemas
                    //but they are not excluded from backend schema
                    return;
                }

                toBuilder.RequiredAttributes.MergeWith(extendingObjectClass.RequiredAttributes);
                toBuilder.OptionalAttributes.MergeWith(extendingObjectClass.OptionalAttributes);
            }
            private void MergeObjectClass(ObjectClass objectClass, string toObjectClass)
            {
                ObjectClassBuilder toBuilder = SchemaBuilder.GetObjectClassBuilder(toObjectClass);
                if (toBuilder == null)
                {
                    //not required objectClasses could be excluded from AD and AzureAD schemas
                    //but they are not excluded from backend schema
                    return;
                }

                // Required references stay required and optional references stay optional on the
                // target.
                Merge(objectClass.RequiredAttributes, true, toBuilder);
                Merge(objectClass.OptionalAttributes, false, toBuilder);
            }
            private void Merge(IReadOnlyList<DirectorySchemaItemRef> attrRefs, bool isAttributeRequired,
                ObjectClassBuilder target)
            {
                foreach (var attrRef in attrRefs)
                {
                    // A new merger is created per attribute; membership in the on-premises-only
                    // set decides which forest rule applies.
                    ExtendingObjectAttributeMerger merger = Create(attrRef.ItemName);
                    merger.MergeAttribute(attrRef.ItemName, isAttributeRequired, target);
                }
            }
            private ExtendingObjectAttributeMerger Create(string attributeName)
            {
                if (onPremiseOnlyAttributes.Contains(attributeName))
                {
                    return new OnPremiseOnlyAttributeMerger(this);
                }
                return new DefaultAttributeMerger(this);
            }


            private readonly IDirectorySchema backendSchema;
            private readonly HashSet<string> onPremiseOnlyAttributes;
        }

        private abstract class ExtendingObjectAttributeMerger
        {
            protected ExtendingObjectAttributeMerger(ExtendingObjectAttributesMerger owner)
            {
                Owner = owner;
            }
            public abstract void MergeAttribute(string attributeName, bool isAttributeRequired, ObjectClassBuilder target);
            protected ExtendingObjectAttributesMerger Owner
            {
                get;
            }

            /// <summary>
            /// Adds forests to an existing reference, or creates one if there is none, so merging
            /// the same attribute twice does not produce a second reference.
            /// </summary>
            protected static void AddAttributeRef(ObjectClassBuilder target, string attributeName, bool isAttributeRequired, string[] forests)
            {
                var itemRefs = isAttributeRequired ? target.RequiredAttributes : target.OptionalAttributes;
                if (itemRefs.HasItem(attributeName))
                {
                    itemRefs.AddForests(attributeName, forests);
                    return;
                }
                itemRefs.AddItem(attributeName, forests);
            }
        }

        private class DefaultAttributeMerger : ExtendingObjectAttributeMerger
        {
            public DefaultAttributeMerger(ExtendingObjectAttributesMerger owner) : base(owner) { }
            public override void MergeAttribute(string attributeName, bool isAttributeRequired,
                                                ObjectClassBuilder target)
            {
                // Attributes without a builder, for example those filtered out of the backend
                // schema earlier, are skipped, so no reference to a missing type is created.
                if (!Owner.SchemaBuilder.AttributeTypes.TryGetValue(attributeName, out var attr))
                {
                    return;
                }
                // AzureAD options are overwritten with the on-premises ones as soon as the
                // attribute is found, before the forest check below can return.
                attr.OptionsAzureAD = attr.OptionsOnPremise;

                // Example: AllForests [AzureAD, OnPremiseAD] and a target in [AzureAD, Backend,
                // OnPremiseAD] give [AzureAD, OnPremiseAD]. An empty result leaves the attribute's
                // forests and the target's references unchanged.
                string[] forestInterception = GetForestInterception(Owner.AllForests, target.Forests);
                if (forestInterception.Length == 0)
                {
                    return;
                }

                attr.AddForests(forestInterception);
                AddAttributeRef(target, attributeName, isAttributeRequired, forestInterception);
            }
        }

        private class OnPremiseOnlyAttributeMerger : ExtendingObjectAttributeMerger
        {
            public OnPremiseOnlyAttributeMerger(ExtendingObjectAttributesMerger owner) : base(owner) { }
            public override void MergeAttribute(string attributeName, bool isAttributeRequired, ObjectClassBuilder target)
            {
                // Only on-premises forests count here, so these attributes are never added to an
                // AzureAD-only class. The forest check runs before the builder lookup, and the
                // attribute's options are left as they are.
                string[] forestInterception = GetForestInterception(Owner.OnPremiseForests, target.Forests);
                if (forestInterception.Length == 0)
                {
                    return;
                }

                if (!Owner.SchemaBuilder.AttributeTypes.TryGetValue(attributeName, out var attr))
                {
                    return;
                }

                attr.AddForests(forestInterception);
                AddAttributeRef(target, attributeName, isAttributeRequired, forestInterception);
            }
        }

        #endregion

        private readonly List<string> warnings = new List<string>();
        /// <summary>
        /// Cached from CalculateModifyTimestampHash in the constructor.
        /// </summary>
        private readonly int modifyTimestampHash;
        private readonly IDirectorySchema backendSchema;
        /// <summary>
        /// Read only through the AzureADSchema property; the build steps work from the forest list
        /// instead.
        /// </summary>
        private readonly IDirectorySchema azureADSchema;
        /// <summary>
        /// Ascending by forest name, case-insensitive; the Calculate methods and every merge step
        /// iterate it in this order.
        /// </summary>
        private readonly SortedList<string, ForestDirectorySchemaInfo> forestSchemas;
    }
}
