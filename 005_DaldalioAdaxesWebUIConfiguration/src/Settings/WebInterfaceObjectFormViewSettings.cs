/*
 * Adapts a form-view configuration element to the section list and navigation-link flag held by
 * the base object view settings. Load copies the element's values into the base fields, and Save
 * writes them back, creating an element if none was assigned. IsModified compares the local and
 * stored values. Unlike the details view, an unassigned element counts as changed only when
 * sections exist locally.
 */
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    /// <summary>
    /// Wraps
    /// <see cref="DirectoryObjectFormViewElement"/> class.
    /// </summary>
    internal class WebInterfaceObjectFormViewSettings : WebInterfaceObjectViewSettings
    {
        private DirectoryObjectFormViewElement objectFormViewElement;

        public WebInterfaceObjectFormViewSettings(string configurationType)
            : base(configurationType)
        {
        }

        public override object ConfigurationObject
        {
            get
            {
                return objectFormViewElement;
            }
            set
            {
                objectFormViewElement = value as DirectoryObjectFormViewElement;
                if (objectFormViewElement == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(DirectoryObjectFormViewElement));
                }
            }
        }

        public override bool IsModified()
        {
            if (objectFormViewElement == null)
            {
                // Without an element, only local sections count as a change. For example, zero
                // sections gives false even if the navigation-link flag is on.
                return sections.Count > 0;
            }

            // Short-circuits: the flag is compared only when the sections match the element's.
            return SectionsModified(objectFormViewElement.Sections)
                || (displaySectionNavigationLinks != objectFormViewElement.DisplaySectionNavigationLinks);
        }

        /// <summary>
        /// Updates local properties using data of the <see cref="ConfigurationObject"/>.
        /// </summary>
        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(objectFormViewElement);
            // ThrowIfConfigElementIsNull runs first, so the setter must have supplied an element
            // before this point.
            LoadSections(objectFormViewElement.Sections);
            displaySectionNavigationLinks = objectFormViewElement.DisplaySectionNavigationLinks;
        }

        /// <summary>
        /// Updates the <see cref="ConfigurationObject"/>
        /// using data of the local properties.
        /// </summary>
        public override void Save()
        {
            if (objectFormViewElement == null)
            {
                // A fresh element is created when none was assigned, so Save also works for a view
                // that was never loaded.
                objectFormViewElement = new DirectoryObjectFormViewElement();
            }
            SaveSections(objectFormViewElement.Sections);
            objectFormViewElement.DisplaySectionNavigationLinks = displaySectionNavigationLinks;
        }
    }
}
