/*
 * Describes the group entity type. It adds group-specific properties to those inherited from the
 * principal descriptor and maps them to directory attributes for search criteria. It also supplies
 * the structural class "group", an objectCategory-based fetch filter and a factory that builds
 * ADGroup instances. The base class's lazy getters call these overrides and cache the first
 * result, so each override lets the base fill the container before adding or replacing entries by
 * name.
 */
namespace Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors
{
    using System;
    using System.Collections.Generic;
    using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
    using Daldalio.Adaxes.PowerShellModule.Directory;
    using Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors;

    /// <summary>
    /// The AD group property descriptors container.
    /// </summary>
    internal class ADGroupTypeDescriptor : ADPrincipalTypeDescriptor
    {
        /// <inheritdoc />
        public override string FetchObjectLdapFilter
        {
            get
            {
                // Replaces the base null, so fetches of this type filter on objectCategory with
                // the value group.
                return Ldap.FilterBuilder.Create("objectCategory", "group");
            }
        }

        /// <inheritdoc />
        public override List<string> FetchObjectTypes
        {
            get
            {
                // A new list is built on each call, so changes made by one caller do not reach
                // later calls.
                return new List<string> { this.StructuralObjectClass };
            }
        }

        /// <inheritdoc/>
        public override string StructuralObjectClass
        {
            get
            {
                return "group";
            }
        }

        /// <inheritdoc/>
        public override Type ADEntityType
        {
            get
            {
                // GetMethods on ADGroup feeds ADEntityTypeMethodNames, so ADGroup's public method
                // names cannot serve as entity real names.
                return typeof(ADGroup);
            }
        }

        /// <inheritdoc />
        protected override ADEntityFactory CreateObjectFactory()
        {
            // ObjectFactory calls this lazily and keeps the first factory it stores.
            return new ADGroupFactory(this);
        }

        /// <inheritdoc/>
        protected override void AddProperties(IDictionary<string, ADPropertyDescriptor> container)
        {
            // Base entries are added first. The indexer assignments below replace any inherited
            // entry with the same case-insensitive name.
            base.AddProperties(container);

            // GroupCategory and GroupScope are nullable enums that are loaded by default and
            // settable. AddCriteriaItemAdjustments maps both of them to the same
            // adm-SearchAttrGroupType attribute.
            var groupType = new ADPropertyDescriptor(
                "GroupCategory",
                typeof(ADGroupCategory?),
                new GroupCategoryPropertyValueProcessor(),
                ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[groupType.PropertyName] = groupType;

            var groupScope = new ADPropertyDescriptor(
                "GroupScope",
                typeof(ADGroupScope?),
                new GroupScopePropertyValueProcessor(),
                ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[groupScope.PropertyName] = groupScope;

            var managedBy = new ADPropertyDescriptor(
                "ManagedBy",
                typeof(string),
                new DNPropertyValueProcessor("managedBy", (ADObjectTypeDescriptor)ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADPrincipal))),
                ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[managedBy.PropertyName] = managedBy;

            // Members reads the member attribute as DNs resolved against the ADPrincipal
            // descriptor. Without LoadByDefault, ConvertToDirectoryProperties requests it only
            // when the caller names Members or passes "*".
            var memberList = new ADPropertyDescriptor(
                "Members",
                typeof(string),
                new DNPropertyValueProcessor("member", (ADObjectTypeDescriptor)ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADPrincipal))),
                ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[memberList.PropertyName] = memberList;

            var managedByList = new ADPropertyDescriptor(
                "ManagedByList",
                typeof(string),
                new DNPropertyValueProcessor("adm-ManagedByList", (ADObjectTypeDescriptor)ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADPrincipal))),
                ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[managedByList.PropertyName] = managedByList;

            var owners = new ADPropertyDescriptor(
                "Owners",
                typeof(string),
                new DNPropertyValueProcessor("adm-Owners", (ADObjectTypeDescriptor)ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADPrincipal))),
                ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[owners.PropertyName] = owners;

