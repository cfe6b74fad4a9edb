/*
 * Keeps a list of per-type settings in step with a collection element. Load rebuilds the list with
 * one loaded child per element in the collection. Save clears the collection and refills it with
 * each child's saved element, so the list decides the content and order. IsModified compares the
 * counts, then the sorted names ignoring case, then asks each child. The setter rebinds the
 * existing children to elements by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    /// <summary>
    /// Wraps
    /// <see cref="DirectoryObjectTypeElementCollection"/> class.
    /// </summary>
    internal class WebInterfaceObjectTypesSettings : WebInterfaceSettingsImpl
    {
        private List<WebInterfaceObjectTypeSettings> objectTypesSettings;
        private DirectoryObjectTypeElementCollection objectTypeCollection;

        public WebInterfaceObjectTypesSettings(string configurationType) :
            base(configurationType)
        {
            objectTypesSettings = new List<WebInterfaceObjectTypeSettings>();
        }

        /// <summary>
        /// Returns the live list; adding or removing items changes what Save writes.
        /// </summary>
        public IList<WebInterfaceObjectTypeSettings> Items
        {
            get
            {
                return objectTypesSettings;
            }
        }

        public override object ConfigurationObject
        {
            get
            {
                return objectTypeCollection;
            }
            set
            {
                objectTypeCollection = value as DirectoryObjectTypeElementCollection;
                if (objectTypeCollection == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(DirectoryObjectTypeElementCollection));
                    throw new InvalidOperationException();
                }
                DirectoryObjectTypeElement objectTypeElement;
                foreach (WebInterfaceObjectTypeSettings settings in objectTypesSettings)
                {
                    // Matched by Name. A child with no match keeps its earlier element or none,
                    // and in that case its Save creates a new one.
                    objectTypeElement = objectTypeCollection.GetExactObjectTypeElement(settings.Name);
                    if (objectTypeElement != null)
                    {
                        settings.ConfigurationObject = objectTypeElement;
                    }
                }
            }
        }

        /// <summary>
        /// Used for quick test to determine whether any setting was changed
        /// in <see cref="ConfigurationObject"/> compared to
        /// <see cref="DefaultConfigurationObject"/>.
        /// </summary>
        public override bool IsModified()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(objectTypeCollection);
            // Both name lists are sorted, so a difference in order alone is not a change. For
            // example, "user, group" and "Group, User" compare equal under the ignore-case check.
            List<string> configurationObjectTypes = new List<string>();

            foreach (DirectoryObjectTypeElement element in objectTypeCollection)
            {
                configurationObjectTypes.Add(element.Name);
            }
            configurationObjectTypes.Sort();

            List<string> settingsObjectTypes = new List<string>();

            foreach (WebInterfaceObjectTypeSettings settings in objectTypesSettings)
            {
                settingsObjectTypes.Add(settings.Name);
            }
            settingsObjectTypes.Sort();

            // Different counts mean a type was added or removed.
            if (objectTypeCollection.Count != objectTypesSettings.Count)
            {
                return true;
            }
            if (!configurationObjectTypes.SequenceEqual(
                settingsObjectTypes, StringComparer.OrdinalIgnoreCase))
            {
                return true;
            }
            // Names match, so each type's own views decide the result.
            foreach (WebInterfaceObjectTypeSettings objType in objectTypesSettings)
            {
                if (objType.IsModified())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Updates local properties using data of the <see cref="ConfigurationObject"/>.
        /// </summary>
        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(objectTypeCollection);
            // Earlier children are discarded, together with any unsaved local edits.
            this.objectTypesSettings.Clear();
            WebInterfaceObjectTypeSettings objectType;
            foreach (DirectoryObjectTypeElement element in objectTypeCollection)
            {
                objectType = new WebInterfaceObjectTypeSettings(this.ConfigurationType);
                // The element is assigned before Load because Load checks it for null first.
                objectType.ConfigurationObject = element;
                objectType.Load();
                objectTypesSettings.Add(objectType);
            }
        }

        /// <summary>
        /// Updates the <see cref="ConfigurationObject"/>
        /// using data of the local properties.
        /// </summary>
        public override void Save()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(objectTypeCollection);
            // The collection is rebuilt from scratch, so types removed from the list disappear
            // from it.
            objectTypeCollection.Clear();
            DirectoryObjectTypeElement element;
            foreach (WebInterfaceObjectTypeSettings objectType in objectTypesSettings)
            {
                // Save may create the child's element, so the element is read only afterwards.
                objectType.Save();
                element = objectType.ConfigurationObject as DirectoryObjectTypeElement;
                if (element != null)
                {
                    objectTypeCollection.Add(element);
                }
            }
        }

        public override void CopyTo(object copy)
        {
        }
    }
}
