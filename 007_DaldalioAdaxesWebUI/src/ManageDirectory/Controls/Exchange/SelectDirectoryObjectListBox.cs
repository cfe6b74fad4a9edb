/*
 * Converts between directory object references and the rows of a list box, in both directions.
 * LoadItems builds one row per reference through CreateListBoxItem, and SaveItems and GetItems
 * rebuild references from the rows through CreateObjectReference. That second method uses only
 * each row's Value, so a derived class that overrides one of these virtual factories should keep
 * the two consistent. The view-state properties and BuildScriptDescriptor pass dialog, filter and
 * search settings to the client script component, which adds items.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
    /// <summary>
    /// List box of directory objects that loads and saves object-reference collections and picks
    /// new items through DialogPage on the client.
    /// </summary>
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/SelectDirectoryObjectListBox.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.SelectDirectoryObjectListBox")]
    public class SelectDirectoryObjectListBox : SelectObjectListBoxBase, ISelectDirectoryObjectListBox
    {
        #region ISelectDirectoryObjectListBox

        /// <summary>
        /// Replaces all current items. An empty array leaves the list empty.
        /// </summary>
        public void LoadItems(DirectoryObjectReference[] directoryObjectReferences)
        {
            // The null check runs before Items is cleared, so a null argument leaves the existing
            // rows in place.
            if (directoryObjectReferences == null)
                throw new ArgumentNullException("directoryObjectReferences");

            // Clearing first makes each call a full replace. Loading the same three references
            // twice gives three rows, not six.
            Items.Clear();

            foreach (DirectoryObjectReference objectReference in directoryObjectReferences)
            {
                // Each row comes from the virtual CreateListBoxItem. An override changes the Value
                // that CreateObjectReference later reads back when the list is saved.
                ListBoxItem item = CreateListBoxItem(objectReference);
                Items.Add(item);
            }
        }

        /// <summary>
        /// Clears the target collection, then adds one append operation per item, so the collection
        /// ends up mirroring the list. Items for which CreateObjectReference returns null are
        /// skipped.
        /// </summary>
        public virtual void SaveItems(IAdmObjectReferenceModificationCollection objectReferenceCollection)
        {
            // The argument is checked before Clear, so passing null does not wipe the target
            // collection.
            if (objectReferenceCollection == null)
                throw new ArgumentNullException("objectReferenceCollection");

            // Clear runs before the loop. If CreateObjectReference throws partway through, the
            // collection holds only the items appended up to that point.
            objectReferenceCollection.Clear();

            foreach (ListBoxItem item in Items)
            {
                AdmObjectReference objectReference = CreateObjectReference(item);
                if (objectReference != null)
                {
                    // Every item is added as an append. Two rows with the same Value produce two
                    // appends.
                    objectReferenceCollection.Add(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, objectReference);
                }
            }
        }

        /// <summary>
        /// Unlike SaveItems, nulls returned by CreateObjectReference are kept here, so the array
        /// length always equals Items.Count.
        /// </summary>
        public IAdmObjectReference[] GetItems()
        {
            int count = Items.Count;
            IAdmObjectReference[] objectReferenceArray = new IAdmObjectReference[count];
            for (int i = 0; i < count; i++)
            {
                // Items are read by index, so element i always matches row i, including rows whose
                // reference is null.
                objectReferenceArray[i] = CreateObjectReference(Items[i]);
            }

            return objectReferenceArray;
        }

        #endregion ISelectDirectoryObjectListBox

        #region props

        /// <summary>
        /// Each client property below is read and written through ViewStateAccessor under a key
        /// equal to its client-side name. For example, the dialogPage key backs the dialogPage
        /// property.
        /// </summary>
        [ClientProperty]
        [ClientPropertyName("dialogPage")]
        public string DialogPage
        {
            get
            {
                // An unset value reads as string.Empty rather than null.
                return ViewStateAccessor.GetValue("dialogPage", string.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue("dialogPage", value);
            }
        }

        [ClientProperty]
        [ClientPropertyName("dialogMultipleSelection")]
        public bool DialogMultipleSelection
        {
            get
            {
                // Unset flags read as false, so multiple selection is off unless it is enabled.
                return ViewStateAccessor.GetValue("dialogMultipleSelection", false);
            }
            set
            {
                ViewStateAccessor.SetValue("dialogMultipleSelection", value);
            }
        }

        [ClientProperty]
        [ClientPropertyName("dialogFooterPanelVisible")]
        public bool DialogFooterPanelVisible
        {
            get
            {
                return ViewStateAccessor.GetValue("dialogFooterPanelVisible", false);
            }
            set
            {
                ViewStateAccessor.SetValue("dialogFooterPanelVisible", value);
            }
        }

        [ClientProperty]
        [ClientPropertyName("dialogTitle")]
        public string DialogTitle
        {
            get
            {
                return ViewStateAccessor.GetValue("dialogTitle", string.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue("dialogTitle", value);
            }
        }

        [ClientProperty]
        [ClientPropertyName("pageControlTitle")]
        public string PageControlTitle
        {
            get
            {
                return ViewStateAccessor.GetValue("pageControlTitle", string.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue("pageControlTitle", value);
            }
        }

        [ClientProperty]
        [ClientPropertyName("ldapFilter")]
        public string LdapFilter
        {
            get
            {
                return ViewStateAccessor.GetValue("ldapFilter", string.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue("ldapFilter", value);
            }
        }

        /// <summary>
        /// When unset this reads as false, so the client gets no forest restriction unless it is
        /// turned on.
        /// </summary>
        [ClientProperty]
        [ClientPropertyName("searchOnlyInCurrentForest")]
        public bool SearchOnlyInCurrentForest
        {
            get
            {
                return ViewStateAccessor.GetValue("searchOnlyInCurrentForest", false);
            }
            set
            {
                ViewStateAccessor.SetValue("searchOnlyInCurrentForest", value);
            }
        }

        /// <summary>
        /// The type converter lets this array be given as a single string value wherever
        /// TypeConverter is honoured, for example in markup.
        /// </summary>
        [TypeConverter(typeof(StringArrayConverter))]
        [ClientProperty]
        [ClientPropertyName("additionalProperties")]
        public string[] AdditionalProperties
        {
            get
            {
                return ViewStateAccessor.GetArrayValue<String>("additionalProperties");
            }
            set
            {
                ViewStateAccessor.SetArrayValue("additionalProperties", value);
            }
        }

        #endregion props

        #region methods

        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
                throw new ArgumentNullException("descriptor");

            // The base descriptor is built first, and the properties below are added on top of it.
            base.BuildScriptDescriptor(descriptor);

            // The domain is derived from the target object's DN so the client can scope its
            // search. Without a target, no domain property is sent.
            if (TargetObject != null)
            {
                AdsPath adsPath = TargetObject.Path;
                // The target's ADS path is parsed into a DN object, which the transform helper
                // then reduces to a domain name.
                Ldap.DN dn = new Ldap.DN(adsPath.DN);
                string domain = Transform.ExtractDomainNameFromDN(dn);

                descriptor.AddProperty("domain", domain);
            }
            // The client builds item icon URLs from this folder.
            descriptor.AddProperty("objectTypeIconsDir", ResolveUrl("~/Images/ObjectTypeIcons/"));
        }

        // virtual for override by deriver
        protected virtual ListBoxItem CreateListBoxItem(DirectoryObjectReference directoryObjectReference)
        {
            if (directoryObjectReference == null)
                throw new ArgumentNullException("directoryObjectReference");

            // Name becomes the row's visible text. The Value and the extra fields are set
            // separately below.
            string itemName = directoryObjectReference.Name;

            // The Identifier is stored as the row's Value. CreateObjectReference later rebuilds
            // the reference from that Value alone, so the name, icon and description set here are
            // not carried back when the list is saved.
            ListBoxItem item = new ListBoxItem(directoryObjectReference.Identifier, itemName);
            item.IconPath = CommonImages.BuildObjectTypeIconUrl(directoryObjectReference.Icon);
            // DetailedDisplayName is used as the row's description text, which is separate from
            // the name shown in the row.
            item.Description = directoryObjectReference.DetailedDisplayName;
            // The "parent" property is added only when there is a parent name, so client code must
            // allow for it being missing.
            if (!string.IsNullOrEmpty(directoryObjectReference.ParentDisplayName))
            {
                item.Properties.Add("parent", directoryObjectReference.ParentDisplayName);
            }
            return item;
        }

        // virtual for override by deriver
        protected virtual AdmObjectReference CreateObjectReference(ListBoxItem item)
        {
            // A null row throws instead of producing a null reference. Because of that, the base
            // method never returns null, although an override may, and SaveItems and GetItems
            // treat a null result differently.
            if (item == null)
                throw new ArgumentNullException("item");

            // The row's Value string is the only input, so a row loaded from a reference yields a
            // new reference built from that reference's Identifier.
            return new AdmObjectReference(item.Value);
        }

        #endregion methods
    }
}
