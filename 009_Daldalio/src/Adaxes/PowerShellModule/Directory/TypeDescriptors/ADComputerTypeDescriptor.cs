/*
 * Describes the computer entity type for the PowerShell module. It extends the account
 * descriptor's property table with computer attributes and maps the same names to directory
 * attributes for search criteria. It also supplies the object class, LDAP fetch filter, entity
 * factory and sAMAccountName resolver used for computers. The lazy getters inherited from
 * ADEntityTypeDescriptor call AddProperties, AddCriteriaItemAdjustments and CreateObjectFactory
 * and cache the first result. Each override therefore lets the base fill the container first and
 * then adds or replaces entries by name.
 */
namespace Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors
{
    using System;
    using System.Collections.Generic;
    using Daldalio.Adaxes.PowerShellModule.Directory;
    using Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers;
    using Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors;

    /// <summary>
    /// The AD computer property descriptors container.
    /// </summary>
    internal class ADComputerTypeDescriptor : ADAccountTypeDescriptor
    {
        /// <inheritdoc/>
        public override Type ADEntityType
        {
            get
            {
                // CreateADEntityTypeMethodNames calls GetMethods on this type, so the public
                // method names of ADComputer become names that an ADEntity real name cannot take.
                return typeof(ADComputer);
            }
        }

