/*
 * Represents one object type's settings as a small tree: a viewer and three form-view controls for
 * creating, editing and renaming objects, all created in the constructor. Assigning the type
 * element passes its four child elements to these children. Load, Save and IsModified then walk
 * all four in the same order. The name and small icon are read from the element; only the name can
 * be set, and it names the element that Save creates when none was assigned.
 */
using System;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    /// <summary>
    /// Wraps
    /// <see cref="DirectoryObjectTypeElement"/> class.
    /// </summary>
    internal class WebInterfaceObjectTypeSettings : WebInterfaceSettingsImpl
    {
        private string name;
        private string icon;
        private DirectoryObjectTypeElement objectTypeElement;

        public WebInterfaceObjectTypeSettings(string configurationType)
            : base(configurationType)
        {
            // All four children exist before any element is assigned, so the properties are never
            // null and the setter can forward to them.
            this.ObjectViewer = new WebInterfaceObjectViewerSettings(configurationType);
            this.ObjectCreator = new WebInterfaceObjectFormViewControlSettings(configurationType);
            this.ObjectEditor = new WebInterfaceObjectFormViewControlSettings(configurationType);
            this.ObjectRenameControl = new WebInterfaceObjectFormViewControlSettings(configurationType);
        }

        public string Icon
        {
            get
            {
                return icon;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public WebInterfaceObjectViewerSettings ObjectViewer
        {
            get;
            private set;
        }

        public WebInterfaceObjectFormViewControlSettings ObjectEditor
        {
            get;
            private set;
        }

        public WebInterfaceObjectFormViewControlSettings ObjectCreator
        {
            get;
            private set;
        }

        public WebInterfaceObjectFormViewControlSettings ObjectRenameControl
        {
            get;
            private set;
        }

        /// <summary>
        /// All four are checked from the local, loaded state and not from the element. It is true
        /// if any view has sections or navigation links turned on.
        /// </summary>
        internal bool HasCustomizedFormOrView()
        {
            bool result = HasCustomization(ObjectCreator.FormView);
            result |= HasCustomization(ObjectEditor.FormView);
            result |= HasCustomization(ObjectRenameControl.FormView);
            result |= HasCustomization(ObjectViewer.DetailsView);
            return result;
        }

        /// <summary>
        /// Null gives false. For example, zero sections with the flag off also gives false.
        /// </summary>
        private static bool HasCustomization(WebInterfaceObjectViewSettings data)
        {
            if (data == null)
            {
                return false;
            }
            bool customizationFound = data.Sections.Count > 0;
            customizationFound |= data.DisplaySectionNavigationLinks;
            return customizationFound;
        }

        public override object ConfigurationObject
        {
            get
            {
                return objectTypeElement;
            }
            set
            {
                objectTypeElement = value as DirectoryObjectTypeElement;
                if (objectTypeElement == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(DirectoryObjectTypeElement));
                    throw new InvalidOperationException();
                }
                // Each child gets its matching sub-element and afterwards edits that part of this
                // element directly.
                ObjectViewer.ConfigurationObject = objectTypeElement.ObjectViewer;
                ObjectCreator.ConfigurationObject = objectTypeElement.ObjectCreator;
                ObjectEditor.ConfigurationObject = objectTypeElement.ObjectEditor;
                ObjectRenameControl.ConfigurationObject = objectTypeElement.ObjectRenameControl;
            }
        }

        public override bool IsModified()
        {
            // A type that has no element yet is always reported as changed.
            if (objectTypeElement == null)
            {
                return true;
            }

            return ObjectViewer.IsModified()
                || ObjectCreator.IsModified()
                || ObjectEditor.IsModified()
                || ObjectRenameControl.IsModified();
        }

        /// <summary>
        /// Updates local properties using data of the <see cref="ConfigurationObject"/>.
        /// </summary>
        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(objectTypeElement);
            name = objectTypeElement.Name;
            // Only the small-size entry of the element's icons is kept.
            icon = objectTypeElement.Icons[ObjectTypeIconType.Small];
            ObjectViewer.Load();
            ObjectCreator.Load();
            ObjectEditor.Load();
            ObjectRenameControl.Load();
        }

        /// <summary>
        /// Updates the <see cref="ConfigurationObject"/>
        /// using data of the local properties.
        /// </summary>
        public override void Save()
        {
            if (objectTypeElement == null)
            {
                // A new element gets its name and the well-known defaults before its sub-elements
                // are used.
                objectTypeElement = new DirectoryObjectTypeElement();
                objectTypeElement.Name = name;
                WellKnownObjectTypeDefaultSettingsHelper.SetDefaultObjectTypeElementSettings(objectTypeElement);
                // Goes through the property and not the field, so the children are bound to the
                // new element's sub-elements before their Save runs; otherwise each child would
                // build a detached element.
                ConfigurationObject = objectTypeElement;
            }
            // Each child writes into its own sub-element of the type element.
            ObjectViewer.Save();
            ObjectCreator.Save();
            ObjectEditor.Save();
            ObjectRenameControl.Save();
        }

        public override void CopyTo(object copy)
        {
        }
    }
}
