/*
 * Provides the shared behaviour of provider items: listing child names or child objects and
 * writing one item to the PowerShell pipeline, while subclasses supply the path, the item object
 * and the child sequence through the abstract members. GetChildNames, GetChildItems and
 * HasChildItems all enumerate GetChildItemsImpl, so a lazy child sequence does its work only
 * inside those loops. WriteItemObject reads the provider's path format once and uses it both for
 * the CanonicalName property and for the path it writes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Net;
using System.Security.AccessControl;

namespace Daldalio.Adaxes.PowerShellModule.Provider
{
    /// <summary>
    /// Base for every item the provider exposes; holds the provider callbacks and the credential
    /// used to reach the directory.
    /// </summary>
    internal abstract class ProviderItem : IProviderItem
    {
        private readonly NetworkCredential credential;
        private readonly IPowerShellProvider provider;

        /// <summary>
        /// Suffixes appended to the item object's full type name to form an extra type name;
        /// WriteItemObject picks one by path format.
        /// </summary>
        private const string canonicalFormatPropertySet = "#canonicalDefaultPropertySet";
        private const string dnFormatPropertySet = "#dnDefaultPropertySet";

        protected ProviderItem(IPowerShellProvider provider, NetworkCredential credential)
        {
            this.provider = provider;
            this.credential = credential;
        }

        /// <summary>
        /// Every item counts as a container unless a subclass overrides this; the value is passed
        /// to the provider with each written item.
        /// </summary>
        public virtual bool IsContainer
        {
            get { return true; }
        }

        /// <summary>
        /// Reads at most one child, then disposes the enumerator, which closes the underlying
        /// search.
        /// </summary>
        public virtual bool HasChildItems()
        {
            // No filter, include, exclude or parameters are passed and recursion is off, so the
            // check looks at unfiltered direct children.
            using (IEnumerator<ProviderItem> enumerator = this.GetChildItemsImpl(false, null, null, null, null).GetEnumerator())
            {
                return enumerator.MoveNext();
            }
        }

        public void GetChildNames(ReturnContainers returnContainers, string filter,
            Collection<string> include, Collection<string> exclude, GetChildrenParameters parameters)
        {
            // Stopping is checked after the write, so one item is still written after a stop is
            // requested.
            foreach (ProviderItem item in this.GetChildItemsImpl(false, filter, include, exclude, parameters))
            {
                // The path is formatted in the provider's current format and the child name is
                // taken from that text, so both follow the same format.
                string path = item.Path.ToString(this.Provider.PathFormat);
                string name = this.Provider.GetChildName(path);
                this.Provider.WriteItemObject(name, path, item.IsContainer);
                if (this.Provider.Stopping)
                {
                    break;
                }
            }
        }

        public void GetChildItems(bool recurse, string filter,
            Collection<string> include, Collection<string> exclude, GetChildrenParameters parameters)
        {
            foreach (ProviderItem item in
                this.GetChildItemsImpl(recurse, filter, include, exclude, parameters))
            {
                // Stopping is checked here before each write, unlike GetChildNames, so nothing
                // more is written once a stop is requested.
                if (this.Provider.Stopping)
                {
                    break;
                }

                // The default display type name is added only when no explicit property list was
                // requested.
                item.WriteItemObject(parameters == null ||
                    parameters.Properties == null ||
                    parameters.Properties.Length == 0);
            }
        }

        public abstract void Remove(bool recurse);

        public abstract void Rename(string newName);

        public abstract void CreateChildItem(string name, string itemType, Hashtable properties);

        public abstract void Move(ProviderPath destinationPath);

        public abstract void GetProperty(Collection<string> propertiesToFetch);

        public abstract void SetProperty(PSObject propertyValue, Hashtable addPropertyValue,
            Hashtable removePropertyValue, Hashtable replacePropertyValue);

        public abstract void ClearProperty(Collection<string> propertiesToClear);

        public abstract void GetSecurityDescriptor(AccessControlSections includeSections);

        public abstract void SetSecurityDescriptor(ObjectSecurity securityDescriptor);

        public void WriteItemObject(bool addTypeSuffix)
        {
            object item = this.GetItemObject();
            PSObject psItem = new PSObject(item);
            PathFormat format = this.Provider.PathFormat;
            ProviderPath path = this.Path;

            // In canonical format each item gets a CanonicalName note property, which is null for
            // paths that have no object DN.
            if (format == PathFormat.Canonical)
            {
                string canonicalName = null;
                if (path.ObjectDN != null)
                {
                    canonicalName = CanonicalProviderPathParser.BuildCanonicalName(path.ObjectDN);
                }

                psItem.Properties.Add(new PSNoteProperty("CanonicalName", canonicalName));

                if (addTypeSuffix)
                {
                    // The added type name is the item object's full type name followed by the
                    // suffix, for example the type name plus "#canonicalDefaultPropertySet".
                    psItem.TypeNames.Add(item.GetType() + canonicalFormatPropertySet);
                }
            }
            else if (addTypeSuffix)
            {
                psItem.TypeNames.Add(item.GetType() + dnFormatPropertySet);
            }

            // The path text uses the same format that chose the type name suffix, so both match
            // the drive's current setting.
            this.Provider.WriteItemObject(psItem, path.ToString(format), this.IsContainer);
        }

        protected abstract ProviderPath Path { get; }

        protected NetworkCredential Credential
        {
            get { return this.credential; }
        }

        protected IPowerShellProvider Provider
        {
            get { return this.provider; }
        }

        /// <summary>
        /// recurse comes through only from GetChildItems; GetChildNames and HasChildItems always
        /// pass false.
        /// </summary>
        protected abstract IEnumerable<ProviderItem> GetChildItemsImpl(bool recurse, string filter,
            Collection<string> include, Collection<string> exclude, GetChildrenParameters parameters);

        protected abstract object GetItemObject();
    }
}
