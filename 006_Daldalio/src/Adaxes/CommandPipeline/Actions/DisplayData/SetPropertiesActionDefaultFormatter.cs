/*
 * Turns the property changes queued in a SetPropertiesAction into readable display data: a primary
 * item, a default group of items, related objects and extra groups. It also produces one-line
 * capitalized descriptions for single property entries. BuildDisplayData orders the action's
 * property names by target object type. For each name it looks up a specialized formatter in a
 * static map keyed by property name, falling back to a generic formatter or an image formatter.
 * One PropertyModificationFormatterContext is shared by all formatters in a pass; its
 * ProcessedProperties set records names already rendered, so a formatter that covers several
 * related properties keeps them from being shown twice. GetModificationDescriptionXml takes a
 * per-entry path that needs no context and builds its own disposable formatter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.BusinessUnits;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.DisplayData;
using Daldalio.Adaxes.Utils.Mime;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.CommandPipeline.Actions.DisplayData
{
    /// <summary>
    /// Default formatter for SetPropertiesAction. It accepts any action and object and renders each
    /// modified property through the nested formatter classes below.
    /// </summary>
    internal class SetPropertiesActionDefaultFormatter : SetPropertiesActionFormatter
    {
        /// <summary>
        /// Built once per process from the formatter list in CreateFormatters and shared by every
        /// call. The dictionary is created without a comparer, so lookups by property name are
        /// ordinal and case-sensitive, unlike the OrdinalIgnoreCase sets used for ordering and
        /// processed-property tracking.
        /// </summary>
        private static readonly Dictionary<string, PropertyModificationFormatter> formatters = CreateFormatters();

        #region Output

        /// <summary>
        /// Returns true for every action and object, so this formatter can be chosen for any
        /// set-properties operation regardless of the target's type.
        /// </summary>
        public override bool CanFormat([NotNull] SetPropertiesAction action, [NotNull] IAdmObject obj)
        {
            return true;
        }

        /// <summary>
        /// Entry point for one display pass. It walks the ordered property names and lets each
        /// one's formatter add items to the shared default group, skipping names a previous
        /// formatter already claimed. It then attaches the default group and makes sure a primary
        /// item exists. The formatters depend on running in this order, because AddItems decides
        /// the primary item from how many properties have been processed so far.
        /// </summary>
        public override void BuildDisplayData([NotNull] SetPropertiesAction action, [NotNull] BuildDisplayDataContext context)
        {
            // The order depends on the object type. For example, a user gets the userProps order
            // first, and any remaining names follow in the order the action lists them.
            var orderedProperties = PropertyOrderBuilder.GetOrderedProperties(context.TargetObjectType, action);

            // A new context creates its default item group right away, so every formatter in this
            // pass adds to the same group. Display names come from the action's parameter names
            // first. IsSingleModification is true only when exactly one property name was ordered.
            var formatterContext = new PropertyModificationFormatterContext(context)
            {
                CustomPropertyDisplayNameProvider = (propName, _) => action.TryGetParameterDisplayName(propName),
                IsSingleModification = orderedProperties.Count == 1
            };

            foreach (var propName in orderedProperties)
            {
                // Multi-property formatters mark their sibling names as processed. For example,
                // once the account options formatter has rendered userAccountControl together with
                // pwdLastSet, the later pwdLastSet name is skipped here and is not rendered a
                // second time.
                if (formatterContext.ProcessedProperties.Contains(propName))
                {
                    continue;
                }

                // A specialized formatter may decline a property by not marking it processed. When
                // TryGetValue fails, formatter is left null and is replaced in the next block.
                if (formatters.TryGetValue(propName, out var formatter))
                {
                    formatter.AddToDisplayData(action, formatterContext);
                }

                // Runs when no specialized formatter exists, or when it left the name unprocessed.
                // For example, the account options formatter leaves userAccountControl unmarked if
                // its value cannot be read as an int, and the membership rules formatter leaves
                // its update-now property alone when no rules XML is present. In those cases the
                // generic or image formatter renders the raw change.
                if (!formatterContext.ProcessedProperties.Contains(propName))
                {
                    formatter = CreateDefaultFormatter(action, propName);
                    formatter.AddToDisplayData(action, formatterContext);
                }
            }

            // The default group is attached only if some formatter added an item to it. This
            // happens after the loop, so groups that formatters attached directly during the loop,
            // such as the membership rules group, already exist when the default group is placed
            // through AddFirstToParent.
            if (!formatterContext.DefaultGroupBuilder.IsEmpty())
            {
                formatterContext.DefaultGroupBuilder.AddFirstToParent();
            }

            // AddItems normally sets the primary item with the first item it receives. This covers
            // passes where no item was added at all, for example when every entry produced a null
            // item, so the result still carries the general "update properties" operation name.
            if (!context.ResultBuilder.IsPrimaryItemSpecified)
            {
                context.ResultBuilder.SetPrimaryItem(GetModifyObjectGeneralOperationName(context), null);
            }
        }

        /// <summary>
        /// Describes one property entry as capitalized text without a BuildDisplayDataContext. The
        /// mask is passed through to the chosen formatter; only the account options formatter reads
        /// it, as the set of changed userAccountControl bits.
        /// </summary>
        public string GetModificationDescriptionXml(IADsPropertyEntry entry, int mask = 0)
        {
            if (formatters.TryGetValue(entry.Name, out var formatter))
            {
                return formatter.GetModificationDescriptionXml(entry, mask);
            }

            // Properties without a specialized formatter use the same generic-or-image choice as
            // BuildDisplayData, built here from the entry alone.
            formatter = CreateDefaultFormatter(entry);
            return formatter.GetModificationDescriptionXml(entry, mask);
        }

        /// <summary>
        /// Returns true, so the operation name produced here may carry item text appended after the
        /// general name, as AddItems does with "{0} - {1}".
        /// </summary>
        public override bool CanOperationNameContainAdditionalData()
        {
            return true;
        }

        [NotNull]
        private static Dictionary<string, PropertyModificationFormatter> CreateFormatters()
        {
            // Order matters. When two formatters list the same property in AddEffectiveProperties,
            // the earlier one in this array owns it. The UPN formatter is registered for
            // userPrincipalName on every object type and hands off to the generic path when the
            // target is not a managed domain.
            var propFormatters = new PropertyModificationFormatter[]
            {
                new ApprovalRequestStateModificationFormatter(),
                new BusinessUnitMembershipRulesModificationFormatter(),
                new UserPrincipalNameForManagedDomainModificationFormatter(),
                new AdmSslUsageModificationFormatter(),
                new AdmDirectoryTypeModificationFormatter(),
                new AdmDomainSyncedObjectManagementFormatter(),
                new AdmParentRolesModificationFormatter(),
                new AdmEnabledModificationFormatter(),
                new UnicodePwdModificationFormatter(),
                new AccountOptionsModificationsFormatter(),
                new UnlockAccountModificationFormatter(),
                new CountryModificationFormatter(),
                new NameModificationFormatter(),
                new AdmGroupMembershipTypeModificationFormatter(),
                new AdmGroupMembershipRulesModificationFormatter(),
                new AdmGroupMembershipUpdateScheduleFormatter(),
                new MemberModificationFormatter(),
                new ManageByModificationFormatter(),
                new M365LicensesFormatter()
            };

            // Capacity is the formatter count. Formatters that cover several properties add more
            // keys, so the dictionary can grow past this size.
            var result = new Dictionary<string, PropertyModificationFormatter>(propFormatters.Length);

            foreach (var formatter in propFormatters)
            {
                var props = new List<string>();
                // Each formatter reports the property names it handles. Every reported name
                // becomes a key that points to that same formatter instance, and the instance is
                // shared across all display passes.
                formatter.AddEffectiveProperties(props);

                foreach (string prop in props)
                {
                    // Duplicate names are ignored instead of throwing, so the first registration
                    // wins.
                    if (!result.ContainsKey(prop))
                    {
                        result.Add(prop, formatter);
                    }
                }
            }

            return result;
        }

        [NotNull]
        private static PropertyModificationFormatter CreateDefaultFormatter(
            [NotNull] SetPropertiesAction action, [NotNull] string propertyName)
        {
            // Takes the entry from the action's own property list without cloning it, so the
            // formatter reads the live entry rather than a copy.
            return CreateDefaultFormatter(action.AdmPropertyList.GetEntryWithoutCloning(propertyName));
        }

        [NotNull]
        private static PropertyModificationFormatter CreateDefaultFormatter([NotNull] IADsPropertyEntry entry)
        {
            // Syntax is resolved from the schema by property name through the inherited
            // GetSyntaxDetector, not taken from the value's ADSI type.
            var syntax = GetSyntaxDetector(entry.Name).DetectSyntax(entry.Name);

            // Only binary-blob and case-exact-string syntaxes whose values arrive as octet strings
            // can be shown as images. Every other property gets the generic single-property
            // formatter.
            if (syntax.Type.IsBinaryBlob() || syntax.Type == SyntaxType.CaseExactString)
            {
                if (entry.ADsType == ADSTYPEENUM.ADSTYPE_OCTET_STRING)
                {
                    if (syntax.Type.IsBinaryBlob()) // for Octet that is only one way how we can modify value - using image byte array
                    {
                        return new PhotoModificationFormatter(entry.Name);
                    }
                    else if (syntax.Type == SyntaxType.CaseExactString) // in some cases we can detect image data - so formatting is still applicable
                    {
                        // For a case-exact string syntax, every value must be detected as an image
                        // by MimeParser. An empty value list, or one image next to one non-image
                        // value, falls through to the generic formatter.
                        var values = AdsPropertyEntry.ExtractRawValues<byte[]>(entry);

                        if (values.Length > 0 && values.All(value => MimeParser.Detect(value).IsImage()))
                        {
                            return new PhotoModificationFormatter(entry.Name);
                        }
                    }
                }
            }

            // Generic fallback that renders the property's display name and its formatted values
            // with add, clear, delete or set wording.
            return new SinglePropertyModificationFormatter(entry.Name);
        }

        [NotNull]
        private static string GetModifyObjectGeneralOperationName([NotNull] BuildDisplayDataContext context)
        {
            // Object type comparisons are case-insensitive, so "ADM-SERVICELOG" matches as well.
            if (StringComparer.OrdinalIgnoreCase.Equals(context.TargetObjectType, "adm-ServiceLog"))
            {
                return ActionNameTemplates.UpdateLoggingSettings;
            }

            if (StringComparer.OrdinalIgnoreCase.Equals(context.TargetObjectType, "adm-SelfServiceClientSettings"))
            {
                return ActionNameTemplates.UpdateSelfServiceClientSettings;
            }

            if (StringComparer.OrdinalIgnoreCase.Equals(context.TargetObjectType, "adm-ReportsRootContainer"))
            {
                return ActionNameTemplates.UpdateReportsRoot;
            }

            // Uses the current culture because the template comes from localized resources.
            return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                ActionNameTemplates.UpdatePropertiesCapitalized, context.GetTargetObjectDisplayName());
        }

        #endregion Output

        #region Nested Types

        /// <summary>
        /// Decides the order in which modified properties are displayed. Known object types use a
        /// fixed list of properties first. Every other type uses the action's own order, with
        /// related properties from propertyGroupsMap pulled together.
        /// </summary>
        private static class PropertyOrderBuilder
        {
            /// <summary>
            /// Maps each member of a group to the whole group array. In the fallback ordering, the
            /// first time any member is met, all members of its group that the action contains are
            /// emitted at once, in group order. The first group covers password and account
            /// options; the second covers domain settings.
            /// </summary>
            private static readonly Dictionary<string, string[]> propertyGroupsMap = BuildPropertyGroupsMap(
            [
                [ADProperties.Password, ADProperties.PwdLastSet, AdmProperties.CannotChangePassword,
                    ADProperties.UserAccountControl],

                [AdmProperties.DirectoryType, ADProperties.DC, ADProperties.UserPrincipalName,
                    AdmProperties.DomainTenantId, AdmProperties.DomainNationalCloud, ADProperties.DisplayName,
                    AdmProperties.SyncDataInterval, AdmProperties.DefaultLocations,
                    AdmProperties.SyncDataOwner, AdmProperties.SyncDataOwnerPermanent,
                    AdmProperties.DomainSyncedObjectManagement, AdmProperties.SslUsage]
            ]);

            /// <summary>
            /// Display order for user-like objects: user, contact, inetOrgPerson and linked mailbox
            /// types. "ipPhone" is written as a literal name here, unlike its neighbours.
            /// </summary>
            private static readonly string[] userProps =
            [
                ADProperties.Name, ADProperties.CN, ADProperties.GivenName, ADProperties.Surname,
                ADProperties.Initials, ADProperties.DisplayName, ADProperties.Description,
                ADProperties.PhysicalDeliveryOfficeName, ADProperties.TelephoneNumber, ADProperties.OtherTelephone,
                ADProperties.Email, ADProperties.WebPage, ADProperties.OtherHomePage,
                ADProperties.UserPrincipalName, ADProperties.SAMAccountName, ADProperties.Password,
                ADProperties.UserAccountControl, ADProperties.ExpirationDate, ADProperties.LogonHours,
                ADProperties.UserWorkstations, ADProperties.ProfilePath, ADProperties.LogonScript,
                ADProperties.HomeFolderPath, ADProperties.HomeFolderDriveLetter, ADProperties.Title,
                ADProperties.Department, ADProperties.Company, ADProperties.Manager,
                ADProperties.Assistant, ADProperties.Secretary, ADProperties.EmployeeType,
                ADProperties.EmployeeId,  ADProperties.StreetAddress,
                ADProperties.PostOfficeBox, ADProperties.City, ADProperties.StateOrProvince,
                ADProperties.PostalCode, ADProperties.Country, ADProperties.HomeAddress,
                ADProperties.Mobile, ADProperties.MobileAlt, ADProperties.HomePhone, ADProperties.HomePhoneAlt,
                ADProperties.Fax, ADProperties.FaxAlt, ADProperties.Pager, ADProperties.PagerAlt,
                "ipPhone", ADProperties.OtherIpPhone, ADProperties.AdditionalInfo,
                ADProperties.PersonalTitle, ADProperties.MiddleName, ADProperties.Suffix, ADProperties.SeeAlso,
                AdmProperties.ProtectedFromDeletion
            ];

            /// <summary>
            /// Display order for group objects.
            /// </summary>
            private static readonly string[] groupProps =
            [
                ADProperties.CN, ADProperties.Description, ADProperties.GroupType, ADProperties.ManagedBy,
                AdmProperties.ManagedByList, AdmProperties.ManagerCanUpdateMembersOptions, ADProperties.SAMAccountName,
                ADProperties.Email, ADProperties.AdditionalInfo, AdmProperties.ProtectedFromDeletion
            ];

            /// <summary>
            /// Display order for computer objects.
            /// </summary>
            private static readonly string[] computerProps =
            [
                ADProperties.Name, ADProperties.CN, ADProperties.Description, ADProperties.Location,
                ADProperties.ManagedBy, AdmProperties.ManagedByList, ADProperties.SeeAlso,
                AdmProperties.ProtectedFromDeletion
            ];

            /// <summary>
            /// Display order for organizational units. "street" is written as a literal name here,
            /// while user objects use ADProperties.StreetAddress.
            /// </summary>
            private static readonly string[] ouProps =
            [
                ADProperties.OU, ADProperties.Description,
                ADProperties.TelephoneNumber, ADProperties.Fax,
                ADProperties.WebPage, ADProperties.ManagedBy, AdmProperties.ManagedByList,
                "street", ADProperties.PostOfficeBox, ADProperties.City,
                ADProperties.StateOrProvince, ADProperties.PostalCode, ADProperties.Country,
                ADProperties.SeeAlso, AdmProperties.ProtectedFromDeletion
            ];

            /// <summary>
            /// Display order for plain containers.
            /// </summary>
            private static readonly string[] containerProps =
            [
                ADProperties.CN, ADProperties.Description, AdmProperties.ProtectedFromDeletion
            ];

            /// <summary>
            /// Display order for room and equipment mailboxes.
            /// </summary>
            private static readonly string[] resourceMailboxProps =
            [
                ADProperties.Name, ADProperties.CN, ADProperties.DisplayName, ADProperties.Description,
                ADProperties.TelephoneNumber, ADProperties.OtherTelephone, ADProperties.Email,
                ADProperties.WebPage, ADProperties.OtherHomePage, ADProperties.StreetAddress,
                ADProperties.City, ADProperties.StateOrProvince, ADProperties.PostalCode,
                ADProperties.Country, ADProperties.PhysicalDeliveryOfficeName,
                ADProperties.AdditionalInfo, ADProperties.Department, ADProperties.Company,
                ADProperties.Division, ADProperties.UserPrincipalName, ADProperties.SAMAccountName,
                ADProperties.SeeAlso, AdmProperties.ProtectedFromDeletion
            ];

            /// <summary>
            /// Matches the object type case-insensitively against the known kinds and uses the
            /// matching list. A null type, or a type not listed here, goes to the group-based
            /// ordering below.
            /// </summary>
            [NotNull]
            public static List<string> GetOrderedProperties([CanBeNull] string objectType,
                [NotNull] SetPropertiesAction action)
            {
                if (objectType != null)
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(objectType, Daldalio.Adaxes.Ldap.ObjectClassNames.User)
                        || StringComparer.OrdinalIgnoreCase.Equals(objectType, ObjectClassNames.Contact)
                        || StringComparer.OrdinalIgnoreCase.Equals(objectType, ObjectClassNames.InetOrgPerson)
                        || StringComparer.OrdinalIgnoreCase.Equals(objectType, ObjectClassNames.AdmLinkedMailbox))
                    {
                        return GetOrderedProperties(userProps, action);
                    }

                    if (StringComparer.OrdinalIgnoreCase.Equals(objectType, Daldalio.Adaxes.Ldap.ObjectClassNames.Group))
                    {
                        return GetOrderedProperties(groupProps, action);
                    }

                    if (StringComparer.OrdinalIgnoreCase.Equals(objectType, ObjectClassNames.Computer))
                    {
                        return GetOrderedProperties(computerProps, action);
                    }

                    if (StringComparer.OrdinalIgnoreCase.Equals(objectType, Daldalio.Adaxes.Ldap.ObjectClassNames.OrganizationalUnit))
                    {
                        return GetOrderedProperties(ouProps, action);
                    }

                    if (StringComparer.OrdinalIgnoreCase.Equals(objectType, ObjectClassNames.Container))
                    {
                        return GetOrderedProperties(containerProps, action);
                    }

                    if (StringComparer.OrdinalIgnoreCase.Equals(objectType, Daldalio.Adaxes.Ldap.ObjectClassNames.AdmRoomMailbox)
                        || StringComparer.OrdinalIgnoreCase.Equals(objectType, ObjectClassNames.AdmEquipmentMailbox))
                    {
                        return GetOrderedProperties(resourceMailboxProps, action);
                    }
                }

                // Fallback ordering. For example, with entries in the order Description,
                // PwdLastSet, UserAccountControl, Password, the result is Description, then
                // Password, PwdLastSet and UserAccountControl as one block in group order. The
                // later UserAccountControl and Password entries are skipped as already handled.
                var handledProps = new HashSet<string>(action.AdmPropertyList.PropertyCount,
                    StringComparer.OrdinalIgnoreCase);

                var orderedProperties = new List<string>(action.AdmPropertyList.PropertyCount);

                for (int i = 0; i < action.AdmPropertyList.PropertyCount; i++)
                {
                    var entry = action.AdmPropertyList.GetEntryWithoutCloning(i);

                    // Skips names already emitted, whether as an earlier duplicate entry or as
                    // part of a group block.
                    if (handledProps.Contains(entry.Name))
                    {
                        continue;
                    }

                    // Properties that belong to no group keep their position in the action's
                    // order.
                    if (!propertyGroupsMap.TryGetValue(entry.Name, out var propGroup))
                    {
                        orderedProperties.Add(entry.Name);
                        handledProps.Add(entry.Name);
                        continue;
                    }

                    // Only group members that the action actually contains are added. The current
                    // entry is one of them, so it lands at its group position rather than at its
                    // own index.
                    foreach (string prop in propGroup)
                    {
                        if (action.AdmPropertyList.ContainsEntry(prop))
                        {
                            orderedProperties.Add(prop);
                            handledProps.Add(prop);
                        }
                    }
                }

                return orderedProperties;
            }

            /// <summary>
            /// Lists the known properties first, in the type's order, then every other property in
            /// the action's order. For a user with entries Description, Foo and GivenName, the
            /// result is GivenName, Description, Foo, because userProps puts GivenName before
            /// Description.
            /// </summary>
            [NotNull]
            private static List<string> GetOrderedProperties([NotNull] string[] propsGroup,
                [NotNull] SetPropertiesAction action)
            {
                var handledProps = new HashSet<string>(action.AdmPropertyList.PropertyCount,
                    StringComparer.OrdinalIgnoreCase);

                var orderedProperties = new List<string>(action.AdmPropertyList.PropertyCount);

                // Add properties from the specified property group if the action contains them.
                for (int i = 0; i < propsGroup.Length; i++)
                {
                    // A list property the action does not modify is simply left out, so unused
                    // names never reach the formatters.
                    string prop = propsGroup[i];

                    if (action.AdmPropertyList.ContainsEntry(prop))
                    {
                        orderedProperties.Add(prop);
                        handledProps.Add(prop);
                    }
                }

                // Add ramaining properties from the action.
                for (int i = 0; i < action.AdmPropertyList.PropertyCount; i++)
                {
                    // Picks up properties outside the type's list and any name not yet handled,
                    // with each name added only once.
                    var entry = action.AdmPropertyList.GetEntryWithoutCloning(i);

                    if (handledProps.Contains(entry.Name))
                    {
                        continue;
                    }

                    orderedProperties.Add(entry.Name);
                    handledProps.Add(entry.Name);
                }

                return orderedProperties;
            }

            /// <summary>
            /// Builds a case-insensitive lookup from property name to its group. If a name appears
            /// in several groups, the first group keeps it. Capacity is the number of groups, so
            /// the map grows as member names are added.
            /// </summary>
            [NotNull]
            private static Dictionary<string, string[]> BuildPropertyGroupsMap([NotNull] string[][] groups)
            {
                var map = new Dictionary<string, string[]>(groups.Length, StringComparer.OrdinalIgnoreCase);

                foreach (string[] group in groups)
                {
                    foreach (string prop in group)
                    {
                        if (!map.ContainsKey(prop))
                        {
                            map.Add(prop, group);
                        }
                    }
                }

                return map;
            }
        }

        /// <summary>
        /// State shared by every formatter during one BuildDisplayData call: the parent context,
        /// the set of processed names, the default item group and how property names are displayed.
        /// </summary>
        private class PropertyModificationFormatterContext
        {
            [NotNull]
            private readonly BuildDisplayDataContext parentContext;

            /// <summary>
            /// Case-insensitive set of names that have been rendered or deliberately suppressed. A
            /// formatter adds a name to claim it, and BuildDisplayData skips any name found here.
            /// </summary>
            [NotNull]
            private readonly HashSet<string> processedProperties =
                new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            /// <summary>
            /// Group with no title that collects ordinary items. BuildDisplayData attaches it to
            /// the result only if it is not empty.
            /// </summary>
            [NotNull]
            private readonly OperationItemGroupBuilder defaultGroupBuilder;

            /// <summary>
            /// Optional callback that supplies display names from the action's parameters before
            /// the standard name lookup.
            /// </summary>
            [CanBeNull]
            private Func<string, string, string> customPropertyDisplayNameProvider;

            public PropertyModificationFormatterContext([NotNull] BuildDisplayDataContext parentContext)
            {
                this.parentContext = parentContext;
                // The group is created from the parent's result builder at construction, so every
                // formatter in the pass adds to the same group.
                defaultGroupBuilder = this.parentContext.ResultBuilder.CreateItemGroup(null);
            }

            [NotNull]
            public HashSet<string> ProcessedProperties
            {
                get { return processedProperties; }
            }

            [NotNull]
            public BuildDisplayDataContext ParentContext
            {
                get { return parentContext; }
            }

            [NotNull]
            public OperationItemGroupBuilder DefaultGroupBuilder
            {
                get { return defaultGroupBuilder; }
            }

            [CanBeNull]
            public Func<string, string, string> CustomPropertyDisplayNameProvider
            {
                get { return customPropertyDisplayNameProvider; }
                set { customPropertyDisplayNameProvider = value; }
            }

            /// <summary>
            /// Set by BuildDisplayData to true only when the ordered list held exactly one
            /// property.
            /// </summary>
            public bool IsSingleModification { get; set; }

            /// <summary>
            /// Passes the custom provider through, so a display name defined by the action's
            /// parameters takes priority.
            /// </summary>
            [NotNull]
            public string GetPropertyDisplayName([NotNull] string propertyName)
            {
                return ParentContext.DisplayDataHelper.GetPropertyDisplayName(
                    propertyName, ParentContext.TargetObjectType, CustomPropertyDisplayNameProvider);
            }

            /// <summary>
            /// Three-way answer: null when there is no target object, false when the target is not
            /// a group, and otherwise whether its membership type is rule-based. A membership type
            /// change pending in the same action wins over the stored value; for example, switching
            /// an assigned group to rule-based gives true.
            /// </summary>
            [PublicAPI]
            public bool? IsTargetObjectRoleBasedGroup([NotNull] SetPropertiesAction action)
            {
                if (ParentContext.TargetObject == null)
                {
                    return null;
                }

                if (!StringComparer.OrdinalIgnoreCase.Equals(ParentContext.TargetObjectType, Daldalio.Adaxes.Ldap.ObjectClassNames.Group))
                {
                    return false;
                }

                if (action.AdmPropertyList.ContainsEntry(AdmProperties.GroupMembershipType))
                {
                    return AdmGroupHelper.GetMembershipType(action.AdmPropertyList)
                                         == ADM_GROUPMEMBERSHIPTYPE_ENUM.ADM_GROUPMEMBERSHIPTYPE_RULEBASED;
                }

                return AdmGroupHelper.GetMembershipType(ParentContext.TargetObject)
                                     == ADM_GROUPMEMBERSHIPTYPE_ENUM.ADM_GROUPMEMBERSHIPTYPE_RULEBASED;
            }
        }

        /// <summary>
        /// Base for all property formatters. It declares which property names a formatter owns and
        /// how it renders them, and it provides the shared helpers for item creation, primary item
        /// handling and template choice.
        /// </summary>
        private abstract class PropertyModificationFormatter
        {
            /// <summary>
            /// Adds the names this formatter handles. CreateFormatters maps each of them to this
            /// instance.
            /// </summary>
            public abstract void AddEffectiveProperties([NotNull] List<string> properties);

            /// <summary>
            /// Renders the formatter's properties from the action into the context. An
            /// implementation should mark the names it handles as processed; otherwise
            /// BuildDisplayData also runs the generic fallback for them.
            /// </summary>
            public abstract void AddToDisplayData(
                [NotNull] SetPropertiesAction action, [NotNull] PropertyModificationFormatterContext context);

            /// <summary>
            /// Default capitalized description for one entry, used where no BuildDisplayDataContext
            /// exists. The operation name formatter is disposed at the end of the method through
            /// the using declaration.
            /// </summary>
            [NotNull]
            public virtual string GetModificationDescriptionXml([NotNull] IADsPropertyEntry entry, int mask = 0)
            {
                using var formatter = OperationNameFormatter.Create(true);
                var helper = new BuildDisplayDataHelper(formatter, false);

                // Passes no custom provider, so action parameter names are not used on this path.
                string propDisplayName = helper.GetPropertyDisplayName(entry.Name, null);

                string values = string.Empty;

                // Only add, delete and update carry values to show. A clear entry is described by
                // name alone, and any other control code ends with an empty string from
                // GetModificationDescription.
                if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND ||
                    entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE ||
                    entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
                {
                    object[] rawValues = AdsPropertyEntry.ExtractRawValues<object>(entry);

                    values = helper.GetDisplayPropertyValues(entry.Name, GetSyntaxDetector(entry.Name), rawValues,
                        ObjectDisplayNameOptions.EncloseAsPropertyValue);
                }

                // Capitalized, because the result is a standalone description rather than text
                // embedded in a sentence.
                return GetModificationDescription(propDisplayName, values, true, entry.ControlCode);
            }

            /// <summary>
            /// Adds items to the default group and sets the primary item the first time any
            /// formatter adds something. If that item's property is the last one still waiting
            /// (processed count equals the action's property count), the item text is placed inside
            /// the primary item. Otherwise the primary item gets only the general name, with " - "
            /// appended in single-line mode.
            /// </summary>
            protected static void AddItems([NotNull, ItemNotNull] IList<OperationItemDto> items,
                [NotNull] SetPropertiesAction action, [NotNull] PropertyModificationFormatterContext context)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    var item = items[i];

                    if (!context.ParentContext.ResultBuilder.IsPrimaryItemSpecified)
                    {
                        // For example, an action with one property whose single item arrives here
                        // gets a primary item such as "<update X> - <item>". With three
                        // properties, the first item sees only one of three processed, so the
                        // primary item holds just the general name.
                        if (i == items.Count - 1
                            && context.ProcessedProperties.Count
                            == action.PropertyList.PropertyCount)
                        {
                            context.ParentContext.ResultBuilder.SetPrimaryItem(
                                string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} - {1}",
                                    GetModifyObjectGeneralOperationName(context.ParentContext), item.Xml), item.Data);
                        }
                        else
                        {
                            // In single-line mode the trailing " - " separates the general name
                            // from the item text that follows it.
                            string format = context.ParentContext.SingleLineFormat ? "{0} - " : "{0}";

                            context.ParentContext.ResultBuilder.SetPrimaryItem(
                                string.Format(System.Globalization.CultureInfo.CurrentCulture, format,
                                    GetModifyObjectGeneralOperationName(context.ParentContext)), null);
                        }
                    }

                    // Every item also goes into the default group, including one whose text was
                    // copied into the primary item.
                    context.DefaultGroupBuilder.AddItem(item);
                }
            }

            /// <summary>
            /// Generic item for one entry. It returns null when an add, delete or update yields an
            /// empty values string, so callers drop the item. A clear gets a description without
            /// values and, if requested, item data built from an empty value array. Other control
            /// codes produce an item with empty text.
            /// </summary>
            [CanBeNull]
            protected OperationItemDto CreateItemFromEntry([NotNull] IADsPropertyEntry entry,
                [CanBeNull] Func<string, object[], BuildDisplayDataContext, OperationItemDataDto> dataProvider,
                [NotNull] PropertyModificationFormatterContext context)
            {
                string propDisplayName = context.GetPropertyDisplayName(entry.Name);

                OperationItemDataDto itemData = null;
                string values = string.Empty;

                if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND ||
                    entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE ||
                    entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
                {
                    object[] rawValues = AdsPropertyEntry.ExtractRawValues<object>(entry);

                    // Item data is built only when a provider was supplied and the parent context
                    // asks for data.
                    if (dataProvider != null && context.ParentContext.ItemDataShouldBeAdded)
                    {
                        itemData = dataProvider(entry.Name, rawValues, context.ParentContext);
                    }

                    values = context.ParentContext.DisplayDataHelper.GetDisplayPropertyValues(
                        entry.Name, GetSyntaxDetector(entry.Name), rawValues,
                        ObjectDisplayNameOptions.EncloseAsPropertyValue);

                    // Returning null here means no item is shown, but the property stays marked as
                    // processed by the caller.
                    if (string.IsNullOrEmpty(values))
                    {
                        return null;
                    }
                }
                else if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR
                    && dataProvider != null
                    && context.ParentContext.ItemDataShouldBeAdded)
                {
                    // A clear has no values, so the provider receives an empty array.
                    itemData = dataProvider(entry.Name, [], context.ParentContext);
                }

                // Lowercase, because items are shown inside a larger sentence or list.
                string name = GetModificationDescription(propDisplayName, values, false, entry.ControlCode);

                return new OperationItemDto
                {
                    Xml = name,
                    Data = itemData
                };
            }

            /// <summary>
            /// Chooses a template by control code. The argument order differs: add and delete pass
            /// values then name, update passes name then values, and clear passes only the name.
            /// Any other control code yields an empty string.
            /// </summary>
            [NotNull]
            private string GetModificationDescription([NotNull] string displayName, [NotNull] string valuesDescription,
                bool isCapitalized, ADS_PROPERTY_OPERATION_ENUM controlCode)
            {
                return controlCode switch
                {
                    ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND => string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                    GetAddPropertyTemplate(isCapitalized), valuesDescription, displayName),

                    ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR => string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                    GetClearPropertyTemplate(isCapitalized), displayName),

                    ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE => string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                    GetDeletePropertyTemplate(isCapitalized), valuesDescription, displayName),

                    ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE => string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                    GetSetPropertyTemplate(isCapitalized, true), displayName, valuesDescription),

                    _ => string.Empty
                };
            }

            /// <summary>
            /// Template for adding values, capitalized for standalone descriptions and lowercase
            /// for embedded items.
            /// </summary>
            [NotNull]
            private static string GetAddPropertyTemplate(bool isCapitalized)
            {
                if (isCapitalized)
                {
                    return ActionNameTemplates.AddPropertyPresentSpecificCapitalized;
                }

                return ActionNameTemplates.AddPropertyPresentSpecific;
            }

            /// <summary>
            /// Clear template taking only the property name; also used by the membership rules
            /// formatter when the rule set is empty.
            /// </summary>
            [NotNull]
            protected static string GetClearPropertyTemplate(bool isCapitalized)
            {
                if (isCapitalized)
                {
                    return ActionNameTemplates.ClearPropertyPresentSpecificCapitalized;
                }

                return ActionNameTemplates.ClearPropertyPresentSpecific;
            }

            /// <summary>
            /// Template for removing specific values.
            /// </summary>
            [NotNull]
            private static string GetDeletePropertyTemplate(bool isCapitalized)
            {
                if (isCapitalized)
                {
                    return ActionNameTemplates.DeletePropertyPresentSpecificCapitalized;
                }

                return ActionNameTemplates.DeletePropertyPresentSpecific;
            }

            /// <summary>
            /// With showValue false the template has no value placeholder. It is used for headers
            /// whose details follow separately, such as membership rules and licenses.
            /// </summary>
            [NotNull]
            protected static string GetSetPropertyTemplate(bool isCapitalized, bool showValue)
            {
                if (isCapitalized)
                {
                    return showValue
                         ? ActionNameTemplates.SetPropertyPresentSpecificCapitalized
                         : ActionNameTemplates.SetPropertyWithoutValuePresentSpecificCapitalized;
                }
                else
                {
                    return showValue
                         ? ActionNameTemplates.SetPropertyPresentSpecific
                         : ActionNameTemplates.SetPropertyWithoutValuePresentSpecific;
                }
            }
        }

        /// <summary>
        /// Renders one property as one item. It serves both as the generic fallback and as the base
        /// for formatters that special-case some values and defer the rest.
        /// </summary>
        private class SinglePropertyModificationFormatter : PropertyModificationFormatter
        {
            /// <summary>
            /// Name of the one property this instance renders.
            /// </summary>
            private readonly string propertyName;

            public SinglePropertyModificationFormatter(string propertyName)
            {
                this.propertyName = propertyName;
            }

            public override void AddEffectiveProperties(List<string> properties)
            {
                properties.Add(propertyName);
            }

            public override void AddToDisplayData(SetPropertiesAction action,
                PropertyModificationFormatterContext context)
            {
                // Does nothing when the action lacks the property. For example, the country
                // formatter calls this for its base property even when only a related property is
                // being changed.
                if (!action.AdmPropertyList.ContainsEntry(propertyName))
                {
                    return;
                }

                // Marked before the item is built, so a null item still counts as handled and no
                // generic fallback runs for this name.
                context.ProcessedProperties.Add(propertyName);

                var entry = action.AdmPropertyList.GetEntryWithoutCloning(propertyName);

                AddToDisplayData(entry, action, context);
            }

            protected string PropertyName
            {
                get { return propertyName; }
            }

            /// <summary>
            /// Lets subclasses render an entry they selected themselves. The name formatter uses it
            /// after choosing between the name entry and the RDN entry.
            /// </summary>
            protected void AddToDisplayData(IADsPropertyEntry entry, SetPropertiesAction action,
                PropertyModificationFormatterContext context)
            {
                var item = CreateDisplayDataItem(entry, action, context);

                if (item == null)
                {
                    return;
                }

                // A one-element list lets single items go through the same primary item logic in
                // AddItems.
                AddItems([item], action, context);
            }

            /// <summary>
            /// Override point for special value rendering. The default builds the generic item with
            /// default item data through CreateItemDataDefault.
            /// </summary>
            [CanBeNull]
            protected virtual OperationItemDto CreateDisplayDataItem(IADsPropertyEntry entry, SetPropertiesAction action,
                PropertyModificationFormatterContext context)
            {
                return CreateItemFromEntry(entry, CreateItemDataDefault, context);
            }
        }

        /// <summary>
        /// Renders an int update as "display name - value text" using a subclass's value-to-text
        /// mapping. skipItemData set to true suppresses item data on both the special and the
        /// generic paths.
        /// </summary>
        private abstract class EnumValueModificationFormatter : SinglePropertyModificationFormatter
        {
            private readonly bool skipItemData;

            protected EnumValueModificationFormatter(string propertyName, bool skipItemData)
                : base(propertyName)
            {
                this.skipItemData = skipItemData;
            }

            protected override OperationItemDto CreateDisplayDataItem(IADsPropertyEntry entry,
                SetPropertiesAction action, PropertyModificationFormatterContext context)
            {
                // Only an update whose value extracts as an int gets the mapped text. Add, delete,
                // clear or a value of another type go through the generic item.
                if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE
                    && AdsPropertyEntry.TryExtractValue<int>(entry, out int value))
                {
                    string propDisplayName = context.GetPropertyDisplayName(entry.Name);
                    string valueDescription = ConvertValueToDisplayString(value);

                    // Uses a fixed "{0} - {1}" layout with the value enclosed by the formatter,
                    // not one of the localized set templates.
                    var item = new OperationItemDto
                    {
                        Xml = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} - {1}",
                            propDisplayName, context.ParentContext.Formatter.EnclosePropertyValue(valueDescription))
                    };

                    // Item data carries the raw int, not the display text.
                    if (!skipItemData)
                    {
                        item.Data = CreateItemDataDefault(PropertyName, [value], context.ParentContext);
                    }

                    return item;
                }

                // Generic fallback; item data is dropped when skipItemData is true.
                return CreateItemFromEntry(
                    entry, skipItemData ? null : CreateItemDataDefault, context);
            }

            /// <summary>
            /// Maps the raw int to display text. The shown overrides return a fallback string for
            /// values they do not list.
            /// </summary>
            [NotNull]
            protected abstract string ConvertValueToDisplayString(int value);
        }

        /// <summary>
        /// Shows a boolean update of the enabled property as "enable/disable &lt;object kind&gt;".
        /// Other changes use the generic item.
        /// </summary>
        private class AdmEnabledModificationFormatter : SinglePropertyModificationFormatter
        {
            public AdmEnabledModificationFormatter()
                : base(AdmProperties.Enabled)
            {
            }

            protected override OperationItemDto CreateDisplayDataItem(IADsPropertyEntry entry,
                SetPropertiesAction action, PropertyModificationFormatterContext context)
            {
                if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE
                    && AdsPropertyEntry.TryExtractValue<bool>(entry, out bool value))
                {
                    // Lowercase template, since the item is embedded in a larger description.
                    string template = GetTemplateForAdmEnabledProperty(false, value);
                    // The object kind text comes from the target's class, not from the property.
                    string objName = GetObjectName(context.ParentContext.TargetObject);

                    // CreateItem attaches item data for the property with the boolean value.
                    return CreateItem(string.Format(System.Globalization.CultureInfo.CurrentCulture, template, objName),
                        PropertyName, value, context.ParentContext);
                }

                return base.CreateDisplayDataItem(entry, action, context);
            }

            /// <summary>
            /// Maps the target's class to a localized kind name. It returns the generic "object"
            /// text when there is no target, when the class cannot be read or is null, and for any
            /// class not listed.
            /// </summary>
            [NotNull]
            private static string GetObjectName([CanBeNull] IAdmTop targetObject)
            {
                if (targetObject == null)
                {
                    return Strings.GetObjectNameObjectTypeIfNoClass;
                }

                string objClass = null;

                // Reading Class can throw; the exception is swallowed and objClass stays null,
                // which leads to the generic text.
                try
                {
                    objClass = targetObject.Class;
                }
                catch (Exception)
                {
                    // we can't check whether object class is unknown without IADs reference, but we definitely
                    // get exception here when don't have right to get IADs interface.
                }

                if (objClass == null)
                {
                    return Strings.GetObjectNameObjectTypeIfNoClass;
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(objClass, Daldalio.Adaxes.Ldap.ObjectClassNames.AdmRole))
                {
                    return ActionNameTemplates.Role;
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(objClass, ObjectClassNames.AdmBusinessRule))
                {
                    return ActionNameTemplates.BusinessRule;
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(objClass, Daldalio.Adaxes.Ldap.ObjectClassNames.AdmServiceLog))
                {
                    return ActionNameTemplates.ServiceLog;
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(objClass, "adm-ActionLogInfo"))
                {
                    return ActionNameTemplates.ActionLog;
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(objClass, "adm-ModificationLogInfo"))
                {
                    return ActionNameTemplates.ModificationLog;
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(objClass, Daldalio.Adaxes.Ldap.ObjectClassNames.AdmPropertyPattern))
                {
                    return ActionNameTemplates.PropertyPattern;
                }

                return Strings.GetObjectNameObjectTypeIfNoClass;
            }

            /// <summary>
            /// Enable or disable template in the requested capitalization.
            /// </summary>
            [NotNull]
            private static string GetTemplateForAdmEnabledProperty(bool isCapitalized, bool enable)
            {
                if (isCapitalized)
                {
                    return enable
                         ? ActionNameTemplates.EnableObjectPresentSpecificCapitalized
                         : ActionNameTemplates.DisableObjectPresentSpecificCapitalized;
                }
                else
                {
                    return enable
                         ? ActionNameTemplates.EnableObjectPresentSpecific
                         : ActionNameTemplates.DisableObjectPresentSpecific;
                }
            }
        }

        /// <summary>
        /// Shows an update of the approval state as an approve, cancel, deny or pending request
        /// description. Any other change, or an int outside the enum, uses the generic item.
        /// </summary>
        private class ApprovalRequestStateModificationFormatter : SinglePropertyModificationFormatter
        {
            public ApprovalRequestStateModificationFormatter()
                : base(AdmProperties.ApprovalState)
            {
            }

            protected override OperationItemDto CreateDisplayDataItem(IADsPropertyEntry entry,
                SetPropertiesAction action, PropertyModificationFormatterContext context)
            {
                if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE
                    && AdsPropertyEntry.TryExtractValue<int>(entry, out int value))
                {
                    // The Enum.IsDefined check keeps undefined ints out of the cast and away from
                    // the throwing default branch of the switch.
                    if (!Enum.IsDefined(typeof(ADM_APPROVALSTATE_ENUM), value))
                    {
                        return base.CreateDisplayDataItem(entry, action, context);
                    }

                    var approvalState = (ADM_APPROVALSTATE_ENUM)value;

                    // A fixed template with no item data; the approval state value itself is not
                    // shown.
                    return new OperationItemDto { Xml = GetApprovalStateTemplate(approvalState, false) };
                }

                return base.CreateDisplayDataItem(entry, action, context);
            }

            /// <summary>
            /// Only the four listed states have templates. Any other defined state reaching this
            /// switch throws NotSupportedException, so a new state needs its own case here.
            /// </summary>
            [NotNull]
            private static string GetApprovalStateTemplate(
                ADM_APPROVALSTATE_ENUM approvalState, bool isCapitalized)
            {
                return approvalState switch
                {
                    ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED =>
                        GetApprovalRequestTemplate(isCapitalized),
                    ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_CANCELED =>
                        GetCancelApprovalRequestTemplate(isCapitalized),
                    ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_DENIED =>
                        GetDenyApprovalRequestTemplate(isCapitalized),
                    ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING =>
                        GetPendingApprovalRequestTemplate(isCapitalized),
                    _ => throw new NotSupportedException()
                };
            }

            /// <summary>
            /// Template for an approved request.
            /// </summary>
            [NotNull]
            private static string GetApprovalRequestTemplate(bool isCapitalized)
            {
                if (isCapitalized)
                {
                    return ActionNameTemplates.ApprovalStateApproveApprovalRequestPresentSpecificCapitalized;
                }

                return ActionNameTemplates.ApprovalStateApproveApprovalRequestPresentSpecific;
            }

            /// <summary>
            /// Template for a canceled request.
            /// </summary>
            [NotNull]
            private static string GetCancelApprovalRequestTemplate(bool isCapitalized)
            {
                if (isCapitalized)
                {
                    return ActionNameTemplates.ApprovalStateCancelApprovalRequestPresentSpecificCapitalized;
                }

                return ActionNameTemplates.ApprovalStateCancelApprovalRequestPresentSpecific;
            }

            /// <summary>
            /// Template for a denied request.
            /// </summary>
            [NotNull]
            private static string GetDenyApprovalRequestTemplate(bool isCapitalized)
            {
                if (isCapitalized)
                {
                    return ActionNameTemplates.ApprovalStateDenyApprovalRequestPresentSpecificCapitalized;
                }

                return ActionNameTemplates.ApprovalStateDenyApprovalRequestPresentSpecific;
            }

            /// <summary>
            /// Template for a pending request.
            /// </summary>
            [NotNull]
            private static string GetPendingApprovalRequestTemplate(bool isCapitalized)
            {
                if (isCapitalized)
                {
                    return ActionNameTemplates.ApprovalStatePendingApprovalRequestPresentSpecificCapitalized;
                }

                return ActionNameTemplates.ApprovalStatePendingApprovalRequestPresentSpecific;
            }
        }

        /// <summary>
        /// Shows business unit membership rules as rule descriptions. Entries with no binary values
        /// use the generic item.
        /// </summary>
        private class BusinessUnitMembershipRulesModificationFormatter : SinglePropertyModificationFormatter
        {
            public BusinessUnitMembershipRulesModificationFormatter()
                : base(AdmProperties.BusinessUnitMembershipRules)
            {
            }

            protected override OperationItemDto CreateDisplayDataItem(IADsPropertyEntry entry,
                SetPropertiesAction action, PropertyModificationFormatterContext context)
            {
                // Values are read as byte arrays. A null or empty result falls back to the generic
                // item.
                var values = AdsPropertyEntry.ExtractRawValues<byte[]>(entry);
                if (values.IsNullOrEmpty())
                {
                    return base.CreateDisplayDataItem(entry, action, context);
                }

                string propDisplayName = context.GetPropertyDisplayName(entry.Name);
                // Only the first value is deserialized; any further values are ignored.
                byte[] value = values[0];

                // Deserialized against the target object, which may be null when the context has
                // none.
                IAdmBusinessUnitMembershipRules membershipRules
                    = AdmBusinessUnitHelper.DeserializeMembershipRules(context.ParentContext.TargetObject, null, value);

                // An empty rule set is shown as a clear of the property, not as a set to nothing.
                if (membershipRules.Count == 0)
                {
                    return new OperationItemDto
                    {
                        Xml = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                            GetClearPropertyTemplate(false), propDisplayName)
                    };
                }

                // Rules are sorted before they are described, so the text does not depend on the
                // order in which they were stored.
                if (!membershipRules.Sorted)
                {
                    membershipRules.Sort();
                }

                var builder = new System.Text.StringBuilder();
                // The set template receives an empty value, and the rule descriptions are appended
                // after it. For example, rules A and B give "<set template with empty value>A |
                // B".
                builder.AppendFormat(System.Globalization.CultureInfo.CurrentCulture,
                    GetSetPropertyTemplate(false, true), propDisplayName, string.Empty);

                var ruleDescriptions = MembershipRulesDescriptionBuilder
                    .BuildMembershipRuleDescriptions(membershipRules, context.ParentContext);

                for (int i = 0; i < ruleDescriptions.Count; i++)
                {
                    string ruleDescription = ruleDescriptions[i];

                    if (i > 0)
                    {
                        builder.Append(" | ");
                    }

                    builder.Append(ruleDescription);
                }

                // No item data is attached to this item.
                return new OperationItemDto { Xml = builder.ToString() };
            }
        }

        /// <summary>
        /// When the target is a managed domain and the UPN update carries no usable value, the item
        /// shows that the service account is used instead of a blank value.
        /// </summary>
        private class UserPrincipalNameForManagedDomainModificationFormatter : SinglePropertyModificationFormatter
        {
            public UserPrincipalNameForManagedDomainModificationFormatter()
                : base(ADProperties.UserPrincipalName)
            {
            }

            protected override OperationItemDto CreateDisplayDataItem(IADsPropertyEntry entry,
                SetPropertiesAction action, PropertyModificationFormatterContext context)
            {
                // The last clause is true when no string can be extracted or the extracted string
                // is empty. For example, a clear of the UPN on a managed domain shows the service
                // account text. Non-managed-domain targets always use the generic item.
                if (context.ParentContext.TargetObject != null
                    && StringComparer.OrdinalIgnoreCase.Equals(
                        context.ParentContext.TargetObjectType, Daldalio.Adaxes.Ldap.ObjectClassNames.AdmManagedDomain)
                    && !(AdsPropertyEntry.TryExtractValue<string>(entry, out string value) && !value.IsEmpty()))
                {
                    // Display name is resolved for the UPN property explicitly, matching this
                    // formatter's only property.
                    string propDisplayName = context.GetPropertyDisplayName(ADProperties.UserPrincipalName);
                    string adaxesAccountName = Strings.AdaxesServiceAccount;
                    return new OperationItemDto
                    {
                        Xml = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                            GetSetPropertyTemplate(false, true), propDisplayName,
                            context.ParentContext.Formatter.EnclosePropertyValue(adaxesAccountName))
                    };
                }

                return base.CreateDisplayDataItem(entry, action, context);
            }
        }

        /// <summary>
        /// SSL usage as an enum. Item data is skipped, so only text is produced.
        /// </summary>
        private class AdmSslUsageModificationFormatter : EnumValueModificationFormatter
        {
            public AdmSslUsageModificationFormatter()
                : base(AdmProperties.SslUsage, true)
            {
            }

            [NotNull]
            protected override string ConvertValueToDisplayString(int value)
            {
                var sslUsage = (ADM_MANAGEDDOMAIN_SSLUSAGE_ENUM)value;

                // Values other than the two listed show the "not available" text.
                return sslUsage switch
                {
                    ADM_MANAGEDDOMAIN_SSLUSAGE_ENUM.ADM_MANAGEDDOMAIN_SSLUSAGE_SENSITIVEOPS
                        => Strings.SslUsagesSecurityOnly,
                    ADM_MANAGEDDOMAIN_SSLUSAGE_ENUM.ADM_MANAGEDDOMAIN_SSLUSAGE_ALWAYS
                        => Strings.SslUsagesAlways,
                    _ => Strings.NotAvailable,
                };
            }
        }

        /// <summary>
        /// Directory type as an enum, also without item data.
        /// </summary>
        private class AdmDirectoryTypeModificationFormatter : EnumValueModificationFormatter
        {
            public AdmDirectoryTypeModificationFormatter()
                : base(AdmProperties.DirectoryType, true)
            {
            }

            [NotNull]
            protected override string ConvertValueToDisplayString(int value)
            {
                var dirType = (DirectoryType)value;

                // Only on-premises and AzureAD have names; any other value shows "not available".
                return dirType switch
                {
                    DirectoryType.OnPremise => Strings.DomainTypeOnPremises,
                    DirectoryType.AzureAD => Strings.DomainTypeAzureAd,
                    _ => Strings.NotAvailable,
                };
            }
        }

        /// <summary>
        /// Shows the synced-object management options as one described value. If the options cannot
        /// be built or described, the generic item is used.
        /// </summary>
        private class AdmDomainSyncedObjectManagementFormatter : SinglePropertyModificationFormatter
        {
            public AdmDomainSyncedObjectManagementFormatter()
                : base(AdmProperties.DomainSyncedObjectManagement)
            {
            }

            protected override OperationItemDto CreateDisplayDataItem(
                IADsPropertyEntry entry, SetPropertiesAction action, PropertyModificationFormatterContext context)
            {
                try
                {
                    // The string values are passed to the options constructor as a whole list.
                    var optionsList = AdsPropertyEntry.ExtractRawValues<string>(entry);

                    string propDisplayName = context.GetPropertyDisplayName(
                        AdmProperties.DomainSyncedObjectManagement);

                    var options = new AdmDomainSyncedObjectManagementOptions(optionsList);
                    string optionsDescription = DomainSyncedObjectsOptionsBuilder
                        .BuildOptionsDescription(options, context.ParentContext);

                    // An empty description falls back to the generic item rather than showing a
                    // blank value.
                    if (optionsDescription.IsNullOrEmpty())
                    {
                        return base.CreateDisplayDataItem(entry, action, context);
                    }

                    return new OperationItemDto
                    {
                        Xml = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                            GetSetPropertyTemplate(false, true), propDisplayName,
                            context.ParentContext.Formatter.EnclosePropertyValue(optionsDescription))
                    };
                }
                catch (Exception)
                {
                    // Any exception from extraction, construction or description leads to the
                    // generic item.
                    return base.CreateDisplayDataItem(entry, action, context);
                }
            }
        }

        /// <summary>
        /// Shows parent role DNs as role names. An update or append lists the names; a delete or
        /// clear uses the generic item.
        /// </summary>
        private class AdmParentRolesModificationFormatter : SinglePropertyModificationFormatter
        {
            public AdmParentRolesModificationFormatter()
                : base(AdmProperties.ParentRoles)
            {
            }

            protected override OperationItemDto CreateDisplayDataItem(IADsPropertyEntry entry,
                SetPropertiesAction action, PropertyModificationFormatterContext context)
            {
                if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE
                    || entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
                {
                    string propDisplayName = context.GetPropertyDisplayName(entry.Name);
                    string[] dnList = AdsPropertyEntry.ExtractRawValues<string>(entry);
                    // One name per DN, in the same order as the DNs.
                    var parentRoleNameList = new string[dnList.Length];

                    for (int i = 0; i < dnList.Length; i++)
                    {
                        string dn = dnList[i];
                        parentRoleNameList[i] = GetParentRoleName(dn);
                    }

                    string parentRoleListValue = parentRoleNameList.Join(", ", true);

                    return new OperationItemDto
                    {
                        Xml = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                            GetSetPropertyTemplate(false, true), propDisplayName,
                            context.ParentContext.Formatter.EnclosePropertyValue(parentRoleListValue))
                    };
                }

                return base.CreateDisplayDataItem(entry, action, context);
            }

            /// <summary>
            /// Builds a path from the backend server and the DN, then formats the configuration
            /// object's name with its parent path, relative to the configuration root's alias.
            /// </summary>
            [NotNull]
            private static string GetParentRoleName([NotNull] string parentRoleDn)
            {
                var cont = Backend.WellKnownContainerManager.GetWellKnownContainer("ConfigurationRoot");

                return ObjectNameHelper.GetConfigObjectName(
                    new AdsPath(Backend.BackendInfo.Instance.Server, parentRoleDn), 
                    ObjectNameFormattingOptions.IncludeParentPath,
                    cont.Alias);
            }
        }

        /// <summary>
        /// Never shows the password value. An update or append becomes a set-password description;
        /// a clear or delete uses the generic item.
        /// </summary>
        private class UnicodePwdModificationFormatter : SinglePropertyModificationFormatter
        {
            public UnicodePwdModificationFormatter()
                : base(ADProperties.Password)
            {
            }

            protected override OperationItemDto CreateDisplayDataItem(IADsPropertyEntry entry,
                SetPropertiesAction action, PropertyModificationFormatterContext context)
            {
                if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND ||
                    entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
                {
                    // No item data is attached, so the password value does not reach the item.
                    return new OperationItemDto { Xml = GetResetPasswordOperationName(false) };
                }

                return base.CreateDisplayDataItem(entry, action, context);
            }

            /// <summary>
            /// Same rule as the item path, but capitalized for a standalone description.
            /// </summary>
            public override string GetModificationDescriptionXml(IADsPropertyEntry entry, int mask = 0)
            {
                if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND ||
                    entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
                {
                    return GetResetPasswordOperationName(true);
                }

                return base.GetModificationDescriptionXml(entry, mask);
            }

            /// <summary>
            /// General set-password name, lowercase for items and capitalized for descriptions.
            /// </summary>
            private static string GetResetPasswordOperationName(bool isCapitalized)
            {
                if (isCapitalized)
                {
                    return ActionNameTemplates.SetPasswordPresentGeneralCapitalized;
                }

                return ActionNameTemplates.SetPasswordPresentGeneral;
            }
        }

        /// <summary>
        /// Combines userAccountControl, cannot-change-password and pwdLastSet into one set of
        /// account option items. flags holds the new bit values and changedFlags holds which bits
        /// change. A single changed bit that is only the disable flag gives an enable or disable
        /// item.
        /// </summary>
        private class AccountOptionsModificationsFormatter : PropertyModificationFormatter
        {
            public override void AddEffectiveProperties(List<string> properties)
            {
                properties.Add(ADProperties.UserAccountControl);
                properties.Add(AdmProperties.CannotChangePassword);
                properties.Add(ADProperties.PwdLastSet);
            }

            public override void AddToDisplayData(SetPropertiesAction action,
                PropertyModificationFormatterContext context)
            {
                // Both start empty. Each property present adds its bits, so properties absent from
                // the action contribute no changes.
                var flags = new UserAccountControlFlags(0);
                var changedFlags = new UserAccountControlFlags(0);

                if (action.AdmPropertyList.ContainsEntry(ADProperties.UserAccountControl))
                {
                    var entry = action.AdmPropertyList.GetEntryWithoutCloning(ADProperties.UserAccountControl);

                    if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE 
                        || entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
                    {
                        // A value that is not an int leaves userAccountControl unprocessed, so the
                        // generic fallback renders it.
                        if (AdsPropertyEntry.TryExtractValue<int>(entry, out int value))
                        {
                            var flag = (ADS_USER_FLAG_ENUM)value;

                            flags = flags.Or(flag);

                            // A mask stored with the action gives exactly the set of changed bits.
                            if (action.AdmPropertyList.ContainsMask(ADProperties.UserAccountControl))
                            {
                                changedFlags = new UserAccountControlFlags(
                                    (ADS_USER_FLAG_ENUM)action.AdmPropertyList.GetPropertyItemMask(ADProperties.UserAccountControl));
                            }
                            else
                            {
                                // Without a mask, changed bits are the XOR of the current and new
                                // values. For example, if the object has NORMAL_ACCOUNT and the
                                // new value is NORMAL_ACCOUNT plus ACCOUNTDISABLE, only
                                // ACCOUNTDISABLE counts as changed, which leads to the single
                                // enable/disable item.
                                ADS_USER_FLAG_ENUM objFlags;

                                if (context.ParentContext.TargetObject != null)
                                {
                                    objFlags = (ADS_USER_FLAG_ENUM)
                                        context.ParentContext.TargetObject.GetAttributeValue<int>(
                                        ADProperties.UserAccountControl, 0);
                                }
                                else
                                {
                                    // With no target object, ~flag XOR flag has every bit set, so
                                    // every flag counts as changed and the full option list is
                                    // shown.
                                    objFlags = (ADS_USER_FLAG_ENUM)~(int)flag;
                                }

                                // Calculate changed flags by the XOR operator because we don't have mask.

                                changedFlags = new UserAccountControlFlags(objFlags ^ flag);
                            }

                            // Marked even if no bit turns out to have changed, in which case
                            // nothing is shown for this property.
                            context.ProcessedProperties.Add(ADProperties.UserAccountControl); 
                        }
                    }
                }

                // Only an update with a boolean value counts. true sets the cannot-change bit,
                // false leaves it clear, and in both cases the bit is marked changed.
                if (action.AdmPropertyList.ContainsEntry(AdmProperties.CannotChangePassword))
                {
                    var entry = action.AdmPropertyList.GetEntryWithoutCloning(AdmProperties.CannotChangePassword);

                    if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE 
                        && AdsPropertyEntry.TryExtractValue<bool>(entry, out bool value))
                    {
                        if (value)
                        {
                            flags = flags.Or(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE);
                        }
                        else
                        {
                            flags.Reset(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE);
                        }

                        changedFlags = changedFlags.Or(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE);

                        context.ProcessedProperties.Add(AdmProperties.CannotChangePassword);
                    }
                }

                // Only an update with a large integer counts. 0 sets PASSWORD_EXPIRED (must change
                // password), -1 clears it, and any other value is left unprocessed for the generic
                // formatter.
                if (action.AdmPropertyList.ContainsEntry(ADProperties.PwdLastSet))
                {
                    var entry = action.AdmPropertyList.GetEntryWithoutCloning(ADProperties.PwdLastSet);

                    if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE 
                        && AdsPropertyEntry.TryExtractValue<IADsLargeInteger>(entry, out var value))
                    {
                        long valueAsInt64 = AdsLargeInteger.ToInt64(value);

                        bool? mustChangePassword = null;

                        if (valueAsInt64 == 0)
                        {
                            mustChangePassword = true;
                        }
                        else if (valueAsInt64 == -1)
                        {
                            mustChangePassword = false;
                        }

                        // else the value is called "password last set" and has some proper non-zero value not related to
                        // must-change-password flag state. LDAP uses numbers of the Microsoft FILETIME structure for 
                        // this attribute, which is the number of 100-nanosecond intervals since January 1, 1601 (UTC).

                        if (mustChangePassword != null)
                        {
                            if (mustChangePassword.Value)
                            {
                                flags = flags.Or(ADS_USER_FLAG_ENUM.ADS_UF_PASSWORD_EXPIRED);
                            }
                            else
                            {
                                flags = flags.Reset(ADS_USER_FLAG_ENUM.ADS_UF_PASSWORD_EXPIRED);
                            }

                            changedFlags = changedFlags.Or(ADS_USER_FLAG_ENUM.ADS_UF_PASSWORD_EXPIRED);

                            // Marked only for 0 or -1, so an ordinary timestamp still gets a
                            // generic item.
                            context.ProcessedProperties.Add(ADProperties.PwdLastSet);
                        }
                    }
                }

                // Returns without adding items when nothing changed.
                if (changedFlags.Flags == 0)
                {
                    return;
                }

                IList<OperationItemDto> items;

                // Exactly the disable bit changed, so a single enable/disable item is shown, with
                // item data holding the disable state and the disable bit as mask.
                if (changedFlags.Flags == (int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE)
                {
                    var item = CreateItem(GetDisableAccountTemplate(false, !flags.AccountDisable),
                        ADProperties.UserAccountControl, flags.AccountDisable,
                        (int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE, context.ParentContext);

                    items = [item];
                }
                else
                {
                    // Several bits changed, so the account options formatter builds one lowercase
                    // item per change.
                    items = AccountOptionsValueFormatter.Create(
                        AccountOptionsValueFormatMode.ModifyObject, context.ParentContext)
                        .CreateItems(flags, changedFlags, CapitalizeMode.LowerCase);
                }

                AddItems(items, action, context);
            }

            /// <summary>
            /// Single-entry version. Only the entry passed in is looked at, so flags from the other
            /// two properties are not combined here. A non-zero mask gives the changed bits
            /// directly.
            /// </summary>
            public override string GetModificationDescriptionXml(IADsPropertyEntry entry, int mask = 0)
            {
                var flags = new UserAccountControlFlags(0);
                var changedFlags = new UserAccountControlFlags((ADS_USER_FLAG_ENUM)mask);

                if (StringComparer.OrdinalIgnoreCase.Equals(entry.Name, ADProperties.UserAccountControl))
                {
                    if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE 
                        || entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
                    {
                        if (AdsPropertyEntry.TryExtractValue<int>(entry, out int value))
                        {
                            var flag = (ADS_USER_FLAG_ENUM)value;

                            flags = flags.Or(flag);

                            // With mask 0, changed bits become ~flag XOR flag, so every bit counts
                            // as changed, as in the no-target case above.
                            if (changedFlags.Flags == 0)
                            {
                                var objFlags = (ADS_USER_FLAG_ENUM)~(int)flag;
                                changedFlags = new UserAccountControlFlags(objFlags ^ flag);
                            }
                        }
                    }
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(entry.Name, AdmProperties.CannotChangePassword)
                    && entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE 
                    && AdsPropertyEntry.TryExtractValue<bool>(entry, out bool cannotChangePassword))
                {
                    // flags starts at 0, so false needs no reset; only the changed bit is
                    // recorded.
                    if (cannotChangePassword)
                    {
                        flags = flags.Or(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE);
                    }

                    changedFlags = changedFlags.Or(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE);
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(entry.Name, ADProperties.PwdLastSet)
                    && entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE 
                    && AdsPropertyEntry.TryExtractValue<IADsLargeInteger>(entry, out var pwdLastSet))
                {
                    // Same 0 / -1 interpretation as in AddToDisplayData.
                    long valueAsInt64 = AdsLargeInteger.ToInt64(pwdLastSet);

                    bool? mustChangePassword = null;

                    if (valueAsInt64 == 0)
                    {
                        mustChangePassword = true;
                    }
                    else if (valueAsInt64 == -1)
                    {
                        mustChangePassword = false;
                    }

                    // else the value is called "password last set" and has some proper non-zero value not related to
                    // must-change-password flag state. LDAP uses numbers of the Microsoft FILETIME structure for 
                    // this attribute, which is the number of 100-nanosecond intervals since January 1, 1601 (UTC).

                    if (mustChangePassword != null)
                    {
                        if (mustChangePassword.Value)
                        {
                            flags = flags.Or(ADS_USER_FLAG_ENUM.ADS_UF_PASSWORD_EXPIRED);
                        }

                        changedFlags = changedFlags.Or(ADS_USER_FLAG_ENUM.ADS_UF_PASSWORD_EXPIRED);
                    }
                }

                // Nothing recognized changed, so the generic capitalized description is used.
                if (changedFlags.Flags == 0)
                {
                    return base.GetModificationDescriptionXml(entry, mask);
                }

                // A change to the disable bit alone gives a capitalized enable or disable
                // description.
                if (changedFlags.Flags == (int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE)
                {
                    return GetDisableAccountTemplate(true, !flags.AccountDisable);
                }

                // A fresh formatter is created here and disposed in the finally block.
                var formatter = OperationNameFormatter.Create(true);

                try
                {
                    var formatterValue = new AccountOptionsValueFormatter(true, false, 
                        AccountOptionsValueFormatMode.ModifyObject, formatter);

                    // Items with empty text are skipped, and the formatter's separator goes only
                    // between kept items, never before the first one.
                    var items = formatterValue.CreateItems(flags, changedFlags, CapitalizeMode.CapitalizeFist);

                    var builder = new System.Text.StringBuilder();

                    bool wasItemAdded = false;

                    foreach (OperationItemDto item in items)
                    {
                        if (string.IsNullOrEmpty(item.Xml))
                        {
                            continue;
                        }

                        if (wasItemAdded)
                        {
                            builder.Append(formatter.GetSeparator());
                        }

                        builder.Append(item.Xml);

                        wasItemAdded = true;
                    }

                    return builder.ToString();
                }
                finally
                {
                    formatter.Dispose();
                }
            }

            /// <summary>
            /// Enable or disable account template in the requested capitalization.
            /// </summary>
            [NotNull]
            private static string GetDisableAccountTemplate(bool isCapitalized, bool enable)
            {
                if (isCapitalized)
                {
                    return enable
                        ? ActionNameTemplates.UserAccountEnablePresentSpecificCapitalized
                        : ActionNameTemplates.UserAccountDisablePresentSpecificCapitalized;
                }
                else
                {
                    return enable
                        ? ActionNameTemplates.UserAccountEnablePresentSpecific
                        : ActionNameTemplates.UserAccountDisablePresentSpecific;
                }
            }
        }

        /// <summary>
        /// Shows an update of the lockout time to an unspecified large integer as an unlock account
        /// description. Other lockout changes use the generic item or description.
        /// </summary>
        private class UnlockAccountModificationFormatter : SinglePropertyModificationFormatter
        {
            internal UnlockAccountModificationFormatter()
                : base(ADProperties.LockoutTime)
            {
            }

            protected override OperationItemDto CreateDisplayDataItem(IADsPropertyEntry entry,
                SetPropertiesAction action, PropertyModificationFormatterContext context)
            {
                // Unlock items carry no item data.
                if (IsAccountBeingUnlocked(entry))
                {
                    return new OperationItemDto { Xml = GetUnlockAccountDescription(false) };
                }

                return base.CreateDisplayDataItem(entry, action, context);
            }

            /// <summary>
            /// Capitalized counterpart of the item path.
            /// </summary>
            public override string GetModificationDescriptionXml(IADsPropertyEntry entry, int mask = 0)
            {
                if (IsAccountBeingUnlocked(entry))
                {
                    return GetUnlockAccountDescription(true);
                }

                return base.GetModificationDescriptionXml(entry, mask);
            }

            /// <summary>
            /// Unlock template in the requested capitalization.
            /// </summary>
            [NotNull]
            private static string GetUnlockAccountDescription(bool isCapitalized)
            {
                if (isCapitalized)
                {
                    return ActionNameTemplates.UnlockAccountPresentSpecificCapitalized;
                }

                return ActionNameTemplates.UnlockAccountPresentSpecific;
            }

            /// <summary>
            /// True only for an update whose value extracts as a large integer that AdsLargeInteger
            /// reports as unspecified.
            /// </summary>
            private static bool IsAccountBeingUnlocked([NotNull] IADsPropertyEntry entry)
            {
                if (entry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE
                    || !AdsPropertyEntry.TryExtractValue<IADsLargeInteger>(entry, out var lockoutTime))
                {
                    return false;
                }

                return AdsLargeInteger.IsUnspecified(lockoutTime);
            }
        }

        /// <summary>
        /// Handles ADProperties.Co as its base property and also claims Country and CountryCode. It
        /// decides whether those two are rendered separately or suppressed next to the Co item.
        /// </summary>
        private class CountryModificationFormatter : SinglePropertyModificationFormatter
        {
            public CountryModificationFormatter()
                : base(ADProperties.Co)
            {
            }

            /// <summary>
            /// Registers Co first, then Country and CountryCode.
            /// </summary>
            public override void AddEffectiveProperties(List<string> properties)
            {
                base.AddEffectiveProperties(properties);

                properties.Add(ADProperties.Country);
                properties.Add(ADProperties.CountryCode);
            }

            public override void AddToDisplayData(SetPropertiesAction action,
                PropertyModificationFormatterContext context)
            {
                // Renders Co if present. During this call the data provider may already mark
                // Country and CountryCode as processed.
                base.AddToDisplayData(action, context);

                // When item data is not requested and Co is present, Country and CountryCode are
                // marked processed without items, so only the Co change is shown. Otherwise each
                // one not yet processed gets its own item.
                bool shouldBeFormatted = context.ParentContext.ItemDataShouldBeAdded
                    || !action.AdmPropertyList.ContainsEntry(ADProperties.Co);

                if (!shouldBeFormatted)
                {
                    if (action.AdmPropertyList.ContainsEntry(ADProperties.Country)
                        && !context.ProcessedProperties.Contains(ADProperties.Country))
                    {
                        context.ProcessedProperties.Add(ADProperties.Country);
                    }

                    if (action.AdmPropertyList.ContainsEntry(ADProperties.CountryCode)
                        && !context.ProcessedProperties.Contains(ADProperties.CountryCode))
                    {
                        context.ProcessedProperties.Add(ADProperties.CountryCode);
                    }

                    return;
                }

                if (action.AdmPropertyList.ContainsEntry(ADProperties.Country)
                    && !context.ProcessedProperties.Contains(ADProperties.Country))
                {
                    // A fresh single-property formatter renders Country as its own item.
                    var propFormatter = new SinglePropertyModificationFormatter(ADProperties.Country);
                    propFormatter.AddToDisplayData(action, context);
                }

                if (action.AdmPropertyList.ContainsEntry(ADProperties.CountryCode)
                    && !context.ProcessedProperties.Contains(ADProperties.CountryCode))
                {
                    // Same for CountryCode when it was not already claimed.
                    var propFormatter = new SinglePropertyModificationFormatter(ADProperties.CountryCode);
                    propFormatter.AddToDisplayData(action, context);
                }
            }

            /// <summary>
            /// The lambda ignores its arguments and builds data from the whole action.
            /// CreateItemFromEntry calls it only when item data is requested.
            /// </summary>
            protected override OperationItemDto CreateDisplayDataItem(IADsPropertyEntry entry,
                SetPropertiesAction action, PropertyModificationFormatterContext context)
            {
                return CreateItemFromEntry(entry, dataProvider: (_, _, _) =>
                    {
                        return CreateDataItemForCountryName(entry, action, context);
                    },
                    context);
            }

            /// <summary>
            /// Builds item data for the Co change. If LoadIfAllSimilar returns a helper with
            /// CSpecified, the data is for Country and marks Country (and CountryCode when
            /// specified) as processed. For an AzureAD target with only Co, the Co value is
            /// resolved to a country name. Otherwise the data is Co's own raw values.
            /// </summary>
            [CanBeNull]
            private static OperationItemDataDto CreateDataItemForCountryName(IADsPropertyEntry coEntry,
                SetPropertiesAction action, PropertyModificationFormatterContext context)
            {
                var helper = CountryModificationsHelper.LoadIfAllSimilar(action.AdmPropertyList);

                if (helper != null)
                {
                    if (helper.CSpecified)
                    {
                        context.ProcessedProperties.Add(ADProperties.Country);

                        if (helper.CountryCodeSpecified)
                        {
                            context.ProcessedProperties.Add(ADProperties.CountryCode);
                        }

                        if (helper.CValue == null)
                        {
                            // A null value gives data with an empty value array, which represents
                            // a cleared value.
                            return CreateItemDataDefault(ADProperties.Country, [], context.ParentContext);
                        }
                        else
                        {
                            return CreateItemDataDefault(
                                ADProperties.Country, [helper.CValue], context.ParentContext);
                        }
                    }
                    else if (helper.CoSpecified && context.ParentContext.TargetObject != null
                        && context.ParentContext.TargetObject.DirectoryType == DirectoryType.AzureAD)
                    {
                        // Null Co on an AzureAD target also gives empty data.
                        if (helper.CoValue == null)
                        {
                            return CreateItemDataDefault(ADProperties.Country, [], context.ParentContext);
                        }
                        else if (CountryNameResolver.Instance.TryResolve(helper.CoValue, out string countryName))
                        {
                            return CreateItemDataDefault(ADProperties.Country, [countryName],
                                context.ParentContext);
                        }
                    }
                }

                return CreateItemDataDefault(coEntry.Name, AdsPropertyEntry.ExtractRawValues<object>(coEntry), context.ParentContext);
            }
        }

        /// <summary>
        /// Merges name and the target's RDN attribute (such as cn or ou) into a single rename item,
        /// so a rename that writes both is shown once.
        /// </summary>
        private class NameModificationFormatter : SinglePropertyModificationFormatter
        {
            public NameModificationFormatter()
                : base(ADProperties.Name)
            {
            }

            /// <summary>
            /// Registers name, cn and ou. The RDN attribute actually used is decided per target at
            /// display time.
            /// </summary>
            public override void AddEffectiveProperties(List<string> properties)
            {
                base.AddEffectiveProperties(properties);
                properties.Add(ADProperties.CN);
                properties.Add(ADProperties.OU);
            }

            public override void AddToDisplayData(SetPropertiesAction action,
                PropertyModificationFormatterContext context)
            {
                // Null when there is no target or its class cannot be resolved; then only the name
                // entry is considered.
                string rdnType = GetRdnType(context);

                IADsPropertyEntry entry = null;

                if (action.AdmPropertyList.ContainsEntry(PropertyName))
                {
                    entry = action.AdmPropertyList.GetEntryWithoutCloning(PropertyName);
                    context.ProcessedProperties.Add(PropertyName);
                }

                // The name entry is preferred when both exist, and both are marked processed. If
                // the target's RDN attribute differs from the property that led here (for example
                // cn on an object whose RDN is ou), that property stays unprocessed and gets the
                // generic item.
                if (rdnType != null && action.AdmPropertyList.ContainsEntry(rdnType))
                {
                    entry ??= action.AdmPropertyList.GetEntryWithoutCloning(rdnType);
                    context.ProcessedProperties.Add(rdnType);
                }

                // Neither the name entry nor the RDN entry is present, so the method returns and
                // the generic fallback handles the property.
                if (entry == null)
                {
                    return;
                }

                AddToDisplayData(entry, action, context);
            }

            /// <summary>
            /// Capitalized rename description for a string update, built with a disposable
            /// formatter; other changes use the base description.
            /// </summary>
            public override string GetModificationDescriptionXml(IADsPropertyEntry entry, int mask = 0)
            {
                if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE 
                    && AdsPropertyEntry.TryExtractValue<string>(entry, out string newName))
                {
                    using var formatter = OperationNameFormatter.Create(true);
                    return GetRenameDescription(newName, true, formatter);
                }

                return base.GetModificationDescriptionXml(entry, mask);
            }

            /// <summary>
            /// A string update becomes a rename item with item data holding the new name. Other
            /// changes use the generic item.
            /// </summary>
            protected override OperationItemDto CreateDisplayDataItem(IADsPropertyEntry entry,
                SetPropertiesAction action, PropertyModificationFormatterContext context)
            {
                if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE 
                    && AdsPropertyEntry.TryExtractValue<string>(entry, out string newName))
                {
                    string valueItemXml = GetRenameDescription(newName, false, context.ParentContext.Formatter);

                    return CreateItem(valueItemXml, entry.Name, newName, context.ParentContext);
                }

                return base.CreateDisplayDataItem(entry, action, context);
            }

            [NotNull]
            private string GetRenameDescription(
                [NotNull] string newName, bool isCapitalized, [NotNull] OperationNameFormatter formatter)
            {
                // Rename template in the requested capitalization, filled with the enclosed new
                // name.
                string template = ActionDescriptionHelper.GetRenameTemplate(false, isCapitalized);

                return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    template, formatter.EnclosePropertyValue(newName));
            }

            /// <summary>
            /// Reads the RDN attribute from the target's class; returns null if the class is not
            /// found.
            /// </summary>
            [CanBeNull]
            private static string GetRdnType([NotNull] PropertyModificationFormatterContext context)
            {
                if (context.ParentContext.TargetObject == null)
                {
                    return null;
                }

                var objClass = AdsiHelper.GetObjectClass(context.ParentContext.TargetObject, true);

                return objClass?.RdnAttribute.ItemName;
            }
        }

        /// <summary>
        /// Describes image properties without printing bytes: update, add, clear or remove wording
        /// plus an image count when there are several values.
        /// </summary>
        private class PhotoModificationFormatter : SinglePropertyModificationFormatter
        {
            public PhotoModificationFormatter(string propertyName)
                : base(propertyName)
            {
            }

            protected override OperationItemDto CreateDisplayDataItem(IADsPropertyEntry entry,
                SetPropertiesAction action, PropertyModificationFormatterContext context)
            {
                string valueItemXml = GetModificationDescription(entry, false, context.ParentContext.DisplayDataHelper);

                // Control codes without a photo template fall back to the generic item.
                if (string.IsNullOrEmpty(valueItemXml))
                {
                    return base.CreateDisplayDataItem(entry, action, context);
                }

                var item = new OperationItemDto { Xml = valueItemXml };

                var values = AdsPropertyEntry.ExtractRawValues<object>(entry);

                // Item data is attached only when requested and at least one value exists, so a
                // clear carries none.
                if (context.ParentContext.ItemDataShouldBeAdded && values.Length > 0)
                {
                    item.Data = CreateItemDataDefault(entry.Name, values, context.ParentContext);
                }

                return item;
            }

            /// <summary>
            /// Capitalized version; an empty result falls back to the base description.
            /// </summary>
            public override string GetModificationDescriptionXml(IADsPropertyEntry entry, int mask = 0)
            {
                using var formatter = OperationNameFormatter.Create(true);
                var helper = new BuildDisplayDataHelper(formatter, false);

                string resultXml = GetModificationDescription(entry, true, helper);

                if (string.IsNullOrEmpty(resultXml))
                {
                    return base.GetModificationDescriptionXml(entry, mask);
                }

                return resultXml;
            }

            /// <summary>
            /// Update and append share one template, clear and delete share another, and any other
            /// code returns empty so callers fall back. A count suffix appears only for more than
            /// one value: three values give " (3 &lt;images&gt;)", while one value gives no suffix.
            /// </summary>
            [NotNull]
            private string GetModificationDescription(IADsPropertyEntry entry,
                bool isCapitalized, [NotNull] BuildDisplayDataHelper displayDataHelper)
            {
                string propDisplayName = displayDataHelper.GetPropertyDisplayName(entry.Name, null);

                string template;

                switch (entry.ControlCode)
                {
                    case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE:
                    case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND:
                        template = GetUpdatePropertyTemplate(isCapitalized);
                        break;

                    case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR:
                    case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE:
                        template = GetRemovePropertyTemplate(isCapitalized);
                        break;

                    default:
                        return string.Empty;
                }

                string images;

                var values = AdsPropertyEntry.ExtractRawValues<object>(entry);

                if (values.Length <= 1)
                {
                    images = string.Empty;
                }
                else
                {
                    images = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                        " ({0} {1})", values.Length, ActionNameTemplates.ImagesString);
                }

                return string.Format(System.Globalization.CultureInfo.CurrentCulture, template, propDisplayName, images);
            }

            /// <summary>
            /// Photo update template in the requested capitalization.
            /// </summary>
            [NotNull]
            private static string GetUpdatePropertyTemplate(bool isCapitalized)
            {
                if (isCapitalized)
                {
                    return ActionNameTemplates.UpdatePhotoPropertyPresentSpecificCapitalized;
                }

                return ActionNameTemplates.UpdatePhotoPropertyPresentSpecific;
            }

            /// <summary>
            /// Photo removal template in the requested capitalization.
            /// </summary>
            [NotNull]
            private static string GetRemovePropertyTemplate(bool isCapitalized)
            {
                if (isCapitalized)
                {
                    return ActionNameTemplates.RemovePhotoPropertyPresentSpecificCapitalized;
                }

                return ActionNameTemplates.RemovePhotoPropertyPresentSpecific;
            }
        }

        /// <summary>
        /// Shows a membership type update or append as assigned or rule-based. Any value other than
        /// assigned is shown as rule-based.
        /// </summary>
        private class AdmGroupMembershipTypeModificationFormatter : SinglePropertyModificationFormatter
        {
            public AdmGroupMembershipTypeModificationFormatter()
                : base(AdmProperties.GroupMembershipType)
            {
            }

            protected override OperationItemDto CreateDisplayDataItem(IADsPropertyEntry entry,
                SetPropertiesAction action, PropertyModificationFormatterContext context)
            {
                if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE 
                    || entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
                {
                    if (AdsPropertyEntry.TryExtractValue<int>(entry, out int value))
                    {
                        var membershipType = (ADM_GROUPMEMBERSHIPTYPE_ENUM)value;

                        string propDisplayName = context.GetPropertyDisplayName(PropertyName);

                        string membershipTypeDescription = membershipType == ADM_GROUPMEMBERSHIPTYPE_ENUM.ADM_GROUPMEMBERSHIPTYPE_ASSIGNED
                             ? AdsiStrings.Assigned
                             : AdsiStrings.RuleBased;

                        return new OperationItemDto
                        {
                            Xml = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                GetSetPropertyTemplate(false, true), propDisplayName,
                                context.ParentContext.Formatter.EnclosePropertyValue(membershipTypeDescription))
                        };
                    }
                }

                return base.CreateDisplayDataItem(entry, action, context);
            }
        }

        /// <summary>
        /// Renders the group membership rules XML together with the update-now property. On a
        /// non-role group they are claimed and hidden; otherwise the rules are shown either on one
        /// line or as a header plus a separate group.
        /// </summary>
        private class AdmGroupMembershipRulesModificationFormatter : PropertyModificationFormatter
        {
            public override void AddEffectiveProperties(List<string> properties)
            {
                properties.Add(AdmProperties.GroupMembershipRulesXml);
                properties.Add(AdmProperties.GroupMembershipUpdateNow);
            }

            public override void AddToDisplayData(SetPropertiesAction action, 
                PropertyModificationFormatterContext context)
            {
                // Without the rules XML nothing is claimed, so an update-now change alone goes to
                // the generic formatter.
                if (!action.AdmPropertyList.ContainsEntry(AdmProperties.GroupMembershipRulesXml))
                {
                    return;
                }

                context.ProcessedProperties.Add(AdmProperties.GroupMembershipRulesXml);

                bool isSinglePropertyModified;

                if (action.AdmPropertyList.ContainsEntry(AdmProperties.GroupMembershipUpdateNow))
                {
                    context.ProcessedProperties.Add(AdmProperties.GroupMembershipUpdateNow);
                    // With update-now present, a count of 2 means the rules are the only real
                    // change.
                    isSinglePropertyModified = action.PropertyList.PropertyCount == 2;
                }
                else
                {
                    isSinglePropertyModified = action.PropertyList.PropertyCount == 1;
                }

                bool? isRoleGroup = context.IsTargetObjectRoleBasedGroup(action);

                // A non-role group hides both properties, which are already marked processed. An
                // unknown answer (null, when there is no target) still renders the rules.
                if (isRoleGroup == false)
                {
                    return;
                }

                var entry = action.AdmPropertyList.GetEntryWithoutCloning(AdmProperties.GroupMembershipRulesXml);

                string propDisplayName = context.GetPropertyDisplayName(entry.Name);

                IList<string> rules = null;

                // rules stays null when the value is not a string or cannot be deserialized, and
                // the generic item without item data is used.
                if (AdsPropertyEntry.TryExtractValue<string>(entry, out string rulesRawValue))
                {
                    rules = FormatRules(rulesRawValue, context);
                }

                if (rules == null)
                {
                    var item = CreateItemFromEntry(entry, null, context);

                    if (item != null)
                    {
                        AddItems([item], action, context);
                    }

                    return;
                }

                // Single-line mode joins all rule descriptions with " | " inside one set item.
                if (context.ParentContext.SingleLineFormat)
                {
                    var builder = new System.Text.StringBuilder();

                    for (int i = 0; i < rules.Count; i++)
                    {
                        if (i != 0)
                        {
                            builder.Append(" | ");
                        }

                        builder.Append(rules[i]);
                    }

                    var item = new OperationItemDto
                    {
                        Xml = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                GetSetPropertyTemplate(false, true), propDisplayName, builder)
                    };

                    AddItems([item], action, context);

                    return;
                }

                // Header item: the fixed update-membership-rules text when the rules are the only
                // change, otherwise the set template without a value. It goes through AddItems, so
                // it can become the primary item.
                var headerItem = new OperationItemDto
                {
                    Xml = !isSinglePropertyModified
                          ? string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                GetSetPropertyTemplate(false, false), propDisplayName)
                          : ActionNameTemplates.UpdateMembershipRules
                };

                AddItems([headerItem], action, context);

                // Rules are listed as items in their own titled group, attached to the result
                // separately from the default group.
                if (rules.Count > 0)
                {
                    var itemGroup = context.ParentContext.ResultBuilder.CreateItemGroup(
                        ActionNameTemplates.MembershipRules);

                    foreach (string rule in rules)
                    {
                        var item = new OperationItemDto { Xml = rule };
                        itemGroup.AddItem(item);
                    }

                    itemGroup.AddToParent();
                }
            }

            /// <summary>
            /// Converts the raw XML to UTF-8 bytes and deserializes it. Any exception gives null,
            /// and the caller falls back. Sorted rules are then described in order.
            /// </summary>
            [CanBeNull, ItemCanBeNull]
            private static IList<string> FormatRules(string rulesRawValue, PropertyModificationFormatterContext context)
            {
                IAdmBusinessUnitMembershipRules membershipRules;

                try
                {
                    membershipRules = AdmBusinessUnitHelper.DeserializeMembershipRules(
                        null, System.Text.Encoding.UTF8.GetBytes(rulesRawValue));
                }
                catch (Exception)
                {
                    return null;
                }

                if (!membershipRules.Sorted)
                {
                    membershipRules.Sort();
                }

                return MembershipRulesDescriptionBuilder.BuildMembershipRuleDescriptions(
                    membershipRules, context.ParentContext);
            }
        }

        /// <summary>
        /// Describes the membership update schedule for role-based groups. On a non-role group it
        /// returns null, and because the base call has already marked the property processed,
        /// nothing is shown for it.
        /// </summary>
        private class AdmGroupMembershipUpdateScheduleFormatter : SinglePropertyModificationFormatter
        {
            public AdmGroupMembershipUpdateScheduleFormatter()
                : base(AdmProperties.GroupMembershipUpdateScheduleXml)
            {
            }

            protected override OperationItemDto CreateDisplayDataItem(IADsPropertyEntry entry,
                SetPropertiesAction action, PropertyModificationFormatterContext context)
            {
                bool? isRoleGroup = context.IsTargetObjectRoleBasedGroup(action);

                if (isRoleGroup == false)
                {
                    return null;
                }

                if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE 
                    || entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
                {
                    if (AdsPropertyEntry.TryExtractValue<string>(entry, out string recurrencePatternRawValue))
                    {
                        try
                        {
                            string propDisplayName = context.GetPropertyDisplayName(
                                AdmProperties.GroupMembershipUpdateScheduleXml);
                            // Deserializes the UTF-8 XML into a recurrence pattern. A failed parse
                            // or cast is caught below and the generic item is used.
                            string scheduleDescription = UpdateScheduleDescriptionBuilder.BuildScheduleDescription(
                                (IAdmRecurrencePattern)XmlSerializationHelper.DeserializeObject(
                                    System.Text.Encoding.UTF8.GetBytes(recurrencePatternRawValue)));

                            return new OperationItemDto
                            {
                                Xml = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                    GetSetPropertyTemplate(false, true), propDisplayName,
                                    context.ParentContext.Formatter.EnclosePropertyValue(scheduleDescription))
                            };
                        }
                        catch (Exception)
                        {
                            // skip and use the default formatter
                        }
                    }
                }

                return base.CreateDisplayDataItem(entry, action, context);
            }
        }

        /// <summary>
        /// Shows member changes and registers the affected members as related objects. A clear is
        /// described as removing all members.
        /// </summary>
        private class MemberModificationFormatter : SinglePropertyModificationFormatter
        {
            public MemberModificationFormatter()
                : base(ADProperties.Member)
            {
            }

            protected override OperationItemDto CreateDisplayDataItem(IADsPropertyEntry entry,
                SetPropertiesAction action, PropertyModificationFormatterContext context)
            {
                // Related objects are registered for every change except a clear, and for a clear
                // only when the context asks for related objects.
                if (context.ParentContext.RelatedObjectShouldBeAdded
                    || entry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
                {
                    string[] dnList = AdsPropertyEntry.ExtractRawValues<string>(entry);
                    var relatedObjects = new List<DirectoryObjectKey>(dnList.Length);

                    foreach (string dn in dnList)
                    {
                        try
                        {
                            // Each DN becomes a path with no server. DNs that throw
                            // FormatException are skipped without affecting the others.
                            var path = new AdsPath(null, dn);
                            relatedObjects.Add(DirectoryObjectKey.Create(path));
                        }
                        catch (FormatException)
                        {
                            // skip this invalid member.
                        }
                    }

                    // Nothing is registered when no DN was valid.
                    if (relatedObjects.Count > 0)
                    {
                        var relatedObjectsArray = relatedObjects.ToArray();

                        context.ParentContext.ResultBuilder.AddRelatedObjects(relatedObjectsArray,
                            RelatedObjectType.Member);
                    }
                }

                // The item is never null on this path and carries no item data, even when the
                // members description is empty.
                return new OperationItemDto
                {
                    Xml = GetModificationDescription(entry, false, context.ParentContext.DisplayDataHelper)
                };
            }

            /// <summary>
            /// Capitalized description built with a disposable formatter.
            /// </summary>
            public override string GetModificationDescriptionXml(IADsPropertyEntry entry, int mask = 0)
            {
                using var formatter = OperationNameFormatter.Create(true);
                var helper = new BuildDisplayDataHelper(formatter, false);

                return GetModificationDescription(entry, true, helper);
            }

            /// <summary>
            /// A clear uses the remove-all template. An update uses the set template with the
            /// enclosed "group members" label. Add and delete use the change-membership template
            /// with an add or remove action type.
            /// </summary>
            [NotNull]
            private string GetModificationDescription(IADsPropertyEntry entry,
                bool isCapitalized, [NotNull] BuildDisplayDataHelper displayDataHelper)
            {
                if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
                {
                    return GetRemoveAllMemberTemplate(isCapitalized);
                }

                var options = ObjectDisplayNameOptions.EncloseAsPropertyValue;
                var actionType = GetActionType(entry);

                // EnsureEntryValuesAreDNs runs before value extraction, so members are formatted
                // from DN values.
                string membersDescription = displayDataHelper.GetDisplayPropertyValues(
                    PropertyName, GetSyntaxDetector(PropertyName),
                    AdsPropertyEntry.ExtractRawValues<object>(EnsureEntryValuesAreDNs(entry)), options);

                if (string.IsNullOrEmpty(membersDescription))
                {
                    membersDescription = string.Empty;
                }

                if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
                {
                    string template = GetSetPropertyTemplate(isCapitalized, true);

                    return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                        template, displayDataHelper.Formatter.EnclosePropertyName(ActionNameTemplates.GroupMembers),
                        membersDescription);
                }
                else
                {
                    string template = ActionDescriptionHelper
                        .GetChangeThisGroupMembershipTemplate(actionType, isCapitalized);

                    return string.Format(System.Globalization.CultureInfo.CurrentCulture, template, membersDescription);
                }
            }

            /// <summary>
            /// Append and update count as add; every other control code counts as remove.
            /// </summary>
            private static ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM GetActionType([NotNull] IADsPropertyEntry entry)
            {
                if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND
                    || entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
                {
                    return ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM.ADM_CHANGEGROUPMEMBERSHIPACTION_ADD;
                }

                return ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM.ADM_CHANGEGROUPMEMBERSHIPACTION_REMOVE;
            }

            /// <summary>
            /// Remove-all-members template in the requested capitalization.
            /// </summary>
            [NotNull]
            private static string GetRemoveAllMemberTemplate(bool isCapitalized)
            {
                if (isCapitalized)
                {
                    return ActionNameTemplates.RemoveAllMembersCapitalized;
                }

                return ActionNameTemplates.RemoveAllMembers;
            }
        }

        /// <summary>
        /// When managedBy is cleared, the manager-can-update-members setting in the same action is
        /// hidden by marking it processed; a managedBy update leaves that setting to be shown.
        /// </summary>
        private class ManageByModificationFormatter : SinglePropertyModificationFormatter
        {
            public ManageByModificationFormatter()
                : base(ADProperties.ManagedBy)
            {
            }

            public override void AddToDisplayData(SetPropertiesAction action,
                PropertyModificationFormatterContext context)
            {
                if (action.AdmPropertyList.ContainsEntry(AdmProperties.ManagerCanUpdateMembersOptions)
                    && action.AdmPropertyList.GetEntryWithoutCloning(ADProperties.ManagedBy).ControlCode ==
                       ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
                {
                    context.ProcessedProperties.Add(AdmProperties.ManagerCanUpdateMembersOptions);
                }

                // Renders managedBy itself as a generic item.
                base.AddToDisplayData(action, context);
            }
        }

        /// <summary>
        /// Shows a license change as a header item, then hands the detailed license changes to
        /// ModifyM365LicensesFormatter.
        /// </summary>
        private class M365LicensesFormatter : PropertyModificationFormatter
        {
            public override void AddEffectiveProperties(List<string> properties)
            {
                properties.Add(AdmProperties.Licenses);
            }

            public override void AddToDisplayData(SetPropertiesAction action,
                PropertyModificationFormatterContext context)
            {
                // Marked processed without checking that the entry exists; it is reached only from
                // BuildDisplayData, which passes names taken from the action.
                context.ProcessedProperties.Add(AdmProperties.Licenses);

                // Set template without a value, since the details are added separately.
                var item = new OperationItemDto
                {
                    Xml = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                        GetSetPropertyTemplate(false, false),
                        context.GetPropertyDisplayName(AdmProperties.Licenses))
                };

                AddItems([item], action, context);

                // License properties are deserialized from the action's property list and written
                // straight into the parent context.
                ModifyM365LicensesFormatter.BuildDisplayData(
                    ModifyM365AccountAction.DeserializeM365AccountProperties(
                        action.PropertyList, false, false), context.ParentContext);
            }
        }

        #endregion Nested Types
    }
}
