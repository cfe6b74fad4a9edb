namespace Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Reflection;
    using System.Threading;
    using Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers;
    using Daldalio.Adaxes.PowerShellModule.Resources;

    /// <summary>
    /// Provides information about specific type of ADObject.
    /// </summary>
    internal class ADEntityTypeDescriptor
    {
        /// <summary>
        /// Map of descriptors.
        /// </summary>
        private static readonly Dictionary<Type, ADEntityTypeDescriptor> descriptorsMap =
            new Dictionary<Type, ADEntityTypeDescriptor>();

        /// <summary>
        /// Identity resolvers for this object type.
        /// </summary>
        private ReadOnlyCollection<IdentityResolver> identityResolvers;

        /// <summary>
        /// Dictionary of property descriptors for this object type.
        /// </summary>
        private Dictionary<string, ADPropertyDescriptor> properties;

        /// <summary>
        /// Factory that creates instances of the respective ADObject.
        /// </summary>
        private ADEntityFactory objectFactory;

        /// <summary>
        /// Names for <see cref="ADEntity"/> type methods which can't be used as
        /// a real name for <see cref="ADEntity"/>.
        /// </summary>
        private HashSet<string> adEntityTypeMethodNames;

        /// <summary>
        /// Collection of item adjustments.
        /// </summary>
        private IDictionary<string, BaseSimpleCriteriaItemAdjustment> criteriaItemAdjustment;

        /// <summary>
        /// Gets the <see cref="ADEntityTypeDescriptor"/> for ADObject.
        /// </summary>
        public static ADEntityTypeDescriptor ADObjectTypeDescriptor
        {
            get
            {
                // Each read goes through the locked map lookup; nothing is cached in this
                // property.
                return GetTypeDescriptor(typeof(ADObject));
            }
        }

        /// <summary>
        /// Gets the <see cref="ADEntityTypeDescriptor"/> for <see cref="ADRootDse"/>.
        /// </summary>
        public static ADEntityTypeDescriptor ADRootDseTypeDescritpor
        {
            get
            {
                return GetTypeDescriptor(typeof(ADRootDse));
            }
        }

        /// <summary>
        /// Gets a collection of <see cref="IdentityResolver"/> for this object type.
        /// </summary>
        public ReadOnlyCollection<IdentityResolver> IdentityResolvers
        {
            get
            {
                // This lazy build is lock-free: two threads may both build lists, CompareExchange
                // keeps the first one stored, and every caller returns that stored instance.
                if (identityResolvers == null)
                {
                    var resolvers = new List<IdentityResolver>();
                    AddIdentityResolvers(resolvers);
                    Interlocked.CompareExchange(ref identityResolvers, resolvers.AsReadOnly(), null);
                }

                return identityResolvers;
            }
        }

        /// <summary>
        /// Gets the LDAP filter that will be used to fetch AD objects of
        /// this type with <see cref="DirectoryManager.FetchAll"/>.
        /// </summary>
        public virtual string FetchObjectLdapFilter
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets an ObjectClass attribute values that should be used to fetch AD
        /// objects of this type with <see cref="DirectoryManager.FetchAll"/>.
        /// </summary>
        public virtual List<string> FetchObjectTypes
        {
            get
            {
                return new List<string> { this.StructuralObjectClass };
            }
        }

        /// <summary>
        /// Gets the factory which can be used to create instances of the respective
        /// <see cref="ADEntity"/>.
        /// </summary>
        public ADEntityFactory ObjectFactory
        {
            get
            {
                if (this.objectFactory == null)
                {
                    // The factory may be created more than once under a race, but only one is
                    // published; CreateObjectFactory must therefore have no side effects that rely
                    // on running once.
                    var factory = CreateObjectFactory();
                    Interlocked.CompareExchange(ref this.objectFactory, factory, null);
                }

                return this.objectFactory;
            }
        }

        /// <summary>
        /// Gets the mapping of properties this AD object type provides.
        /// </summary>
        public IDictionary<string, ADPropertyDescriptor> Properties
        {
            get
            {
                if (this.properties == null)
                {
                    // Property names are compared case-insensitively, so "dnshostname" finds
                    // DNSHostName.
                    var properties = new Dictionary<string, ADPropertyDescriptor>(
                        StringComparer.OrdinalIgnoreCase);
                    // AddProperties may call GetTypeDescriptor for other types; if that reaches
                    // this same instance, it recurses into this getter while the field is still
                    // null.
                    AddProperties(properties);

                    Interlocked.CompareExchange(
                        ref this.properties,
                        properties,
                        null);
                }

                return this.properties;
            }
        }

        /// <summary>
        /// Gets a string representing the value of the structural ObjectClass attribute
        /// for the respective AD object type.
        /// </summary>
        public virtual string StructuralObjectClass
        {
            get
            {
                return "top";
            }
        }

        /// <summary>
        /// Gets a <see cref="HashSet{T}"/> of unavailable names for <see cref="ADEntity"/> real
        /// names.
        /// </summary>
        public HashSet<string> ADEntityTypeMethodNames
        {
            get
            {
                if (this.adEntityTypeMethodNames == null)
                {
                    var methodNames = this.CreateADEntityTypeMethodNames();
                    // The set is built by reflection over the public methods of ADEntityType, and
                    // the first set built wins under concurrency.
                    Interlocked.CompareExchange(
                        ref this.adEntityTypeMethodNames,
                        methodNames,
                        null);
                }

                return this.adEntityTypeMethodNames;
            }
        }

        /// <summary>
        /// Gets a <see cref="Type"/> of an actual subclass of <see cref="ADEntity"/> that
        /// corresponds to an entity type which this instance of
        /// <see cref="ADEntityTypeDescriptor"/> can be created for.
        /// </summary>
        public virtual Type ADEntityType
        {
            get
            {
                return typeof(ADEntity);
            }
        }

        /// <summary>
        /// Gets a collection of adjustments for criteria items.
        /// </summary>
        public IDictionary<string, BaseSimpleCriteriaItemAdjustment> CriteriaItemAdjustments
        {
            get
            {
                if (this.criteriaItemAdjustment == null)
                {
                    var localValue = new Dictionary<string, BaseSimpleCriteriaItemAdjustment>(
                        StringComparer.OrdinalIgnoreCase);
                    this.AddCriteriaItemAdjustments(localValue);

                    Interlocked.CompareExchange(
                        ref this.criteriaItemAdjustment,
                        localValue,
                        null);
                }

                return this.criteriaItemAdjustment;
            }
        }

        /// <summary>
        /// Creates a list of Active Directory properties (as passed to the
        /// cached providers) based on the given list of property names.
        /// </summary>
        /// <param name="propertyNames">
        /// List of property names that should be included in the properties list.
        /// If it also contains <c>*</c>, the list will include all known properties,
        /// otherwise only the properties that are loaded by default are added
        /// besides the listed ones.
        /// </param>
        /// <returns>Array of active directory properties' names.</returns>
        public string[] ConvertToDirectoryProperties(ICollection<string> propertyNames)
        {
            // A "*" entry switches every known property on; a null collection yields only the
            // defaults plus the extra attribute added at the end.
            bool isAll = propertyNames != null && propertyNames.Contains("*");
            HashSet<string> retval = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var iterator in Properties)
            {
                // The non-short-circuit | is used on two bools, which gives the same result as ||.
                if (iterator.Value.LoadByDefault | isAll)
                {
                    foreach (var attrName in iterator.Value.ValueProcessor.DirectoryAttributes)
                        retval.Add(attrName);
                }
            }
            // Requested names add their attributes even when they are not loaded by default; the
            // HashSet collapses duplicates without regard to case.
            if (propertyNames != null)
            {
                foreach (var propertyNameIterator in propertyNames)
                {
                    ADPropertyDescriptor propDescriptor;
                    if (Properties.TryGetValue(propertyNameIterator, out propDescriptor))
                    {
                        foreach (var attrName in propDescriptor.ValueProcessor.DirectoryAttributes)
                            retval.Add(attrName);
                    }
                    else
                    {
                        // cannot resolve property, just add it as is, it may
                        // point to direct AD attribute
                        retval.Add(propertyNameIterator);
                    }
                }
            }
            // adm-DirectoryType is always requested, whatever names were passed.
            retval.Add("adm-DirectoryType");

            var result = new string[retval.Count];
            retval.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// Gets the ADEntityType descriptor for the specified type.
        /// </summary>
        /// <param name="type">Type to get descriptor for.</param>
        /// <exception cref="System.ArgumentException">
        /// The descriptor container for the specified type does not exist
        /// (<see cref="TypeDescriptorAttribute"/> attribute is not applied to that type).
        /// </exception>
        /// <returns>ADEntityType descriptor for the specified type.</returns>
        public static ADEntityTypeDescriptor GetTypeDescriptor(Type type)
        {
            ADEntityTypeDescriptor descriptor;
            // The lock is not held while the descriptor is created, so a nested GetTypeDescriptor
            // from constructors cannot deadlock on this lock.
            lock (descriptorsMap)
            {
                if (descriptorsMap.TryGetValue(type, out descriptor))
                    return descriptor;
            }

            // Only attributes declared directly on the type are read (inherit is false); a
            // subclass without its own TypeDescriptorAttribute throws.
            object[] attributes = type.GetCustomAttributes(typeof(TypeDescriptorAttribute), false);
            if (attributes == null || attributes.Length == 0)
            {
                throw new ArgumentException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.ErrorAttributeNotAppliedToTypeTemplate,
                        typeof(TypeDescriptorAttribute).FullName,
                        type.FullName),
                    "type");
            }
            // If more than one attribute is present, only the first is used.
            var typeDescriptorAttribute = (TypeDescriptorAttribute)attributes[0];
            // The descriptor type needs a public parameterless constructor for Activator to create
            // it.
            descriptor = (ADEntityTypeDescriptor)Activator.CreateInstance(typeDescriptorAttribute.DescriptorType);

            // Under a race, two instances can be created; the first one added is kept in the map,
            // but the one returned here is this thread's own instance and may not be the stored
            // one.
            lock (descriptorsMap)
            {
                // GetTypeDescriptor() may recursively be called multiple time from
                // some CreateObjectFactory or AddProperties, so we could have already
                // succeeded to initialize a new instance of the descriptor to that time
                if (!descriptorsMap.ContainsKey(type))
                    descriptorsMap.Add(type, descriptor);
            }

            return descriptor;
        }

        /// <summary>
        /// Tries to get the property descriptor with the specified name.
        /// If no property with such name is defined for this object type, the
        /// method still succeeds as it checks if the <paramref name="propertyName"/>
        /// can be a direct ADSI property name.
        /// </summary>
        /// <param name="propertyName">
        /// Property name to obtain descriptor for.</param>
        /// <returns>
        /// A <see cref="ADPropertyDescriptor"/> that can be used to retrieve
        /// that property value and return it as a user-defined object.
        /// </returns>
        public ADPropertyDescriptor GetPropertyDescriptor(string propertyName)
        {
            ADPropertyDescriptor descriptor;
            // Unknown names never fail here; they fall back to a descriptor for an unknown
            // property.
            if (!Properties.TryGetValue(propertyName, out descriptor))
            {
                descriptor = ADPropertyDescriptor.GetDescriptorForUnknownProperty(propertyName);
            }

            return descriptor;
        }

        /// <summary>
        /// Adds identity resolvers for this object type to the container.
        /// </summary>
        /// <param name="container">Container to add identity resolvers to.</param>
        protected virtual void AddIdentityResolvers(IList<IdentityResolver> container)
        {
        }

        /// <summary>
        /// Adds property descriptors to the the specified container.
        /// </summary>
        /// <param name="container">Dictionary with the container.</param>
        protected virtual void AddProperties(IDictionary<string, ADPropertyDescriptor> container)
        {
        }

        /// <summary>
        /// Creates a <see cref="ADEntityFactory"/> that will be used to
        /// instantiate AD object instances of this type.
        /// </summary>
        /// <returns>
        /// A new instance of <see cref="ADEntityFactory"/>.
        /// </returns>
        protected virtual ADEntityFactory CreateObjectFactory()
        {
            return new ADEntityFactory(this);
        }

        /// <summary>
        /// Adds custom criteria item adjustments to the the specified container.
        /// </summary>
        /// <param name="container">Dictionary with the container.</param>
        protected virtual void AddCriteriaItemAdjustments(IDictionary<string, BaseSimpleCriteriaItemAdjustment> container)
        {
        }

        /// <summary>
        /// Gets a <see cref="HashSet{T}"/> of the names of the <see cref="MethodInfo"/> objects
        /// specifying the methods of <see cref="ADEntity"/> subclass and type
        /// corresponding to this <see cref="ADEntityTypeDescriptor"/>.
        /// </summary>
        private HashSet<string> CreateADEntityTypeMethodNames()
        {
            // Only public methods are listed, including inherited ones, and names are stored
            // without case, so overloads collapse into one entry.
            var methodInfos = ADEntityType.GetMethods();
            var methodNames =
                new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var methodInfo in methodInfos)
            {
                methodNames.Add(methodInfo.Name);
            }

            return methodNames;
        }
    }
}
