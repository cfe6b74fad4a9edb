/*
 * Tells a search-criteria editor which object types, searchable properties and operators are
 * available, and checks criteria items against the directory schema and the registered domains.
 * CriteriaSchema is a COM-visible facade that succeeds in initializing only once, through Init or
 * InitForObjectType. Every instance query then goes to a CriteriaSchemaImpl, or to
 * ObjectClassCriteriaSchemaImpl, which narrows results to one object class. Properties come from
 * three sources: caller-supplied parameters, a static table of virtual search attributes, and
 * schema attribute types. ManagedDomainCache supplies the directory types of the registered
 * domains, re-checked at most every 30 seconds; they filter property lists and pick
 * directory-specific warnings.
 */
#pragma warning disable CA1063
#nullable enable

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.Criteria;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Ldap;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Adsi.Resources;
using PersistentObjects = Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Directory.Criteria
{
    /// <summary>
    /// Exposed to COM under a fixed GUID. The explicit IAdmCriteriaSchema members adapt the
    /// strongly typed public methods to COM interface arrays and strings. The public methods serve
    /// managed callers and return the concrete criteria types.
    /// </summary>
    [ComVisible(true)]
    [Guid("9C71B3A8-61B0-4B9B-AC02-90868E1657DE")]
    public class CriteriaSchema : IAdmCriteriaSchema
    {
        /// <summary>
        /// Static table of virtual search properties, shared by every instance and keyed
        /// case-insensitively by name. It is filled once in the static constructor and is only read
        /// afterwards, so concurrent lookups need no locking.
        /// </summary>
        private static readonly Dictionary<string, CriteriaVirtualPropertyDef> virtualProperties;

        /// <summary>
        /// Null until Init or InitForObjectType succeeds. It is published with
        /// Interlocked.CompareExchange and read through the Implementation property, so a
        /// half-finished assignment is never seen.
        /// </summary>
        private CriteriaSchemaImpl? implementation;

        /// <summary>
        /// Runs once, before the first use of the type. Dictionary.Add throws on a duplicate key,
        /// so two definitions whose names differ only in case would fail type initialization. Every
        /// later use of CriteriaSchema would then throw TypeInitializationException.
        /// </summary>
        static CriteriaSchema()
        {
            // OrdinalIgnoreCase lets lookups such as
            // TryGetVirtualProperty("ADM-SEARCHATTRLOCKOUT") find "adm-SearchAttrLockout", and it
            // makes case-only duplicates collide in Add.
            var properties = new Dictionary<string, CriteriaVirtualPropertyDef>(StringComparer.OrdinalIgnoreCase);

            void AddProperty(CriteriaVirtualPropertyDef propertyDef)
            {
                properties.Add(propertyDef.Name, propertyDef);
            }

            // Shared lists of object type names for the definitions below. Each use calls Clone,
            // so every definition gets its own array instance and no two definitions hold the same
            // array object.
            string[] userTypes = { "user", "inetOrgPerson" };
            string[] userAndComputerTypes = { "user", "inetOrgPerson", "computer" };
            string[] memberOfTypes = { "user", "inetOrgPerson", "contact", "computer", "group", "adm-EquipmentMailbox", "adm-RoomMailbox", "adm-LinkedMailbox" };
            string[] personTypes = { "user", "inetOrgPerson", "contact" };
            string[] ownedTypes = { "group", "computer", "organizationalUnit", "msExchDynamicDistributionList" };
            string[] managerTypes = { "group", "user", "inetOrgPerson" };
            string[] mailboxUserTypes = { "user", "adm-LinkedMailbox" };

            // Each definition pairs a virtual attribute name with a syntax, a list of object type
            // names, the directories it exists in (All or OnPremise) and a localized display-name
            // resource. Definitions marked OnPremise are removed from property lists when only
            // Azure AD domains are registered, and they produce directory warnings during
            // validation.
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrAccountDisabled", SyntaxType.Boolean, false, (string[])userAndComputerTypes.Clone(), DirectoryTypes.All, false, InjectableResourceId.AccountDisabled, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrSmartCardRequired", SyntaxType.Boolean, false, (string[])userTypes.Clone(), DirectoryTypes.OnPremise, false, InjectableResourceId.SmartCardRequiredForLogon, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrPasswordNotRequired", SyntaxType.Boolean, false, (string[])userTypes.Clone(), DirectoryTypes.OnPremise, false, InjectableResourceId.NoPasswordRequired, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrPasswordNeverExpires", SyntaxType.Boolean, false, (string[])userTypes.Clone(), DirectoryTypes.All, false, InjectableResourceId.PasswordNeverExpired, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrNotDelegated", SyntaxType.Boolean, false, (string[])userTypes.Clone(), DirectoryTypes.OnPremise, false, InjectableResourceId.AccountSensitive, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrTrustedToAuthenticateForDelegation", SyntaxType.Boolean, false, (string[])userTypes.Clone(), DirectoryTypes.OnPremise, false, InjectableResourceId.AccountTrustedAuthDelegation, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrLockout", SyntaxType.Boolean, false, (string[])userTypes.Clone(), DirectoryTypes.All, false, InjectableResourceId.AccountLockedOut, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrChangePasswordAtLogon", SyntaxType.Boolean, false, (string[])userTypes.Clone(), DirectoryTypes.All, false, InjectableResourceId.MustChangePassword, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrReversiblePasswordEncryption", SyntaxType.Boolean, false, (string[])userTypes.Clone(), DirectoryTypes.OnPremise, false, InjectableResourceId.StorePasswordReversible, null));
            // Unlike the other entries, which pass null, this one adds a per-object-type resource
            // map. The computer type uses its own display-name resource, and the other listed
            // types use the default one.
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrTrustedForDelegation", SyntaxType.Boolean, false, new[] { "computer", "user", "inetOrgPerson" }, DirectoryTypes.OnPremise, false, InjectableResourceId.AccountTrustedForDelegation,
                new Dictionary<string, InjectableResourceId>
                {
                    { "computer", InjectableResourceId.ComputerTrustedForDelegation },
                }));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrComputerType", SyntaxType.String, false, new[] { "computer" }, DirectoryTypes.OnPremise, false, InjectableResourceId.ComputerType, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrMailEnabled", SyntaxType.Boolean, false, new[] { "user", "inetOrgPerson", "contact", "group", "msExchDynamicDistributionList" }, DirectoryTypes.All, false, InjectableResourceId.MailEnabled, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrMailboxType", SyntaxType.String, false, new[] { "user", "inetOrgPerson", "adm-EquipmentMailbox", "adm-RoomMailbox", "adm-SystemMailbox" }, DirectoryTypes.All, false, InjectableResourceId.MailboxType, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrHomeDirectoryRequired", SyntaxType.Boolean, false, (string[])userTypes.Clone(), DirectoryTypes.OnPremise, false, InjectableResourceId.HomeDirectoryRequired, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrMNSLogonAccount", SyntaxType.Boolean, false, (string[])userTypes.Clone(), DirectoryTypes.OnPremise, false, InjectableResourceId.MnsLogonAccount, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrUseDesKeyOnly", SyntaxType.Boolean, false, (string[])userTypes.Clone(), DirectoryTypes.OnPremise, false, InjectableResourceId.UseDesForAccount, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrDoNotRequirePreAuthentication", SyntaxType.Boolean, false, (string[])userTypes.Clone(), DirectoryTypes.OnPremise, false, InjectableResourceId.NotRequireKerberosPreAuth, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrTemporaryDuplicateAccount", SyntaxType.Boolean, false, (string[])userAndComputerTypes.Clone(), DirectoryTypes.OnPremise, false, InjectableResourceId.TemporaryDuplicateAccount, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrPacMustNotBeIncluded", SyntaxType.Boolean, false, (string[])userAndComputerTypes.Clone(), DirectoryTypes.OnPremise, false, InjectableResourceId.PacMustNotBeIncludedKerberos, null));
            // The membership, ownership and manager entries use DN syntax. Their DirectoryType
            // decides whether AddVirtualProperties keeps them when registered directories are
            // known.
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrMembers", SyntaxType.DN, true, new[] { "group" }, DirectoryTypes.All, true, InjectableResourceId.Members, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrDirectMembers", SyntaxType.DN, true, new[] { "group" }, DirectoryTypes.All, true, InjectableResourceId.DirectMembers, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrMemberOf", SyntaxType.DN, true, (string[])memberOfTypes.Clone(), DirectoryTypes.All, true, InjectableResourceId.MemberOf, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrDirectMemberOf", SyntaxType.DN, true, (string[])memberOfTypes.Clone(), DirectoryTypes.All, true, InjectableResourceId.DirectMemberOf, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrSubordinates", SyntaxType.DN, true, (string[])personTypes.Clone(), DirectoryTypes.All, true, InjectableResourceId.Subordinates, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrAllManagers", SyntaxType.DN, true, (string[])personTypes.Clone(), DirectoryTypes.All, true, InjectableResourceId.AllManagers, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrOwners", SyntaxType.DN, true, (string[])ownedTypes.Clone(), DirectoryTypes.All, true, InjectableResourceId.Owners, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrDirectOwners", SyntaxType.DN, true, (string[])ownedTypes.Clone(), DirectoryTypes.All, true, InjectableResourceId.DirectOwners, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrManagedByPrimary", SyntaxType.DN, true, (string[])ownedTypes.Clone(), DirectoryTypes.OnPremise, true, InjectableResourceId.PrimaryOwners, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrDirectManagedByPrimary", SyntaxType.DN, false, (string[])ownedTypes.Clone(), DirectoryTypes.OnPremise, true, InjectableResourceId.DirectPrimaryOwner, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrManagedObjects", SyntaxType.DN, true, (string[])managerTypes.Clone(), DirectoryTypes.All, false, InjectableResourceId.ManagedObjects, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrDirectManagedObjects", SyntaxType.DN, true, (string[])managerTypes.Clone(), DirectoryTypes.All, true, InjectableResourceId.DirectManagedObjects, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrManagedObjectsPrimary", SyntaxType.DN, true, (string[])managerTypes.Clone(), DirectoryTypes.OnPremise, false, InjectableResourceId.PrimaryManagedObjects, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrDirectManagedObjectsPrimary", SyntaxType.DN, true, (string[])managerTypes.Clone(), DirectoryTypes.OnPremise, true, InjectableResourceId.DirectPrimaryManagedObjects, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrObjectType", SyntaxType.String, false, new[] { string.Empty }, DirectoryTypes.All, false, InjectableResourceId.ObjectType, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrGroupType", SyntaxType.String, false, new[] { "group" }, DirectoryTypes.All, false, InjectableResourceId.GroupType, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrMembershipType", SyntaxType.String, false, new[] { "group" }, DirectoryTypes.All, false, InjectableResourceId.MembershipType, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrActiveSyncEnabled", SyntaxType.Boolean, false, (string[])mailboxUserTypes.Clone(), DirectoryTypes.OnPremise, false, InjectableResourceId.ActiveSyncEnabled, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrLitigationHoldEnabled", SyntaxType.Boolean, false, (string[])mailboxUserTypes.Clone(), DirectoryTypes.OnPremise, false, InjectableResourceId.LitigationHoldEnabled, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrOwaForDevicesEnabled", SyntaxType.Boolean, false, (string[])mailboxUserTypes.Clone(), DirectoryTypes.OnPremise, false, InjectableResourceId.OwaForDevicesEnabled, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrRetentionHoldEnabled", SyntaxType.Boolean, false, (string[])mailboxUserTypes.Clone(), DirectoryTypes.OnPremise, false, InjectableResourceId.RetentionHoldEnabled, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrUnifiedMessagingEnabled", SyntaxType.Boolean, false, (string[])mailboxUserTypes.Clone(), DirectoryTypes.OnPremise, false, InjectableResourceId.UnifiedMessagingEnabled, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrGuest", SyntaxType.Boolean, false, new[] { "user" }, DirectoryTypes.All, false, InjectableResourceId.Guest, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrDirectoryType", SyntaxType.String, false, null, DirectoryTypes.All, false, InjectableResourceId.DirectoryType, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrDenyDelete", SyntaxType.Boolean, false, null, DirectoryTypes.All, false, InjectableResourceId.DenyDelete, null));
            AddProperty(new CriteriaVirtualPropertyDef("adm-SearchAttrDenyMove", SyntaxType.Boolean, false, null, DirectoryTypes.All, false, InjectableResourceId.DenyMove, null));

            // The field is assigned only after every definition is added, so readers never see a
            // partly filled table.
            virtualProperties = properties;
        }

        /// <summary>
        /// Builds an implementation over the whole schema. The CriteriaSchemaImpl constructor
        /// already calls the service to load the friendly-names cache and the registered domains
        /// before the once-only check in Init. If the object was already initialized, that new
        /// implementation is discarded and InvalidOperationException is thrown.
        /// </summary>
        public void Init(PersistentObjects.IAdmServiceContext contextArg)
        {
            if (contextArg == null)
            {
                throw new ArgumentNullException("contextArg");
            }

            CriteriaSchemaImpl newImpl = new CriteriaSchemaImpl(contextArg);
            Init(newImpl);
        }

        /// <summary>
        /// Resolves objectTypeArg through Schema.GetObjectClass and then installs an implementation
        /// limited to that class. Both arguments are checked first, so a null context or an empty
        /// type name fails before any schema access.
        /// </summary>
        public void InitForObjectType(PersistentObjects.IAdmServiceContext contextArg, string objectTypeArg)
        {
            ExceptionHelper.ThrowIfNull(contextArg, nameof(contextArg));
            ExceptionHelper.ThrowIfNullOrEmpty(objectTypeArg, nameof(objectTypeArg));

            ObjectClass objectClass = contextArg.Schema.GetObjectClass(objectTypeArg);
            ObjectClassCriteriaSchemaImpl newImpl = new ObjectClassCriteriaSchemaImpl(contextArg, objectClass);
            Init(newImpl);
        }

        /// <summary>
        /// Replaces the whole set of parameter-based properties, which are offered alongside
        /// virtual and schema properties. Calling this before Init throws InvalidOperationException
        /// through the Implementation getter.
        /// </summary>
        public void SetParameters(IAdmParameter[] parametersArg)
        {
            if (parametersArg == null)
            {
                throw new ArgumentNullException("parametersArg");
            }

            Implementation.SetParameters(parametersArg);
        }

        /// <summary>
        /// Cast followed by ToArray builds a new COM-facing array on every call, from the list the
        /// implementation returns.
        /// </summary>
        IAdmCriteriaObjectType[] IAdmCriteriaSchema.GetObjectTypes()
        {
            return GetObjectTypes().Cast<IAdmCriteriaObjectType>().ToArray();
        }

        IAdmCriteriaObjectType IAdmCriteriaSchema.GetObjectType(string nameArg)
        {
            return GetObjectType(nameArg);
        }

        IAdmCriteriaProperty[] IAdmCriteriaSchema.GetProperties(string objectTypeArg)
        {
            return GetProperties(objectTypeArg).Cast<IAdmCriteriaProperty>().ToArray();
        }

        IAdmCriteriaProperty IAdmCriteriaSchema.GetDefaultProperty(string objectTypeArg)
        {
            return GetDefaultProperty(objectTypeArg);
        }

        IAdmCriteriaProperty IAdmCriteriaSchema.GetProperty(string nameArg)
        {
            return GetProperty(nameArg);
        }

        /// <summary>
        /// The casts require the managed CriteriaItem and CriteriaValidationParams types; any other
        /// COM implementation raises InvalidCastException. Only the first warning reaches COM
        /// callers, and an empty result list becomes null.
        /// </summary>
        string IAdmCriteriaSchema.Validate(IAdmCriteriaItem itemArg, IAdmCriteriaValidationParams parametersArg)
        {
            IList<CriteriaItemValidationResult> result = Validate((CriteriaItem)itemArg, (CriteriaValidationParams)parametersArg);
            return result.Count == 0 ? null : result[0].Warning;
        }

        /// <summary>
        /// Live view of the static dictionary's keys. It needs no Init and lists every virtual
        /// property name, whatever the registered directories are.
        /// </summary>
        internal static ICollection<string> AllVirtualAttributes
        {
            get { return virtualProperties.Keys; }
        }

        /// <summary>
        /// CompareExchange with null as both the value and the comparand never changes the field.
        /// It serves as an atomic, fenced read of the reference published by Init.
        /// </summary>
        private CriteriaSchemaImpl Implementation
        {
            get
            {
                CriteriaSchemaImpl impl = Interlocked.CompareExchange(ref implementation, null, null);
                if (impl == null)
                {
                    // Every instance query and SetParameters pass through this getter, so any use
                    // before a successful Init fails here with the not-initialized message.
                    throw new InvalidOperationException(AdsiStrings.ErrorNotInitialized);
                }
                return impl;
            }
        }

        public IReadOnlyList<CriteriaObjectType> GetObjectTypes()
        {
            return Implementation.GetObjectTypes();
        }

        /// <summary>
        /// Rejects null and empty names before forwarding. An unknown name still yields a
        /// placeholder object type instead of an exception.
        /// </summary>
        public CriteriaObjectType GetObjectType(string name)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));
            return Implementation.GetObjectType(name);
        }

        /// <summary>
        /// Null or empty objectType means no type filter. The implementation then lists every
        /// virtual and schema property.
        /// </summary>
        public IReadOnlyList<CriteriaProperty> GetProperties(string? objectType)
        {
            return Implementation.GetProperties(objectType);
        }

        public IReadOnlyList<CriteriaProperty> GetProperties(string[]? objectTypes)
        {
            return Implementation.GetProperties(objectTypes);
        }

        public CriteriaProperty? GetDefaultProperty(string? objectType)
        {
            return Implementation.GetDefaultProperty(objectType);
        }

        /// <summary>
        /// Resolution order is parameter property, virtual property, then schema attribute. The
        /// result is null when the name matches none of them.
        /// </summary>
        public CriteriaProperty? GetProperty(string name)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));
            return Implementation.GetProperty(name);
        }

        /// <summary>
        /// Returns null only for item kinds that are neither SimpleCriteriaItem nor
        /// AdvancedCriteriaItem. Recognized kinds always get a list, which may be empty.
        /// </summary>
        public IList<CriteriaItemValidationResult>? Validate(CriteriaItem item, CriteriaValidationParams parameters)
        {
            return Implementation.Validate(item, parameters);
        }

        /// <summary>
        /// Static lookup in the virtual table. It needs no Init and ignores case.
        /// </summary>
        internal static bool TryGetVirtualProperty(string name, out CriteriaVirtualPropertyDef? result)
        {
            return virtualProperties.TryGetValue(name, out result);
        }

        /// <summary>
        /// Sets the field only when it is still null. If another thread or an earlier call got
        /// there first, that implementation stays and this call throws, so a live instance is never
        /// swapped.
        /// </summary>
        private void Init(CriteriaSchemaImpl newImplementation)
        {
            if (Interlocked.CompareExchange(ref implementation, newImplementation, null) != null)
            {
                throw new InvalidOperationException(Adsi.Resources.Strings.ErrorObjectIsAlreadyInitialized);
            }
        }

        /// <summary>
        /// Default implementation covering every object class in the service schema. It keeps the
        /// service context, the attribute friendly-names cache and the domain cache for its whole
        /// lifetime. Only the parameter properties change after construction.
        /// </summary>
        private class CriteriaSchemaImpl
        {
            private readonly PersistentObjects.IAdmServiceContext serviceContext;
            private readonly IAttributeFriendlyNamesCache attrFriendlyNamesCache;
            private readonly ManagedDomainCache domainCache;
            /// <summary>
            /// Null until SetParameters runs. Each call publishes a fresh dictionary that is never
            /// changed afterwards, so readers can use a snapshot without locking.
            /// </summary>
            private Dictionary<string, ParameterCriteriaProperty>? parameterProperties;

            public CriteriaSchemaImpl(PersistentObjects.IAdmServiceContext serviceContext)
            {
                this.serviceContext = serviceContext;
                attrFriendlyNamesCache = CreateAttributeFriendlyNamesCache(this.serviceContext);
                domainCache = new ManagedDomainCache(serviceContext);
            }

            protected PersistentObjects.IAdmServiceContext ServiceContext
            {
                get { return serviceContext; }
            }

            protected IAttributeFriendlyNamesCache AttrFriendlyNamesCache
            {
                get { return attrFriendlyNamesCache; }
            }

            /// <summary>
            /// Atomic read and write of the parameter dictionary reference, so queries running
            /// alongside SetParameters see either the old set or the new set, never a mix.
            /// </summary>
            private Dictionary<string, ParameterCriteriaProperty>? ParameterProperties
            {
                get { return Interlocked.CompareExchange(ref parameterProperties, null, null); }
                set { Interlocked.Exchange(ref parameterProperties, value); }
            }

            /// <summary>
            /// Keeps parameters with a non-null ID. The first parameter wins when IDs differ only
            /// in case, and DATETIME and DIRECTORYOBJECT parameters are left out. Example: [A
            /// string, a string, B date-time, null] keeps only "A". The finished dictionary then
            /// replaces the previous set in one assignment.
            /// </summary>
            public void SetParameters(IAdmParameter[] parameters)
            {
                var newParameterProperties = new Dictionary<string, ParameterCriteriaProperty>(parameters.Length, StringComparer.OrdinalIgnoreCase);
                foreach (var parameter in parameters)
                {
                    if (parameter != null)
                    {
                        string? id = parameter.ID;
                        if (id != null && !newParameterProperties.ContainsKey(id) &&
                            parameter.Type != ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DATETIME &&
                            parameter.Type != ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DIRECTORYOBJECT)
                        {
                            var propertyObj = new ParameterCriteriaProperty(parameter, ServiceContext);
                            newParameterProperties.Add(id, propertyObj);
                        }
                    }
                }
                ParameterProperties = newParameterProperties;
            }

            /// <summary>
            /// Lists only structural classes whose DirectoryType is not None. Abstract, auxiliary
            /// and directory-less classes never appear as selectable object types.
            /// </summary>
            public virtual IReadOnlyList<CriteriaObjectType> GetObjectTypes()
            {
                IServiceDirectorySchema schema = serviceContext.Schema;
                var result = new List<CriteriaObjectType>();

                foreach (ObjectClass? objClass in schema.ObjectClasses)
                {
                    if (objClass.Kind != ObjectClassKind.Structural)
                    {
                        continue;
                    }
                    var directoryTypes = GetApplicableForDirectories(objClass);
                    if (directoryTypes == DirectoryTypes.None)
                    {
                        continue;
                    }
                    var objectType = new CriteriaObjectType(objClass.Name, objClass.Guid, objClass.DisplayName, directoryTypes);
                    result.Add(objectType);
                }

                return result;
            }

            /// <summary>
            /// Virtual so the single-class subclass can override it. An unknown name gives a
            /// placeholder rather than null.
            /// </summary>
            public virtual CriteriaObjectType GetObjectType(string name)
            {
                ObjectClass? objectClass = serviceContext.Schema.TryGetObjectClass(name);
                return objectClass == null ? CreateUnknownObjectType(name) : CreateObjectType(objectClass);
            }

            /// <summary>
            /// Wraps one name into an array. Null or empty becomes an empty array, which the
            /// overload treats as "all types".
            /// </summary>
            public IReadOnlyList<CriteriaProperty> GetProperties(string? objectTypeName)
            {
                string[] objectTypeNames = !string.IsNullOrEmpty(objectTypeName)
                    ? new string[] { objectTypeName! }
                    : Array.Empty<string>();
                return GetProperties(objectTypeNames);
            }

            /// <summary>
            /// Builds the property list in this order: parameter properties first and unfiltered,
            /// then virtual and schema properties for each requested type, with duplicates removed
            /// by name. For more than one type it then adds virtual properties allowed for every
            /// type. Finally the list is sorted by the comparer adapter.
            /// </summary>
            public virtual IReadOnlyList<CriteriaProperty> GetProperties(string[]? objectTypeNames)
            {
                // None means no registered domain reported a directory type. Turning it into null
                // disables directory filtering in the helpers, so the lists are not emptied.
                DirectoryTypes? registeredDirectories = domainCache.GetAllDirectoryTypes();
                if (registeredDirectories == DirectoryTypes.None)
                {
                    registeredDirectories = null;
                }

                var result = new List<CriteriaProperty>();
                AddParameterProperties(result);

                if (objectTypeNames != null && objectTypeNames.Length > 0)
                {
                    // Records which fallback classes were used. This keeps the attributes of "top"
                    // from being added again for every unknown type name.
                    var encounteredObjClassesNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    // Shared across all requested types so that a property applicable to several
                    // of them appears once.
                    var addedProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                    foreach (string objTypeName in objectTypeNames)
                    {
                        // An unknown type name falls back to the "top" class. Virtual properties
                        // are still matched against the original unknown name.
                        ObjectClass? objClass = serviceContext.Schema.TryGetObjectClass(objTypeName);
                        if (objClass == null)
                        {
                            objClass = serviceContext.Schema.TryGetObjectClass("top");
                            if (objClass == null)
                            {
                                // When even "top" cannot be found, the list gathered so far,
                                // including parameter properties, is discarded. Only the default
                                // property for that name is returned, which for most names is the
                                // "name" attribute.
                                return new CriteriaProperty[] { GetDefaultProperty(objTypeName) };
                            }
                            else if (!encounteredObjClassesNames.Contains(objClass.Name))
                            {
                                // After the first unknown name, later unknown names hit this guard
                                // and add neither schema nor virtual properties, because "top" is
                                // already recorded.
                                encounteredObjClassesNames.Add(objClass.Name);
                                AddVirtualProperties(objTypeName, result, addedProperties, null);
                                AddSchemaProperties(objClass, result, addedProperties, null);
                            }
                        }
                        else if (!IsApplicableForAny(objClass, DirectoryTypes.All))
                        {
                            // Non Adaxes object class
                            if (!objClass.IsAdaxesObjectClass())
                            {
                                AddVirtualProperties(objTypeName, result, addedProperties, null);
                                AddSchemaProperties(objClass, result, addedProperties, null);
                            }
                        }
                        else
                        {
                            // Regular classes are filtered by the registered directories. With
                            // only on-premises domains registered, for example, attributes that
                            // exist only in Azure AD are dropped.
                            AddVirtualProperties(objTypeName, result, addedProperties, registeredDirectories);
                            AddSchemaProperties(objClass, result, addedProperties, registeredDirectories);
                        }
                    }

                    // With several types, virtual properties that CanBeInObjectType accepts for
                    // the "*" name are added too, unless they are already present or their
                    // directories are not registered.
                    if (objectTypeNames.Length > 1)
                    {
                        foreach (var property in virtualProperties)
                        {
                            if (addedProperties.Contains(property.Value.Name))
                            {
                                continue;
                            }
                            if (registeredDirectories.HasValue && (registeredDirectories.Value & property.Value.DirectoryType) == 0)
                            {
                                continue;
                            }
                            if (property.Value.CanBeInObjectType("*"))
                            {
                                addedProperties.Add(property.Value.Name);
                                result.Add(CreateProperty(property.Value));
                            }
                        }
                    }
                }
                else
                {
                    // No type filter: every virtual property and every schema attribute that
                    // survives the directory and ignore filters. Passing null as the dedup set
                    // means no name tracking, since the two sources are added once each.
                    AddVirtualProperties(null, result, null, registeredDirectories);
                    AddSchemaProperties(null, result, null, registeredDirectories);
                }

                // The adapter receives the requested type names so display names resolve per type.
                // The comparer is also given a snapshot array of the unsorted list.
                var comparerAdapter = new CriteriaPropertyComparerAdapter(serviceContext, objectTypeNames);
                result.Sort(new DirectoryPropertyComparer<CriteriaProperty>(comparerAdapter, result.ToArray()));
                return result;
            }

            /// <summary>
            /// Names are compared case-insensitively: user gives the account-disabled flag,
            /// computer the computer type, group the group type, and everything else, null
            /// included, the "name" attribute. Because this goes through GetProperty, a parameter
            /// with a matching ID takes precedence, and the result is null when nothing matches.
            /// </summary>
            public CriteriaProperty? GetDefaultProperty(string? objectTypeArg)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(objectTypeArg, "user"))
                {
                    return GetProperty("adm-SearchAttrAccountDisabled");
                }
                else if (StringComparer.OrdinalIgnoreCase.Equals(objectTypeArg, "computer"))
                {
                    return GetProperty("adm-SearchAttrComputerType");
                }
                else if (StringComparer.OrdinalIgnoreCase.Equals(objectTypeArg, "group"))
                {
                    return GetProperty("adm-SearchAttrGroupType");
                }
                else
                {
                    return GetProperty("name");
                }
            }

            /// <summary>
            /// Parameters come first, so a parameter whose ID is "name" shadows the schema
            /// attribute "name". Virtual properties come next, so a schema attribute sharing a
            /// virtual name would never be returned here.
            /// </summary>
            public CriteriaProperty? GetProperty(string name)
            {
                if (TryGetParameterProperty(name, out ParameterCriteriaProperty parameterProperty))
                {
                    return parameterProperty;
                }

                if (virtualProperties.TryGetValue(name, out CriteriaVirtualPropertyDef virtualPropDef))
                {
                    return CreateProperty(virtualPropDef);
                }

                // Returns null for unknown attribute names; GetProperty does not throw for them.
                AttributeType? attrType = serviceContext.Schema.TryGetAttributeType(name);
                if (attrType != null)
                {
                    return CreateProperty(attrType);
                }

                return null;
            }

            /// <summary>
            /// Dispatches on the runtime item type; overrides in the subclass change each branch.
            /// Any other item kind yields null, not an empty list.
            /// </summary>
            public virtual IList<CriteriaItemValidationResult>? Validate(CriteriaItem item, CriteriaValidationParams parameters)
            {
                switch (item)
                {
                    case SimpleCriteriaItem simpleItem:
                        return Validate(simpleItem, parameters);

                    case AdvancedCriteriaItem advItem:
                        return Validate(advItem, parameters);

                    default:
                        return null;
                }
            }

            /// <summary>
            /// Checks one property-operator-values item. Property problems stop the check with a
            /// single result; value warnings may be added after one property or operator warning.
            /// Every path returns a list, never null.
            /// </summary>
            protected virtual IList<CriteriaItemValidationResult> Validate(SimpleCriteriaItem item, CriteriaValidationParams parameters)
            {
                List<CriteriaItemValidationResult>? results = null;

                if (string.IsNullOrEmpty(item.Property))
                {
                    // A missing property makes any further check meaningless, so this is the only
                    // result.
                    results = AddValidationResult(
                        new CriteriaItemValidationResult(
                            LocalizationContext.Current.GetString(InjectableResourceId.PropertyNotSpecified),
                            CriteriaItemErrorSource.Property,
                            null),
                        results);
                    return results;
                }

                if (TryGetParameterProperty(item.Property, out ParameterCriteriaProperty _))
                {
                    // Parameter-based properties are accepted without any directory, operator or
                    // value checks.
                    return Array.Empty<CriteriaItemValidationResult>();
                }

                var context = new CriteriaItemValidationContext(item);
                // Null ContextDomains means all registered domains. Names not found among the
                // registered domains add nothing, so the result can be None, which later turns off
                // the directory checks.
                context.DirectoryTypes = domainCache.GetDomainDirectoryTypes(parameters.ContextDomains);
                // A virtual definition wins over a schema attribute of the same name, matching the
                // lookup order in GetProperty.
                if (virtualProperties.TryGetValue(item.Property, out CriteriaVirtualPropertyDef virtualPropDef))
                {
                    context.VirtualPropertyDef = virtualPropDef;
                }
                else
                {
                    context.AttributeType = serviceContext.Schema.TryGetAttributeType(item.Property);
                }

                if (!Criteria.IsAllTypesName(parameters.ItemObjectType))
                {
                    // Goes through the virtual GetObjectType, so the single-class implementation
                    // supplies the object type. An unknown type name still gives a non-null
                    // placeholder.
                    context.ItemObjectClass = GetObjectType(parameters.ItemObjectType);
                }

                if (context.VirtualPropertyDef != null)
                {
                    results = AddValidationResult(ValidateVirtualPropertyItem(context), results);
                }
                else if (context.AttributeType != null)
                {
                    results = AddValidationResult(ValidateAttributeItem(context), results);
                }
                else
                {
                    // A property that is neither virtual nor in the schema produces no warnings at
                    // all.
                    return Array.Empty<CriteriaItemValidationResult>();
                }

                // Values are checked only when the caller does not ask to ignore them and the item
                // has at least one value. The property check result, if any, is kept ahead of
                // value warnings.
                if (!parameters.IgnoreValues && context.CriteriaItem.Values.Count > 0)
                {
                    results = ValidateValues(context, results);
                }

                return results ?? (IList<CriteriaItemValidationResult>)Array.Empty<CriteriaItemValidationResult>();
            }

            /// <summary>
            /// Advanced items carry an LDAP filter. If any context domain is Azure AD, a single
            /// LdapFilter warning is returned whatever the filter says; otherwise nothing is
            /// reported.
            /// </summary>
            protected virtual IList<CriteriaItemValidationResult> Validate(AdvancedCriteriaItem item, CriteriaValidationParams parameters)
            {
                var contextDomainTypes = domainCache.GetDomainDirectoryTypes(parameters.ContextDomains);
                if ((contextDomainTypes & DirectoryTypes.AzureAD) != 0)
                {
                    return new[]
                    {
                        new CriteriaItemValidationResult(
                            LocalizationContext.Current.GetString(InjectableResourceId.LdapFiltersNotSupportedAzureAD),
                            CriteriaItemErrorSource.LdapFilter,
                            null),
                    };
                }

                return Array.Empty<CriteriaItemValidationResult>();

            }

            #region Validation of a simple criteria item

            /// <summary>
            /// Checks in order: directory support, object-type support, then operator presence,
            /// operator support and a cross-domain warning. It returns only the first problem
            /// found, or null.
            /// </summary>
            private CriteriaItemValidationResult? ValidateVirtualPropertyItem(CriteriaItemValidationContext context)
            {
                CriteriaVirtualPropertyDef virtualPropDef = context.VirtualPropertyDef!;

                // With no known directory types, both the directory check and the object-type
                // check are skipped, and only operators are validated.
                if (context.DirectoryTypes != DirectoryTypes.None)
                {
                    // Example: the smart-card flag is OnPremise only. With only Azure AD domains
                    // in context, OnPremise & AzureAD is None, so the Azure AD specific "not
                    // supported" message is returned.
                    DirectoryTypes applicableForDirs = virtualPropDef.DirectoryType & context.DirectoryTypes;
                    if (applicableForDirs == DirectoryTypes.None)
                    {
                        return CreatePropertyValidationResult(context, context.DirectoryTypes);
                    }

                    if (context.ItemObjectClass != null)
                    {
                        if (!virtualPropDef.CanBeInObjectType(context.ItemObjectClass.Name))
                        {
                            // Passing All selects the generic per-object-type message, since the
                            // failure is about the type and not a directory.
                            return CreatePropertyValidationResult(context, DirectoryTypes.All, context.ItemObjectClass);
                        }
                        // Placeholder types for unknown classes have DirectoryType None and would
                        // fail any intersection, so they are excluded from this comparison.
                        if (!context.ItemObjectClass.IsUnknown && (context.ItemObjectClass.DirectoryType & applicableForDirs) == 0)
                        {
                            return CreatePropertyValidationResult(context, applicableForDirs, context.ItemObjectClass);
                        }
                    }
                }

                // check operator support
                if (string.IsNullOrEmpty(context.CriteriaItem.Operator))
                {
                    return new CriteriaItemValidationResult(
                        LocalizationContext.Current.GetString(InjectableResourceId.OperatorNotSpecified),
                        CriteriaItemErrorSource.Operator,
                        null);
                }

                // OperatorsSupport applies the property's CanBeEmpty flag, any per-name operator
                // list, and otherwise the syntax-based list.
                if (!OperatorsSupport.IsOperatorSupported(context.CriteriaItem.Operator, virtualPropDef))
                {
                    return CreateOperatorValidationResult(context);
                }

                // For the two direct managed-objects properties, "empty" gets a warning as soon as
                // any on-premises domain is in context. The item is still otherwise valid.
                if ((context.DirectoryTypes & DirectoryTypes.OnPremise) != 0 &&
                    CriteriaOperators.Comparer.Equals(context.CriteriaItem.Operator, "empty"))
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(virtualPropDef.Name, "adm-SearchAttrDirectManagedObjectsPrimary") ||
                        StringComparer.OrdinalIgnoreCase.Equals(virtualPropDef.Name, "adm-SearchAttrDirectManagedObjects"))
                    {
                        return new CriteriaItemValidationResult(
                            LocalizationContext.Current.GetString(InjectableResourceId.OperatorMayWorkIncorrectlyCrossDomain),
                            CriteriaItemErrorSource.Operator,
                            null);
                    }
                }

                return null;
            }

            /// <summary>
            /// IsAdaxesAttribute attributes and names in AttributesToIgnore are rejected with the
            /// generic message before any object-type or directory checks. They are also never
            /// offered by AddSchemaProperties.
            /// </summary>
            private CriteriaItemValidationResult? ValidateAttributeItem(CriteriaItemValidationContext context)
            {
                AttributeType? attrType = context.AttributeType;
                if (attrType!.IsAdaxesAttribute())
                {
                    return CreatePropertyValidationResult(context, DirectoryTypes.All, null);
                }

                if (AttributesToIgnore.Contains(attrType.Name))
                {
                    return CreatePropertyValidationResult(context, DirectoryTypes.All, null);
                }

                if (context.ItemObjectClass != null)
                {
                    return ValidateAttributeItemForObjectType(context);
                }
                else
                {
                    return ValidateAttributeItemForAllObjectTypes(context);
                }
            }

            /// <summary>
            /// First checks whether the object class can hold the attribute at all, then narrows
            /// the supported directories three ways: by the attribute, by the context domains, and
            /// per directory by the class and its schema. Operator checks follow.
            /// </summary>
            private CriteriaItemValidationResult? ValidateAttributeItemForObjectType(CriteriaItemValidationContext context)
            {
                AttributeType? attrType = context.AttributeType;
                // Uses the combined schema queries with no directory, so an attribute missing for
                // this class everywhere fails before any directory-specific work.
                if (!CanObjectTypeContainAttribute(context.ItemObjectClass!, attrType!.Name))
                {
                    return CreatePropertyValidationResult(context, DirectoryTypes.All, context.ItemObjectClass);
                }

                if (context.DirectoryTypes != DirectoryTypes.None)
                {
                    // An attribute with no directory types is reported with the generic message
                    // rather than a directory-specific one.
                    DirectoryTypes applicableForDirs = GetApplicableForDirectories(attrType);
                    if (applicableForDirs == DirectoryTypes.None)
                    {
                        return CreatePropertyValidationResult(context, DirectoryTypes.All);
                    }
                    applicableForDirs &= context.DirectoryTypes;
                    if (applicableForDirs == DirectoryTypes.None)
                    {
                        return CreatePropertyValidationResult(context, context.DirectoryTypes);
                    }

                    // Starts from both directories and removes each one where the class does not
                    // exist (known classes only) or where that directory's schema does not put the
                    // attribute on the class.
                    DirectoryTypes applicableForObjType = DirectoryTypes.All;
                    var allDirTypes = ToArray(applicableForObjType);
                    Array.ForEach(allDirTypes, (dirType) =>
                    {
                        // Example: context has on-premises and Azure AD domains, the class exists
                        // in both, but only the on-premises schema gives it the attribute. Azure
                        // AD is removed, leaving OnPremise, and the check passes when the
                        // attribute itself is on-premises.
                        if (!context.ItemObjectClass!.IsUnknown && ((int)context.ItemObjectClass.DirectoryType & (int)dirType) == 0)
                        {
                            applicableForObjType = (DirectoryTypes)((int)applicableForObjType & ~(int)dirType);
                        }
                        else if (!CanObjectTypeContainAttribute(context.ItemObjectClass!, attrType.Name, dirType))
                        {
                            applicableForObjType = (DirectoryTypes)((int)applicableForObjType & ~(int)dirType);
                        }
                    });

                    // Zero means no directory accepts this class with this attribute, reported as
                    // an object-type problem.
                    if (applicableForObjType == 0)
                    {
                        return CreatePropertyValidationResult(context, DirectoryTypes.All, context.ItemObjectClass);
                    }
                    applicableForDirs &= applicableForObjType;

                    if (applicableForDirs == DirectoryTypes.None)
                    {
                        return CreatePropertyValidationResult(context, applicableForDirs, context.ItemObjectClass);
                    }
                }

                // check operator support
                if (string.IsNullOrEmpty(context.CriteriaItem.Operator))
                {
                    return new CriteriaItemValidationResult(
                        LocalizationContext.Current.GetString(InjectableResourceId.OperatorNotSpecified),
                        CriteriaItemErrorSource.Operator,
                        null);
                }

                if (!OperatorsSupport.IsOperatorSupported(context.CriteriaItem.Operator, attrType))
                {
                    return CreateOperatorValidationResult(context);
                }

                return null;
            }

            /// <summary>
            /// Used when the item applies to all object types: only the attribute's own directories
            /// against the context, then the operator.
            /// </summary>
            private CriteriaItemValidationResult? ValidateAttributeItemForAllObjectTypes(CriteriaItemValidationContext context)
            {
                AttributeType? attrType = context.AttributeType;


                if (context.DirectoryTypes != DirectoryTypes.None)
                {
                    DirectoryTypes applicableForDirs = GetApplicableForDirectories(attrType!);
                    if (applicableForDirs == DirectoryTypes.None)
                    {
                        return CreatePropertyValidationResult(context, DirectoryTypes.All);
                    }

                    applicableForDirs &= context.DirectoryTypes;
                    if (applicableForDirs == DirectoryTypes.None)
                    {
                        return CreatePropertyValidationResult(context, context.DirectoryTypes);
                    }
                }

                // check operator support
                if (string.IsNullOrEmpty(context.CriteriaItem.Operator))
                {
                    return new CriteriaItemValidationResult(
                        LocalizationContext.Current.GetString(InjectableResourceId.OperatorNotSpecified),
                        CriteriaItemErrorSource.Operator,
                        null);
                }

                if (!OperatorsSupport.IsOperatorSupported(context.CriteriaItem.Operator, attrType!))
                {
                    return CreateOperatorValidationResult(context);
                }

                return null;
            }

            /// <summary>
            /// Only ObjectClassPath values are checked. Each string value that parses as a GUID is
            /// reported as a missing object, tagged with its index. Example: a type name at index 0
            /// and a GUID string at index 1 give one warning with index 1. Other syntaxes add
            /// nothing.
            /// </summary>
            private List<CriteriaItemValidationResult>? ValidateValues(CriteriaItemValidationContext validationContext, List<CriteriaItemValidationResult>? validationResults)
            {
                Syntax? propertySyntax = validationContext.CriteriaItem.GetPropertySyntax(serviceContext);
                switch (propertySyntax?.Type)
                {
                    case SyntaxType.ObjectClassPath:
                        for (int i = 0; i < validationContext.CriteriaItem.Values.Count; i++)
                        {
                            if (validationContext.CriteriaItem.Values[i] is string objClassPath &&
                                Guid.TryParse(objClassPath, out _))
                            {
                                validationResults = AddValidationResult(
                                    new CriteriaItemValidationResult(
                                        string.Format(
                                            CultureInfo.CurrentCulture,
                                            LocalizationContext.Current.GetString(InjectableResourceId.ObjectNotExistTemplate),
                                            FormattedMessageUtils.EncloseObjectName(objClassPath, false)),
                                        CriteriaItemErrorSource.Value,
                                        i),
                                    validationResults);
                            }
                        }
                        break;
                }

                return validationResults;
            }

            /// <summary>
            /// Creates the list only when there is something to add, so callers can pass null and
            /// keep the returned reference; a null result leaves the list unchanged.
            /// </summary>
            protected static List<CriteriaItemValidationResult>? AddValidationResult(CriteriaItemValidationResult? validationResult, List<CriteriaItemValidationResult>? validationResults)
            {
                if (validationResult != null)
                {
                    if (validationResults == null)
                    {
                        validationResults = new List<CriteriaItemValidationResult>();
                    }
                    validationResults.Add(validationResult);
                }
                return validationResults;
            }

            /// <summary>
            /// "anr" is accepted for every class without a schema lookup. Given a directory, only
            /// that directory's schema queries are used. An unknown type is checked as "top".
            /// </summary>
            private bool CanObjectTypeContainAttribute(CriteriaObjectType objectType, string attrName, DirectoryType? directoryType = null)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(attrName, "anr"))
                {
                    return true;
                }

                var queries = directoryType != null
                    ? serviceContext.Schema.GetQueries(directoryType.Value)
                    : serviceContext.Schema.GetQueries();

                string objectClass = objectType.IsUnknown ? "top" : objectType.Name;

                return queries.IsInAttributes(objectClass, attrName, Directory.Schema.QueryAttributeOptions.GetEverything);
            }

            /// <summary>
            /// Picks the message by exact value: AzureAD alone and OnPremise alone get
            /// directory-specific texts, while All, None or other combinations get the generic one.
            /// When an object type is given, its display name is the second format argument.
            /// </summary>
            private CriteriaItemValidationResult CreatePropertyValidationResult(CriteriaItemValidationContext context, DirectoryTypes directoryTypes, CriteriaObjectType? objType = null)
            {
                string propertyDisplayName = GetPropertyDisplayName(context);

                string validationMessage;
                if (objType == null)
                {
                    string format;
                    if (directoryTypes == DirectoryTypes.AzureAD)
                    {
                        format = LocalizationContext.Current.GetString(InjectableResourceId.SearchByPropertyNotSupportedAzureAD);
                    }
                    else if (directoryTypes == DirectoryTypes.OnPremise)
                    {
                        format = LocalizationContext.Current.GetString(InjectableResourceId.SearchByPropertyNotSupportedOnPremisesAD);
                    }
                    else
                    {
                        format = LocalizationContext.Current.GetString(InjectableResourceId.SearchByPropertyNotSupported);
                    }

                    validationMessage = string.Format(LocalizationContext.Current.CultureInfo, format, propertyDisplayName);
                }
                else
                {
                    string format;
                    if (directoryTypes == DirectoryTypes.AzureAD)
                    {
                        format = LocalizationContext.Current.GetString(InjectableResourceId.SearchByPropertyNotSupportedObjTypeAzureAD);
                    }
                    else if (directoryTypes == DirectoryTypes.OnPremise)
                    {
                        format = LocalizationContext.Current.GetString(InjectableResourceId.SearchByPropertyNotSupportedObjTypeOnPremisesAD);
                    }
                    else
                    {
                        format = LocalizationContext.Current.GetString(InjectableResourceId.SearchByPropertyNotSupportedObjType);
                    }
                    validationMessage = string.Format(
                        LocalizationContext.Current.CultureInfo,
                        format,
                        propertyDisplayName,
                        objType.DisplayName);
                }

                return new CriteriaItemValidationResult(validationMessage, CriteriaItemErrorSource.Property, null);
            }

            /// <summary>
            /// Operators without a display-name resource get a message that names only the
            /// property; otherwise the message names both the operator and the property.
            /// </summary>
            private CriteriaItemValidationResult CreateOperatorValidationResult(CriteriaItemValidationContext context)
            {
                string propertyDisplayName = GetPropertyDisplayName(context);
                string? operatorDisplayName = GetOperatorDisplayName(context.CriteriaItem);
                string validationMessage;
                if (string.IsNullOrEmpty(operatorDisplayName))
                {
                    string format = LocalizationContext.Current.GetString(InjectableResourceId.TheOperatorNotSupportedForProperty);
                    validationMessage = string.Format(LocalizationContext.Current.CultureInfo, format, propertyDisplayName);
                }
                else
                {
                    string format = LocalizationContext.Current.GetString(InjectableResourceId.OperatorNotSupportedForProperty);
                    validationMessage = string.Format(LocalizationContext.Current.CultureInfo, format, operatorDisplayName, propertyDisplayName);
                }

                return new CriteriaItemValidationResult(validationMessage, CriteriaItemErrorSource.Operator, null);
            }

            private string? GetOperatorDisplayName(SimpleCriteriaItem item)
            {
                InjectableResourceId? operatorResourceId = GetOperatorDisplayNameId(item);
                return operatorResourceId == null ? null : LocalizationContext.Current.GetString((InjectableResourceId)operatorResourceId);
            }

            /// <summary>
            /// Fallback chain: virtual definition name for the item's object type, then the
            /// friendly-names cache, then the attribute's schema display name, and finally the raw
            /// property name.
            /// </summary>
            private string GetPropertyDisplayName(CriteriaItemValidationContext context)
            {
                if (context.VirtualPropertyDef != null)
                {
                    return context.VirtualPropertyDef.GetDisplayName(context.ItemObjectClass?.Name);
                }

                string? friendlyName = null;
                friendlyName = attrFriendlyNamesCache.GetFriendlyName(context.CriteriaItem.Property, context.ItemObjectClass?.Name, null);
                if (string.IsNullOrEmpty(friendlyName))
                {
                    friendlyName = context.AttributeType?.DisplayName;
                }

                return friendlyName ?? context.CriteriaItem.Property;
            }

            /// <summary>
            /// "empty" is shown as "is set" or "is not set" depending on the item's single boolean
            /// value, and null when there is none. For dates and timestamps, lt/le read as "before"
            /// and gt/ge as "after", which is checked before the general mapping. Unmapped
            /// operators return null.
            /// </summary>
            private InjectableResourceId? GetOperatorDisplayNameId(SimpleCriteriaItem item)
            {
                string op = item.Operator!;

                if (CriteriaOperators.Comparer.Equals(op, "empty"))
                {
                    bool? resultValue = item.GetSingleValue<bool?>(serviceContext, true);
                    return resultValue == null
                        ? null
                        : new InjectableResourceId?(resultValue.Value ? InjectableResourceId.IsSet : InjectableResourceId.IsNotSet);
                }

                SyntaxType syntaxType = item.GetPropertySyntax(serviceContext)!.Type;
                if (syntaxType == SyntaxType.Timestamp || syntaxType.GetBaseSyntax() == SyntaxType.DateTime)
                {
                    if (CriteriaOperators.Comparer.Equals(op, "lt") ||
                        CriteriaOperators.Comparer.Equals(op, "le"))
                    {
                        return InjectableResourceId.IsBefore;
                    }
                    else if (CriteriaOperators.Comparer.Equals(op, "gt") ||
                        CriteriaOperators.Comparer.Equals(op, "ge"))
                    {
                        return InjectableResourceId.IsAfter;
                    }
                }

                if (CriteriaOperators.Comparer.Equals(op, "eq"))
                {
                    return InjectableResourceId.Is;
                }
                else if (CriteriaOperators.Comparer.Equals(op, "ne"))
                {
                    return InjectableResourceId.IsNot;
                }
                else if (CriteriaOperators.Comparer.Equals(op, "startsWith"))
                {
                    return InjectableResourceId.StartWith;
                }
                else if (CriteriaOperators.Comparer.Equals(op, "notStartsWith"))
                {
                    return InjectableResourceId.NotStartWith;
                }
                else if (CriteriaOperators.Comparer.Equals(op, "endsWith"))
                {
                    return InjectableResourceId.EndWith;
                }
                else if (CriteriaOperators.Comparer.Equals(op, "notEndsWith"))
                {
                    return InjectableResourceId.NotEndWith;
                }
                else if (CriteriaOperators.Comparer.Equals(op, "contains"))
                {
                    return InjectableResourceId.Contain;
                }
                else if (CriteriaOperators.Comparer.Equals(op, "notContains"))
                {
                    return InjectableResourceId.NotContain;
                }
                else if (CriteriaOperators.Comparer.Equals(op, "le"))
                {
                    return InjectableResourceId.LessOrEqual;
                }
                else if (CriteriaOperators.Comparer.Equals(op, "lt"))
                {
                    return InjectableResourceId.Less;
                }
                else if (CriteriaOperators.Comparer.Equals(op, "ge"))
                {
                    return InjectableResourceId.GreaterOrEqual;
                }
                else if (CriteriaOperators.Comparer.Equals(op, "gt"))
                {
                    return InjectableResourceId.Greater;
                }
                return null;
            }

            #endregion

            /// <summary>
            /// The object type gets its directories from the schema class, which filters
            /// GetObjectTypes and drives the object-type directory checks.
            /// </summary>
            protected static CriteriaObjectType CreateObjectType(ObjectClass schemaObjClass)
            {
                var applForDirs = GetApplicableForDirectories(schemaObjClass);
                return new CriteriaObjectType(schemaObjClass.Name, schemaObjClass.Guid, schemaObjClass.DisplayName, applForDirs);
            }

            /// <summary>
            /// Placeholder for names missing from the schema: an empty GUID, a well-known display
            /// name or the raw name, and DirectoryType None, which the validators read as unknown.
            /// </summary>
            protected static CriteriaObjectType CreateUnknownObjectType(string name)
            {
                return new CriteriaObjectType(
                    name,
                    Guid.Empty,
                    ObjectClassBuilder.GetWellKnownDisplayName(name) ?? name,
                    DirectoryTypes.None);
            }

            /// <summary>
            /// A schema attribute counts as multi-valued when it is not single-valued; its
            /// directory types come unchanged from the schema.
            /// </summary>
            protected CriteriaProperty CreateProperty(AttributeType attrType)
            {
                return new CriteriaProperty(attrType.Name, attrType.Syntax.Type, !attrType.SingleValued, attrType.DirectoryType, ServiceContext);
            }

            /// <summary>
            /// Restricts a virtual property to the directories actually registered. Example: with
            /// only on-premises domains registered, the account-disabled flag (All) is reported as
            /// OnPremise. With no registered types the mask becomes All, so the definition's own
            /// value is kept.
            /// </summary>
            private CriteriaProperty CreateProperty(CriteriaVirtualPropertyDef propertyDef)
            {
                DirectoryTypes domainDirectoryTypes = domainCache.GetAllDirectoryTypes();
                if (domainDirectoryTypes == DirectoryTypes.None)
                {
                    domainDirectoryTypes = DirectoryTypes.All;
                }
                return new CriteriaProperty(propertyDef.Name, propertyDef.Syntax, propertyDef.MultiValued, propertyDef.DirectoryType & domainDirectoryTypes, ServiceContext);
            }

            private static DirectoryTypes GetApplicableForDirectories(DirectorySchemaItem schemaItem)
            {
                return schemaItem.DirectoryType;
            }

            /// <summary>
            /// True when the item shares at least one directory flag with the given set.
            /// </summary>
            private static bool IsApplicableForAny(DirectorySchemaItem schemaItem, DirectoryTypes directoryTypes)
            {
                if ((schemaItem.DirectoryType & directoryTypes) == 0)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Reads one snapshot of the parameter dictionary. Before the first SetParameters there
            /// is none and every lookup fails.
            /// </summary>
            private bool TryGetParameterProperty(string name, out ParameterCriteriaProperty result)
            {
                var currPropObjects = ParameterProperties;
                if (currPropObjects == null)
                {
                    result = null!;
                    return false;
                }
                return currPropObjects.TryGetValue(name, out result!);
            }

            /// <summary>
            /// Adds every parameter property with no type or directory filtering; they lead the
            /// list before sorting.
            /// </summary>
            private void AddParameterProperties(List<CriteriaProperty> container)
            {
                var currPropObjects = ParameterProperties;
                if (currPropObjects != null)
                {
                    container.AddRange(currPropObjects.Values);
                }
            }

            /// <summary>
            /// Skips definitions already added, definitions not allowed for the given type (only
            /// when a type name is given), and definitions outside the registered directories. The
            /// dedup set is updated only when one is passed.
            /// </summary>
            private void AddVirtualProperties(string? objectTypeName, List<CriteriaProperty> container, HashSet<string>? addedProperties, DirectoryTypes? registeredDirectories)
            {
                foreach (var prop in virtualProperties)
                {
                    if (addedProperties != null && addedProperties.Contains(prop.Value.Name))
                    {
                        continue;
                    }
                    if (!string.IsNullOrEmpty(objectTypeName) && !prop.Value.CanBeInObjectType(objectTypeName!))
                    {
                        continue;
                    }
                    if (registeredDirectories.HasValue && (registeredDirectories.Value & prop.Value.DirectoryType) == 0)
                    {
                        continue;
                    }
                    container.Add(CreateProperty(prop.Value));
                    addedProperties?.Add(prop.Value.Name);
                }
            }

            /// <summary>
            /// With a class, collects the attribute names the class can hold from schema queries
            /// for one directory, or from the default queries when zero or both directories are
            /// registered. Without a class, every schema attribute is considered. Both paths then
            /// go through the same filters.
            /// </summary>
            private void AddSchemaProperties(ObjectClass? objClass, List<CriteriaProperty> container, HashSet<string>? addedProperties, DirectoryTypes? registeredDirectories)
            {
                IServiceDirectorySchema schema = serviceContext.Schema;
                IReadOnlyList<AttributeType> attrTypes;
                if (objClass != null)
                {
                    string? directoryTypeName = null;
                    if (registeredDirectories != null)
                    {
                        if (registeredDirectories == DirectoryTypes.AzureAD)
                        {
                            directoryTypeName = "AzureAD";
                        }
                        else if (registeredDirectories == DirectoryTypes.OnPremise)
                        {
                            directoryTypeName = "OnPremiseAD";
                        }
                    }
                    // A directory-specific query set is used only when exactly one directory type
                    // is registered, so a single-directory setup does not list attributes from the
                    // other directory.
                    var objClassAttrs = schema.GetQueries(directoryTypeName).CollectAttributes(objClass.Name, Directory.Schema.QueryAttributeOptions.GetEverything);
                    // anr is always present, because it's usable for every object class
                    if (!objClassAttrs.Contains("anr"))
                    {
                        objClassAttrs.Add("anr");
                    }

                    attrTypes = schema.GetAttributeTypes(objClassAttrs, false);
                }
                else
                {
                    attrTypes = schema.AttributeTypes;
                }

                foreach (var attrType in attrTypes)
                {
                    if (addedProperties != null && addedProperties.Contains(attrType.Name))
                    {
                        continue;
                    }
                    if (attrType.IsAdaxesAttribute())
                    {
                        continue;
                    }
                    if (AttributesToIgnore.Contains(attrType.Name))
                    {
                        continue;
                    }
                    // Attributes with these syntaxes are never offered as criteria properties.
                    switch (attrType.Syntax.Type)
                    {
                        case SyntaxType.DNWithBinary:
                        case SyntaxType.DNWithString:
                        case SyntaxType.SecurityDescriptor:
                        case SyntaxType.SystemDN:
                        case SyntaxType.MailboxDatabaseDN:
                            continue;
                    }
                    // A registered set of zero passes every attribute, matching the None-to-null
                    // rule in GetProperties.
                    if (registeredDirectories.HasValue && registeredDirectories.Value != 0 &&
                        !IsApplicableForAny(attrType, registeredDirectories.Value))
                    {
                        continue;
                    }
                    container.Add(CreateProperty(attrType));
                    addedProperties?.Add(attrType.Name);
                }
            }

            /// <summary>
            /// Obtains the friendly-names cache from the service. The cast throws
            /// InvalidCastException if the service returns another object type.
            /// </summary>
            private static IAttributeFriendlyNamesCache CreateAttributeFriendlyNamesCache(PersistentObjects.IAdmServiceContext context)
            {
                return (IAttributeFriendlyNamesCache)context.GetServiceObject(PersistentObjects.ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_ATTRFRIENDLYNAMES);
            }

            /// <summary>
            /// Splits a flag set into single directories for per-directory schema checks. All, and
            /// any other combination, gives both on-premises and Azure AD.
            /// </summary>
            private static DirectoryType[] ToArray(DirectoryTypes directoryTypes)
            {
                if (directoryTypes == DirectoryTypes.None)
                {
                    return Array.Empty<DirectoryType>();
                }
                else if (directoryTypes == DirectoryTypes.OnPremise)
                {
                    return new[] { DirectoryType.OnPremise };
                }
                else if (directoryTypes == DirectoryTypes.AzureAD)
                {
                    return new[] { DirectoryType.AzureAD };
                }
                else
                {
                    return new[] { DirectoryType.OnPremise, DirectoryType.AzureAD };
                }
            }

            /// <summary>
            /// Attributes never offered in property lists and always rejected by validation. The
            /// set ignores case and is shared with the single-class implementation's backend list.
            /// </summary>
            protected static readonly HashSet<string> AttributesToIgnore = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "unicodePwd",
                "userAccountControl",
                "member",
                "memberOf",
                "managedBy",
                "owner",
                "managedObjects",
                "adm-ManagedByList",
                "objectClass",
                "objectCategory",
                "userParameters",
                "groupType",
                "adm-AzureGroupType",
                "tokenGroups",
                "tokenGroupsGlobalAndUniversal",
                "tokenGroupsNoGCAcceptable",
                "allowedAttributes",
                "allowedAttributesEffective",
                "allowedChildClasses",
                "allowedChildClassesEffective",
                "attributeTypes",
                "canonicalName",
                "ditContentRules",
                "entryTTL",
                "extendedAttributeInfo",
                "extendedClassInfo",
                "fromEntry",
                "msDS-Auxiliary-Classes",
                "msDS-Approx-Immed-Subordinates",
                "msDS-isGC",
                "msDS-KeyVersionNumber",
                "msDS-LocalEffectiveDeletionTime",
                "msDS-LocalEffectiveRecycleTime",
                "msDS-ResultantPSO",
                "msDS-SiteName",
                "msDS-TopQuotaUsage",
                "msDS-QuotaEffective",
                "msDS-QuotaUsed",
                "msDS-NCReplCursors",
                "msDS-NCReplInboundNeighbors",
                "msDS-NCReplOutboundNeighbors",
                "msDS-ReplAttributeMetaData",
                "msDS-ReplValueMetaData",
                "msDS-User-Account-Control-Computed",
                "msDS-UserPasswordExpiryTimeComputed",
                "msDS-IsUserCachableAtRodc",
                "msDS-RevealedList",
                "msDS-RevealedListBL",
                "msds-tokenGroupNames",
                "msds-tokenGroupNamesGlobalAndUniversal",
                "msds-tokenGroupNamesNoGCAcceptable",
                "objectClasses",
                "parentGUID",
                "possibleInferiors",
                "primaryGroupToken",
                "sDRightsEffective",
                "structuralObjectClass",
                "subschemaSubentry",
                "msDS-ManagedPassword",
                "msds-memberOfTransitive",
                "msds-memberTransitive",
                "msDS-ReplValueMetaDataExt",
                "wellKnownObjects",
                "otherWellKnownObjects",
                "schemaVersion",
                "ntSecurityDescriptor",
                "dSCorePropagationData",
                "partialAttributeDeletionList",
                "partialAttributeSet",
                "proxiedObjectName",
                "replPropertyMetaData",
                "replUpToDateVector",
                "revision",
                "uSNDSALastObjRemoved",
                "uSNLastObjRem",
                "USNIntersite",
                "uSNSource",
                "dSASignature",
                "fSMORoleOwner",
                "bridgeheadServerListBL",
                "mS-DS-ConsistencyChildCount",
                "mS-DS-ConsistencyGuid",
                "msDS-DefaultNamingContextBL",
                "msDS-DisableForInstancesBL",
                "msDS-EnabledFeatureBL",
                "msDS-MembersForAzRoleBL",
                "msDS-NonMembersBL",
                "msDS-ServiceAccountBL",
                "queryPolicyBL",
                "repsFrom",
                "repsTo",
                "serverReferenceBL",
                "siteObjectBL",
                "subRefs"
            };

            /// <summary>
            /// Operator lists are sorted once at type initialization and searched with
            /// BinarySearch. A per-name list overrides the syntax-based list, and virtual
            /// properties that cannot be empty reject "empty" before either is consulted.
            /// </summary>
            private static class OperatorsSupport
            {
                public static bool IsOperatorSupported(string @operator, CriteriaVirtualPropertyDef propertyDef)
                {
                    if (!propertyDef.CanBeEmpty && StringComparer.OrdinalIgnoreCase.Equals(@operator, "empty"))
                    {
                        return false;
                    }

                    if (specificPropsMap.TryGetValue(propertyDef.Name, out string[]? operators))
                    {
                        return ContainsOperator(@operator, operators);
                    }

                    return IsOperatorSupported(@operator, propertyDef.Syntax);
                }

                public static bool IsOperatorSupported(string @operator, AttributeType attributeType)
                {
                    if (specificPropsMap.TryGetValue(attributeType.Name, out string[]? operators))
                    {
                        return ContainsOperator(@operator, operators);
                    }

                    return IsOperatorSupported(@operator, attributeType.Syntax.Type);
                }

                /// <summary>
                /// Timestamp and AccountExpires are matched on the exact syntax first, so they keep
                /// their own lists whatever GetBaseSyntax returns for them. Other syntaxes are
                /// grouped by base syntax, and anything unrecognized gets only eq, ne and empty.
                /// </summary>
                private static bool IsOperatorSupported(string @operator, SyntaxType syntax)
                {
                    switch (syntax)
                    {
                        case SyntaxType.Timestamp:
                            return ContainsOperator(@operator, timestampOperators);

                        case SyntaxType.AccountExpires:
                            return ContainsOperator(@operator, accountExpiresOperators);
                    }

                    switch (syntax.GetBaseSyntax())
                    {
                        case SyntaxType.DateTime:
                            return ContainsOperator(@operator, dateTimeOperators);

                        case SyntaxType.String:
                            return ContainsOperator(@operator, stringOperators);

                        case SyntaxType.Int32:
                        case SyntaxType.Int64:
                            return ContainsOperator(@operator, numberOperators);

                        default:
                            return ContainsOperator(@operator, defaultOperators);
                    }
                }

                /// <summary>
                /// Sorts in place with the same OrdinalIgnoreCase comparer that ContainsOperator
                /// uses; BinarySearch gives correct results only on an array ordered by the
                /// comparer it searches with.
                /// </summary>
                private static string[] SortOperators(string[] input)
                {
                    Array.Sort(input, StringComparer.OrdinalIgnoreCase);
                    return input;
                }

                /// <summary>
                /// A non-negative index means a hit. A miss returns a negative complement, so for
                /// example "Contains" matches "contains" but "has" does not.
                /// </summary>
                private static bool ContainsOperator(string @operator, string[] operators)
                {
                    return Array.BinarySearch(operators, @operator, StringComparer.OrdinalIgnoreCase) >= 0;
                }

                private static readonly string[] timestampOperators = SortOperators(
                    new[]
                    {
                        "eq",
                        "ne",
                        "le",
                        "ge",
                        "lt",
                        "gt",
                        "empty",
                        "willOccurInLessThan",
                        "willOccurInMoreThan",
                        "willOccurIn",
                        "occurredLessThan",
                        "occurredMoreThan",
                        "occurredAgo",
                    });

                /// <summary>
                /// Matches the timestamp list except that "expired" replaces "empty".
                /// </summary>
                private static readonly string[] accountExpiresOperators = SortOperators(
                    new[]
                    {
                        "eq",
                        "ne",
                        "le",
                        "ge",
                        "lt",
                        "gt",
                        "expired",
                        "willOccurInLessThan",
                        "willOccurInMoreThan",
                        "willOccurIn",
                        "occurredLessThan",
                        "occurredMoreThan",
                        "occurredAgo",
                    });

                private static readonly string[] dateTimeOperators = SortOperators(
                    new[]
                    {
                        "eq",
                        "ne",
                        "le",
                        "ge",
                        "lt",
                        "gt",
                        "empty",
                        "willOccurInLessThan",
                        "willOccurInMoreThan",
                        "willOccurIn",
                        "occurredLessThan",
                        "occurredMoreThan",
                        "occurredAgo",
                    });

                private static readonly string[] stringOperators = SortOperators(
                    new[]
                    {
                        "eq",
                        "ne",
                        "le",
                        "ge",
                        "lt",
                        "gt",
                        "startsWith",
                        "notStartsWith",
                        "endsWith",
                        "notEndsWith",
                        "contains",
                        "notContains",
                        "empty",
                    });

                private static readonly string[] numberOperators = SortOperators(
                    new[]
                    {
                        "eq",
                        "ne",
                        "le",
                        "ge",
                        "lt",
                        "gt",
                        "empty",
                    });

                private static readonly string[] defaultOperators = SortOperators(
                    new[]
                    {
                        "eq",
                        "ne",
                        "empty",
                    });

                /// <summary>
                /// Per-name overrides that limit these properties to equality and inequality,
                /// whatever their syntax. The keys ignore case and are checked for both virtual and
                /// schema property names.
                /// </summary>
                private static readonly Dictionary<string, string[]> specificPropsMap = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
                {
                    { "anr", SortOperators(new[] { "eq", "ne" }) },
                    { "adm-SearchAttrGroupType", SortOperators(new[] { "eq", "ne" }) },
                    { "adm-DirectoryType", SortOperators(new[] { "eq", "ne" }) },
                };
            }
        }

        /// <summary>
        /// Limits the schema to the class given to InitForObjectType. For classes where
        /// IsAdaxesObjectClass is true, properties and validation use the "Backend" schema queries
        /// instead of the directory ones.
        /// </summary>
        private class ObjectClassCriteriaSchemaImpl : CriteriaSchemaImpl
        {
            private readonly ObjectClass objectClass;

            public ObjectClassCriteriaSchemaImpl(PersistentObjects.IAdmServiceContext serviceContext, ObjectClass objectClass)
                : base(serviceContext)
            {
                this.objectClass = objectClass;
            }

            public override IReadOnlyList<CriteriaObjectType> GetObjectTypes()
            {
                return new[] { CreateObjectType(objectClass) };
            }

            /// <summary>
            /// Only the bound class resolves to a real object type; any other name, even one in the
            /// schema, becomes a placeholder with DirectoryType None.
            /// </summary>
            public override CriteriaObjectType GetObjectType(string name)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(name, objectClass.Name))
                {
                    return CreateObjectType(objectClass);
                }
                else
                {
                    return CreateUnknownObjectType(name);
                }
            }

            /// <summary>
            /// Proceeds only when exactly one type name equal to the bound class is requested.
            /// Otherwise it returns just the default property for that name; zero or several names
            /// give null, so the "name" attribute. Backend classes get no parameter or virtual
            /// properties.
            /// </summary>
            public override IReadOnlyList<CriteriaProperty> GetProperties(string[]? objectTypeNames)
            {
                string? name = null;
                if (objectTypeNames != null && objectTypeNames.Length == 1)
                {
                    name = objectTypeNames[0];
                }

                if (!StringComparer.OrdinalIgnoreCase.Equals(name, objectClass.Name))
                {
                    // The single element may be null when no default property resolves.
                    return new CriteriaProperty?[] { GetDefaultProperty(name) }!;
                }

                if (!objectClass.IsAdaxesObjectClass())
                {
                    return base.GetProperties(objectTypeNames);
                }

                var result = new List<CriteriaProperty>();
                AddBackendObjectClassProperties(result);
                var comparerAdapter = new CriteriaPropertyComparerAdapter(ServiceContext, new string[] { name! });
                result.Sort(new DirectoryPropertyComparer<CriteriaProperty>(comparerAdapter, result.ToArray()));
                return result.AsReadOnly();
            }

            /// <summary>
            /// An empty ItemObjectType is replaced by the bound class name in a new parameters
            /// object, so the caller's instance is left unchanged. Type-specific checks then run
            /// instead of all-types checks.
            /// </summary>
            public override IList<CriteriaItemValidationResult>? Validate(CriteriaItem item, CriteriaValidationParams parameters)
            {
                if (string.IsNullOrEmpty(parameters.ItemObjectType))
                {
                    parameters = new CriteriaValidationParams()
                    {
                        ContextDomains = parameters.ContextDomains,
                        ItemObjectType = objectClass.Name,
                        IgnoreValues = parameters.IgnoreValues
                    };
                }

                return base.Validate(item, parameters);
            }

            /// <summary>
            /// Only items on the bound backend class with a known schema attribute take the special
            /// path. There the attribute is rejected if ignored or absent from the backend schema;
            /// otherwise no operator or value checks run. Every other case goes through the base
            /// validation.
            /// </summary>
            protected override IList<CriteriaItemValidationResult> Validate(SimpleCriteriaItem item, CriteriaValidationParams parameters)
            {
                if (!StringComparer.OrdinalIgnoreCase.Equals(parameters.ItemObjectType, objectClass.Name))
                {
                    return base.Validate(item, parameters);
                }
                if (!objectClass.IsAdaxesObjectClass())
                {
                    return base.Validate(item, parameters);
                }
                if (string.IsNullOrEmpty(item.Property))
                {
                    return base.Validate(item, parameters);
                }

                AttributeType? attrType = ServiceContext.Schema.TryGetAttributeType(item.Property);
                if (attrType == null)
                {
                    return base.Validate(item, parameters);
                }

                List<CriteriaItemValidationResult>? results = null;

                if (IsIgnoredForBackendObjectClassAttribute(attrType) || !CanContainAttributeBackend(attrType))
                {
                    results = AddValidationResult(CreatePropertyValidationResult(attrType), results);
                    return results;
                }

                return Array.Empty<CriteriaItemValidationResult>();
            }

            /// <summary>
            /// LDAP-filter items on the bound backend class pass without the Azure AD check; all
            /// others use the base behaviour.
            /// </summary>
            protected override IList<CriteriaItemValidationResult> Validate(AdvancedCriteriaItem item, CriteriaValidationParams parameters)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(parameters.ItemObjectType, objectClass.Name) &&
                    objectClass.IsAdaxesObjectClass())
                {
                    return Array.Empty<CriteriaItemValidationResult>();
                }
                return base.Validate(item, parameters);
            }

            /// <summary>
            /// Adds the backend attributes of the bound class, plus "anr", minus the ignored names.
            /// No dedup set is kept, since one class is collected once.
            /// </summary>
            private void AddBackendObjectClassProperties(List<CriteriaProperty> container)
            {
                var attrs = ServiceContext.Schema.GetQueries("Backend").CollectAttributes(objectClass.Name, Directory.Schema.QueryAttributeOptions.GetEverything);
                if (!attrs.Contains("anr"))
                {
                    attrs.Add("anr");
                }

                var attrTypes = ServiceContext.Schema.GetAttributeTypes(attrs, true);
                foreach (var attrType in attrTypes)
                {
                    if (IsIgnoredForBackendObjectClassAttribute(attrType))
                    {
                        continue;
                    }
                    container.Add(CreateProperty(attrType));
                }
            }

            /// <summary>
            /// Combines the shared ignore list with the backend-specific one.
            /// </summary>
            private static bool IsIgnoredForBackendObjectClassAttribute(AttributeType attrType)
            {
                if (CriteriaSchemaImpl.AttributesToIgnore.Contains(attrType.Name))
                {
                    return true;
                }
                if (attributesIgnoredForBackendObjType.Contains(attrType.Name))
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// "anr" is accepted on every backend class, as in CanObjectTypeContainAttribute; other
            /// names are checked against the backend queries.
            /// </summary>
            private bool CanContainAttributeBackend(AttributeType attrType)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(attrType.Name, "anr"))
                {
                    return true;
                }
                return ServiceContext.Schema.GetQueries("Backend").IsInAttributes(objectClass.Name, attrType.Name, Directory.Schema.QueryAttributeOptions.GetEverything);
            }

            private CriteriaItemValidationResult CreatePropertyValidationResult(AttributeType attrType)
            {
                string format = LocalizationContext.Current.GetString(InjectableResourceId.SearchByPropertyNotSupportedObjType);
                string validationMessage = string.Format(
                    LocalizationContext.Current.CultureInfo,
                    format,
                    GetPropertyDisplayName(attrType, objectClass.Name),
                    objectClass.DisplayName);

                return new CriteriaItemValidationResult(validationMessage, CriteriaItemErrorSource.Property, null);
            }

            /// <summary>
            /// Unlike the base version, this ends with the attribute name when both the friendly
            /// name and the schema display name are empty, so it never returns an empty string.
            /// </summary>
            private string GetPropertyDisplayName(AttributeType attrType, string? objectClassName)
            {
                string? friendlyName = AttrFriendlyNamesCache.GetFriendlyName(attrType.Name, objectClassName, null);
                if (string.IsNullOrEmpty(friendlyName))
                {
                    friendlyName = attrType.DisplayName;
                }
                if (string.IsNullOrEmpty(friendlyName))
                {
                    friendlyName = attrType.Name;
                }
                return friendlyName;
            }

            /// <summary>
            /// Backend-specific exclusions: the calculated and custom attribute sets from
            /// AttributeNames, plus the names added explicitly below.
            /// </summary>
            private static HashSet<string> CreateAttributesIgnoredForBackendObjType()
            {
                var result = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                result.UnionWith(AttributeNames.AdaxesCalculatedAttributes);
                result.UnionWith(AttributeNames.AdaxesCustomAttributes);

                result.Add("adm-O365ObjectId");
                result.Add("adm-O365ExchangeObjectId");
                result.Add("adm-O365ExchangeRecipientType");
                result.Add("adm-O365ExchangeRecipientTypeDetails");
                result.Add("adm-O365LastKnownAssociatedTenantId");
                result.Add("adm-AssignmentRole");
                result.Add("adm-PermissionRole");
                result.Add("adm-MsExchEmailAddressPolicyEnabled");
                result.Add("adm-MsExchSendAs");
                result.Add("adm-BusinessUnitMembershipRules");
                result.Add("adm-ColumnSettings");
                result.Add("adm-ModificationLog");

                result.Add("adminDescription");
                result.Add("adminDisplayName");
                result.Add("cn");
                result.Add("distinguishedName");
                result.Add("isCriticalSystemObject");
                result.Add("showInAdvancedViewOnly");
                result.Add("showInAdvancedViewOnly");
                result.Add("uSNChanged");
                result.Add("uSNCreated");

                result.Add("createTimeStamp");
                result.Add("modifyTimeStamp");
                result.Add("objectGuid");
                result.Add("whenCreated");
                result.Add("whenChanged");

                result.Add("instanceType");
                result.Add("isDeleted");
                result.Add("isRecycled");
                result.Add("lastKnownParent");
                result.Add("masteredBy");
                result.Add("msDS-LastKnownRDN");
                result.Add("msDs-masteredBy");
                result.Add("objectVersion");
                result.Add("proxyAddresses");

                result.Add("Url");
                result.Add("wbemPath");
                result.Add("wWWHomePage");

                result.Add("systemFlags");

                return result;
            }

            private static readonly HashSet<string> attributesIgnoredForBackendObjType = CreateAttributesIgnoredForBackendObjType();
        }

        /// <summary>
        /// Caches the registered domains and the union of their directory types. Reads are
        /// serialized by a lock, and the list is reloaded only when GetLastKnownUsnChanged returns
        /// a new value, checked at most once per interval.
        /// </summary>
        private class ManagedDomainCache
        {
            /// <summary>
            /// Minimum time between two change checks against the service.
            /// </summary>
            private static readonly TimeSpan checkCacheInterval = TimeSpan.FromSeconds(30);

            private readonly PersistentObjects.IAdmServiceContext serviceContext;
            private CachedData cachedData;
            /// <summary>
            /// Set at construction and after each check, so the first re-check happens only once
            /// the interval has passed after the initial load.
            /// </summary>
            private DateTime lastCheckDate;

            public ManagedDomainCache(PersistentObjects.IAdmServiceContext serviceContext)
            {
                this.serviceContext = serviceContext;
                this.lastCheckDate = DateTime.Now;
                // The constructor loads the domains at once, so building an implementation, and
                // therefore Init, already calls the service.
                var managedDomainsOps = (PersistentObjects.IAdmManagedDomainsOps)this.serviceContext.GetServiceObject(PersistentObjects.ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_MANAGEDDOMAINSOPS);

                long lastUsnChanged = managedDomainsOps.GetLastKnownUsnChanged();
                var managedDomains = GetManagedDomains(managedDomainsOps);
                this.cachedData = new CachedData(lastUsnChanged, managedDomains);
            }

            public DirectoryTypes GetAllDirectoryTypes()
            {
                return GetCachedData().AllDirectoryTypes;
            }

            /// <summary>
            /// Null means every registered domain. Names are matched case-insensitively, unknown
            /// names add nothing, and an empty array gives None. Example: one on-premises name and
            /// one Azure AD name give both flags.
            /// </summary>
            public DirectoryTypes GetDomainDirectoryTypes(string[]? domainNames)
            {
                CachedData currCachedData = GetCachedData();
                if (domainNames == null)
                {
                    return currCachedData.AllDirectoryTypes;
                }

                DirectoryTypes result = DirectoryTypes.None;
                for (int i = 0; i < domainNames.Length; ++i)
                {
                    if (currCachedData.ManagedDomains.TryGetValue(domainNames[i], out var managedDomain))
                    {
                        result = (DirectoryTypes)((int)result | (int)managedDomain.DomainType);
                    }
                }
                return result;
            }

            /// <summary>
            /// Example: loaded at 0s, a call at 10s returns the cache without calling the service.
            /// A call at 35s asks for the change value; if it is unchanged the cache stays and the
            /// timer restarts, otherwise the domains are reloaded and replace the cache.
            /// </summary>
            private CachedData GetCachedData()
            {
                lock (this)
                {
                    DateTime now = DateTime.Now;
                    if (now.Subtract(lastCheckDate) < checkCacheInterval)
                    {
                        return cachedData;
                    }
                    lastCheckDate = now;

                    var managedDomainsOps = (PersistentObjects.IAdmManagedDomainsOps)serviceContext.GetServiceObject(PersistentObjects.ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_MANAGEDDOMAINSOPS);
                    long lastUsnChanged = managedDomainsOps.GetLastKnownUsnChanged();
                    if (lastUsnChanged == cachedData.LastUsnChanged)
                    {
                        return cachedData;
                    }

                    var managedDomains = GetManagedDomains(managedDomainsOps);
                    cachedData = new CachedData(lastUsnChanged, managedDomains);
                    return cachedData;
                }
            }

            /// <summary>
            /// Pings the newer interface first. If the ping throws, the older GetRegisteredDomains
            /// is used, so older service objects still work.
            /// </summary>
            private static PersistentObjects.IAdmManagedDomainInfo[] GetManagedDomains(PersistentObjects.IAdmManagedDomainsOps managedDomainsOps)
            {
                if (managedDomainsOps is PersistentObjects.IAdmManagedDomainsOps2 ops2)
                {
                    try
                    {
                        ops2.PingIAdmManagedDomainsOps2();
                    }
                    catch (Exception)
                    {
                        return managedDomainsOps.GetRegisteredDomains();
                    }

                    return ops2.GetRegisteredDomains(PersistentObjects.GetDomainInfoOptions.None);
                }
                else
                {
                    return managedDomainsOps.GetRegisteredDomains();
                }
            }

            /// <summary>
            /// Immutable snapshot of one domain load. Replacing the whole object keeps the domain
            /// map, the change value and the type union consistent with each other.
            /// </summary>
            private class CachedData
            {
                public long LastUsnChanged { get; }

                public Dictionary<string, PersistentObjects.IAdmManagedDomainInfo> ManagedDomains { get; }

                public DirectoryTypes AllDirectoryTypes { get; }

                public CachedData(long lastUsnChanged, IEnumerable<PersistentObjects.IAdmManagedDomainInfo> managedDomains)
                {
                    LastUsnChanged = lastUsnChanged;
                    ManagedDomains = new Dictionary<string, PersistentObjects.IAdmManagedDomainInfo>(StringComparer.OrdinalIgnoreCase);
                    AllDirectoryTypes = DirectoryTypes.None;
                    foreach (var managedDomain in managedDomains)
                    {
                        // When domain names differ only in case, the first one is kept, and only
                        // kept domains add their type to AllDirectoryTypes.
                        if (!ManagedDomains.ContainsKey(managedDomain.Name))
                        {
                            ManagedDomains.Add(managedDomain.Name, managedDomain);
                            AllDirectoryTypes = (DirectoryTypes)((int)AllDirectoryTypes | (int)managedDomain.DomainType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects what one simple-item validation has resolved: the property as a virtual
        /// definition or a schema attribute, the context directory types, and the item's object
        /// type (null for all types).
        /// </summary>
        private class CriteriaItemValidationContext
        {
            public SimpleCriteriaItem CriteriaItem { get; }

            public CriteriaVirtualPropertyDef? VirtualPropertyDef { get; set; }

            public AttributeType? AttributeType { get; set; }

            public DirectoryTypes DirectoryTypes { get; set; }

            public CriteriaObjectType? ItemObjectClass { get; set; }


            public CriteriaItemValidationContext(SimpleCriteriaItem criteriaItem)
            {
                this.CriteriaItem = criteriaItem;
            }
        }

        /// <summary>
        /// Supplies names, per-type display names and weights to the shared
        /// DirectoryPropertyComparer that sorts property lists.
        /// </summary>
        private class CriteriaPropertyComparerAdapter : IDirectoryPropertyComparerAdapter<CriteriaProperty>
        {
            private readonly string[] objectTypes;
            private readonly PersistentObjects.IAdmServiceContext context;

            public CriteriaPropertyComparerAdapter(PersistentObjects.IAdmServiceContext context, string[] objectTypes)
            {
                this.context = context;
                this.objectTypes = objectTypes;
            }

            public string GetName(CriteriaProperty property)
            {
                return property.Name;
            }

            public string GetDisplayName(CriteriaProperty property)
            {
                string displayName = property.GetDisplayName(objectTypes);
                return displayName;
            }

            /// <summary>
            /// Groups properties by weight: property-name parameters 5; virtual properties and
            /// normally visible attributes 10; other parameters and advanced-view attributes 20;
            /// names missing from the schema 30. The parameter check runs first, so a parameter
            /// sharing a virtual property's name gets a parameter weight.
            /// </summary>
            public int GetWeight(CriteriaProperty property)
            {
                if (property is ParameterCriteriaProperty parameterProperty)
                {
                    // The virtual properties based on a parameter
                    if (parameterProperty.ParameterType == ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_PROPERTYNAME)
                    {
                        return 5;
                    }
                    else
                    {
                        return 20;
                    }
                }
                else if (virtualProperties.ContainsKey(property.Name))
                {
                    // Virtual properties
                    return 10;
                }
                else
                {
                    AttributeType? attrType = context.Schema.TryGetAttributeType(property.Name);
                    if (attrType == null)
                    {
                        return 30;
                    }
                    else if (attrType.ShowInAdvancedViewOnly)
                    {
                        return 20;
                    }
                    else
                    {
                        return 10;
                    }
                }
            }

        }
    }
}
