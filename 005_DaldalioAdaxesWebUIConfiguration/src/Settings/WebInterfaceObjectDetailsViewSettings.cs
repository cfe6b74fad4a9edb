/*
 * Adapts a details-view configuration element to the section list and navigation-link flag held by
 * the base object view settings. The setter accepts only that element type. Load copies the
 * element's sections and flag into the base fields, and Save writes them back. IsModified compares
 * the two. ConfigurationObject must be assigned before Load, because Load checks the element for
 * null first.
 */
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    /// <summary>
    /// Wraps
    /// <see cref="DirectoryObjectDetailsViewElement"/> class.
    /// </summary>
    internal class WebInterfaceObjectDetailsViewSettings : WebInterfaceObjectViewSettings
    {
        private DirectoryObjectDetailsViewElement configurationObject;

        public WebInterfaceObjectDetailsViewSettings(string configurationType)
            : base(configurationType)
        {
        }

        public override object ConfigurationObject
        {
            get
            {
                return configurationObject;
            }
            set
            {
                configurationObject = value as DirectoryObjectDetailsViewElement;
                if (configurationObject == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(DirectoryObjectDetailsViewElement));
                }
            }
        }

        public override bool IsModified()
        {
            if (configurationObject == null)
            {
                // With no element assigned there is nothing to compare against, so the view always
                // counts as changed, whatever the local sections hold.
                return true;
            }

            // Short-circuits: the navigation-link flag is compared only when the sections match.
            return SectionsModified(configurationObject.Sections)
                || (displaySectionNavigationLinks != configurationObject.DisplaySectionNavigationLinks);
        }

        /// <summary>
        /// Updates local properties using data of the <see cref="ConfigurationObject"/>.
        /// </summary>
        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(configurationObject);
            LoadSections(configurationObject.Sections);
            displaySectionNavigationLinks = configurationObject.DisplaySectionNavigationLinks;
        }

        /// <summary>
        /// Updates the <see cref="ConfigurationObject"/>
        /// using data of the local properties.
        /// </summary>
        public override void Save()
        {
            if (configurationObject == null)
            {
                // A new element is created only when none was assigned; it is then reachable
                // through the ConfigurationObject getter and filled below.
                configurationObject = new DirectoryObjectDetailsViewElement();
            }
            SaveSections(configurationObject.Sections);
            configurationObject.DisplaySectionNavigationLinks = displaySectionNavigationLinks;
        }
    }
}