            // Email, EmailProxyAddresses and MailNickname have HasGetter but no HasSetter, so they
            // are read-only yet still requested by default.
            var email = new ADPropertyDescriptor(
                "Email",
                typeof(string),
                new StringPropertyValueProcessor("mail"),
                ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter);
            container[email.PropertyName] = email;

            var emailProxyAddresses = new ADPropertyDescriptor(
                "EmailProxyAddresses",
                typeof(string),
                new StringPropertyValueProcessor("proxyAddresses"),
                ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter);
            container[emailProxyAddresses.PropertyName] = emailProxyAddresses;

            var mailNickname = new ADPropertyDescriptor(
                "MailNickname",
                typeof(string),
                new StringPropertyValueProcessor("mailNickname"),
                ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter);
            container[mailNickname.PropertyName] = mailNickname;

            // Visibility is declared as GroupVisibility, while its processor is
            // Int32PropertyValueProcessor over the visibility attribute.
            var visibility = new ADPropertyDescriptor(
                "Visibility",
                typeof(GroupVisibility),
                new Int32PropertyValueProcessor("visibility"),
                ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter);
            container[visibility.PropertyName] = visibility;

            // This property is read-only and loaded by default, and its value comes from
            // allowExternalSenders through BooleanInverterPropertyValueProcessor. The matching
            // criteria entry uses BooleanInvariantSimpleCriteriaItemAdjustment on the same
            // attribute.
            var requireSenderAuthenticationEnabled = new ADPropertyDescriptor(
                "RequireSenderAuthenticationEnabled",
                typeof(string),
                new BooleanInverterPropertyValueProcessor("allowExternalSenders"),
                ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter);
            container[requireSenderAuthenticationEnabled.PropertyName] = requireSenderAuthenticationEnabled;
        }

        /// <inheritdoc/>
        protected override void AddCriteriaItemAdjustments(IDictionary<string, BaseSimpleCriteriaItemAdjustment> container)
        {
            base.AddCriteriaItemAdjustments(container);

            // GroupCategory and GroupScope both target adm-SearchAttrGroupType. GroupScope goes
            // through GroupScopeCriteriaItemAdjustment, while GroupCategory uses the plain
            // adjustment.
            container["GroupCategory"] =
                new SimpleCriteriaItemAdjustment("adm-SearchAttrGroupType");
            container["GroupScope"] =
                new GroupScopeCriteriaItemAdjustment("adm-SearchAttrGroupType");
            container["ManagedBy"] =
                new SimpleCriteriaItemAdjustment("managedBy");
            container["Members"] =
                new SimpleCriteriaItemAdjustment("member");
            container["ManagedByList"] =
                new SimpleCriteriaItemAdjustment("adm-ManagedByList");
            container["Owners"] =
                new SimpleCriteriaItemAdjustment("adm-Owners");
            container["Email"] =
                new SimpleCriteriaItemAdjustment("mail");
            container["EmailProxyAddresses"] =
                new SimpleCriteriaItemAdjustment("proxyAddresses");
            container["MailNickname"] =
                new SimpleCriteriaItemAdjustment("mailNickname");
            container["Visibility"] =
                new SimpleCriteriaItemAdjustment("visibility");
            container["RequireSenderAuthenticationEnabled"] =
                new BooleanInvariantSimpleCriteriaItemAdjustment("allowExternalSenders");
        }

        /// <summary>
        /// CreateObjectFactory returns this nested factory. It derives from ADPrincipalFactory and
        /// passes the descriptor on to it.
        /// </summary>
        private class ADGroupFactory : ADPrincipalFactory
        {
            public ADGroupFactory(ADObjectTypeDescriptor typeDescriptor)
                : base(typeDescriptor)
            {
            }

            public override ADEntity CreateInstance(Adsi.AdsPath adsPath)
            {
                // Each call wraps the given AdsPath in a new ADGroup.
                return new ADGroup(adsPath);
            }

            protected override void AddAppropriateObjectTypes(HashSet<string> container)
            {
                // Adds only "group" and does not call the base method, so this override
                // contributes no other object types.
                container.Add("group");
            }
        }
    }
}