        /// <summary>
        /// Adds property descriptors to the the specified container.
        /// </summary>
        /// <param name="container">Dictionary with the container.</param>
        protected override void AddProperties(IDictionary<string, ADPropertyDescriptor> container)
        {
            // The base call must come first. Entries below are stored through the indexer into a
            // case-insensitive dictionary, so a name the base already defined is replaced rather
            // than raising a duplicate-key exception.
            base.AddProperties(container);

            // SamAccountName uses a computer-specific processor instead of
            // StringPropertyValueProcessor. Because it has LoadByDefault,
            // ConvertToDirectoryProperties requests its attributes even when the caller names no
            // properties.
            var samAccountName = new ADPropertyDescriptor(
                propertyName: "SamAccountName",
                propertyType: typeof(string),
                valueProcessor: new ComputerSamAccountNamePropertyValueProcessor(),
                flags: ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[samAccountName.PropertyName] = samAccountName;

            var dnsHostName = new ADPropertyDescriptor(
                propertyName: "DNSHostName",
                propertyType: typeof(string),
                valueProcessor: new StringPropertyValueProcessor("dnsHostName"),
                flags: ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[dnsHostName.PropertyName] = dnsHostName;

            // IPv4Address and IPv6Address carry only HasGetter, so they are read-only and not
            // loaded by default. Both use IPAddressPropertyValueProcessor and differ only in the
            // name and IPVersion arguments.
            var ipv4Address = new ADPropertyDescriptor(
                propertyName: "IPv4Address",
                propertyType: typeof(string),
                valueProcessor: new IPAddressPropertyValueProcessor(
                    "IPv4Address",
                    IPAddressPropertyValueProcessor.IPVersion.IPv4),
                flags: ADPropertyFlags.HasGetter);
            container[ipv4Address.PropertyName] = ipv4Address;

            var ipv6Address = new ADPropertyDescriptor(
                propertyName: "IPv6Address",
                propertyType: typeof(string),
                valueProcessor: new IPAddressPropertyValueProcessor(
                    "IPv6Address",
                    IPAddressPropertyValueProcessor.IPVersion.IPv6),
                flags: ADPropertyFlags.HasGetter);
            container[ipv6Address.PropertyName] = ipv6Address;

            // Location and the properties after it lack LoadByDefault, so
            // ConvertToDirectoryProperties adds their attributes only when the caller names them
            // or passes "*". For example, a request for {"Location"} yields the default-loaded
            // attributes, the attributes Location's processor reports, and "adm-DirectoryType".
            var location = new ADPropertyDescriptor(
                propertyName: "Location",
                propertyType: typeof(string),
                valueProcessor: new StringPropertyValueProcessor("location"),
                flags: ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[location.PropertyName] = location;

            // ManagedBy, ManagedByList and Owners are DN-valued. Each processor gets the
            // ADPrincipal descriptor from the shared static cache, so building this table can
            // create and cache that descriptor first. The result is cast to
            // ADObjectTypeDescriptor, the type the processor constructor takes.
            var managedBy = new ADPropertyDescriptor(
                propertyName: "ManagedBy",
                propertyType: typeof(string),
                valueProcessor: new DNPropertyValueProcessor("managedBy", (ADObjectTypeDescriptor)ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADPrincipal))),
                flags: ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[managedBy.PropertyName] = managedBy;

            var managedByList = new ADPropertyDescriptor(
                propertyName: "ManagedByList",
                propertyType: typeof(string),
                valueProcessor: new DNPropertyValueProcessor("adm-ManagedByList", (ADObjectTypeDescriptor)ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADPrincipal))),
                flags: ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[managedByList.PropertyName] = managedByList;

            var operatingSystem = new ADPropertyDescriptor(
                propertyName: "OperatingSystem",
                propertyType: typeof(string),
                valueProcessor: new StringPropertyValueProcessor("operatingSystem"),
                flags: ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[operatingSystem.PropertyName] = operatingSystem;

            var operatingSystemHotfix = new ADPropertyDescriptor(
                propertyName: "OperatingSystemHotfix",
                propertyType: typeof(string),
                valueProcessor: new StringPropertyValueProcessor("operatingSystemHotfix"),
                flags: ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[operatingSystemHotfix.PropertyName] = operatingSystemHotfix;

            var operatingSystemServicePack = new ADPropertyDescriptor(
                propertyName: "OperatingSystemServicePack",
                propertyType: typeof(string),
                valueProcessor: new StringPropertyValueProcessor("operatingSystemServicePack"),
                flags: ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[operatingSystemServicePack.PropertyName] = operatingSystemServicePack;

            var operatingSystemVersion = new ADPropertyDescriptor(
                propertyName: "OperatingSystemVersion",
                propertyType: typeof(string),
                valueProcessor: new StringPropertyValueProcessor("operatingSystemVersion"),
                flags: ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[operatingSystemVersion.PropertyName] = operatingSystemVersion;

            var owners = new ADPropertyDescriptor(
                propertyName: "Owners",
                propertyType: typeof(string),
                valueProcessor: new DNPropertyValueProcessor("adm-Owners", (ADObjectTypeDescriptor)ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADPrincipal))),
                flags: ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
            container[owners.PropertyName] = owners;
        }

        /// <inheritdoc/>
        protected override ADEntityFactory CreateObjectFactory()
        {
            // ObjectFactory calls this lazily and keeps the first instance it stores. This
            // descriptor is passed on to the ADAccountFactory constructor.
            return new ADComputerFactory(this);
        }

        /// <inheritdoc/>
        protected override void AddCriteriaItemAdjustments(IDictionary<string, BaseSimpleCriteriaItemAdjustment> container)
        {
            // Keys match the property names above, and the dictionary ignores case, so a criterion
            // on "dnshostname" maps to the dnsHostName attribute. This method adds no entry for
            // IPv4Address or IPv6Address.
            base.AddCriteriaItemAdjustments(container);

            container["SamAccountName"] =
                new SimpleCriteriaItemAdjustment("sAMAccountName");
            container["DNSHostName"] =
                new SimpleCriteriaItemAdjustment("dnsHostName");
            container["Location"] =
                new SimpleCriteriaItemAdjustment("location");
            container["ManagedBy"] =
                new SimpleCriteriaItemAdjustment("managedBy");
            container["ManagedByList"] =
                new SimpleCriteriaItemAdjustment("adm-ManagedByList");
            container["OperatingSystem"] =
                new SimpleCriteriaItemAdjustment("operatingSystem");
            container["OperatingSystemHotfix"] =
                new SimpleCriteriaItemAdjustment("operatingSystemHotfix");
            container["OperatingSystemServicePack"] =
                new SimpleCriteriaItemAdjustment("operatingSystemServicePack");
            container["OperatingSystemVersion"] =
                new SimpleCriteriaItemAdjustment("operatingSystemVersion");
            container["Owners"] =
                    new SimpleCriteriaItemAdjustment("adm-Owners");
        }

        /// <inheritdoc />
        public override string StructuralObjectClass
        {
            get
            {
                // FetchObjectTypes below wraps this value in a one-item list.
                return "computer";
            }
        }

        /// <inheritdoc />
        public override List<string> FetchObjectTypes
        {
            get
            {
                // A new list is built on each call, so a caller that changes it does not affect
                // later calls.
                return new List<string> { this.StructuralObjectClass };
            }
        }

        /// <inheritdoc />
        public override string FetchObjectLdapFilter
        {
            get
            {
                // Replaces the base null, so fetches of this type filter on objectCategory with
                // the value computer.
                return Ldap.FilterBuilder.Create("objectCategory", "computer");
            }
        }

        /// <summary>
        /// Create the <see cref="SamAccountNameIdentityResolver"/> object.
        /// </summary>
        /// <returns>An instance of <see cref="SamAccountNameIdentityResolver"/>.</returns>
        protected override SamAccountNameIdentityResolver CreateSamAccountNameIdentityResolver()
        {
            // Supplies ComputerAccountNameResolver in place of the base resolver. Its declared
            // return type stays SamAccountNameIdentityResolver, so callers of this hook are
            // unaffected.
            return new ComputerAccountNameResolver();
        }

        /// <summary>
        /// Factory that creates <see cref="ADComputer"/>.
        /// </summary>
        private class ADComputerFactory : ADAccountFactory
        {
            /// <inheritdoc />
            public ADComputerFactory(ADObjectTypeDescriptor typeDescriptor)
                : base(typeDescriptor)
            {
            }

            /// <inheritdoc />
            public override ADEntity CreateInstance(Adsi.AdsPath adsPath)
            {
                // Each call wraps the given AdsPath in a new ADComputer.
                return new ADComputer(adsPath);
            }

            /// <inheritdoc />
            protected override void AddAppropriateObjectTypes(HashSet<string> container)
            {
                // Adds only "computer" and does not call the base method, so this override
                // contributes no object types other than computer.
                container.Add("computer");
            }
        }
    }
}
