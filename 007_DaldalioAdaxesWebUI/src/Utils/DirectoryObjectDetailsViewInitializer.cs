/*
 * Fills in default CSS classes on a details view, its sections and their viewers, keeping any
 * class already set. InitDetailsView handles the view and passes each section to
 * InitializePropertiesSection. That method sets the section class and, depending on the section's
 * runtime type, goes on to the properties table class and then to each viewer's name and value
 * cell classes. UknownObjectViewer calls the internal overload directly for a section whose
 * viewers it adds at runtime.
 */
using System;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.Utils
{
    /// <summary>
    /// Provides static members that initializes a <see cref="DirectoryObjectDetailsView"/> control.
    /// </summary>
    public static class DirectoryObjectDetailsViewInitializer
    {
        /// <summary>
        /// Initializes details view elements. If elements did not set the class name, then default value
        /// will be applied.
        /// </summary>
        /// <param name="detailsView">The details view to initialize.</param>
        public static void InitDetailsView(DirectoryObjectDetailsView detailsView)
        {
            if (detailsView == null)
            {
                throw new ArgumentNullException("detailsView");
            }

            if (String.IsNullOrEmpty(detailsView.CssClass))
            {
                // Only a null or empty class is replaced, so a class set in markup is kept.
                detailsView.CssClass = "detailsView";
            }

            foreach (DirectoryObjectSection section in detailsView.Sections)
            {
                InitializePropertiesSection(section);
            }
        }

        /// <summary>
        /// Takes any section; the type test below reaches the private overload only for properties
        /// sections.
        /// </summary>
        internal static void InitializePropertiesSection(DirectoryObjectSection section)
        {
            if (String.IsNullOrEmpty(section.CssClass))
            {
                section.CssClass = "section";
            }

            DirectoryObjectPropertiesSection propSection = section as DirectoryObjectPropertiesSection;
            if (propSection != null)
            {
                // propSection's static type selects the private overload, so this is not a
                // recursive call.
                InitializePropertiesSection(propSection);
            }
        }

        private static void InitializePropertiesSection(DirectoryObjectPropertiesSection section)
        {
            if (String.IsNullOrEmpty(section.PropertiesTableCssClass))
            {
                section.PropertiesTableCssClass = "propertiesTable";
            }

            // Only details view sections carry viewers whose cells get classes.
            DirectoryObjectDetailsViewSection detailsSection = section as DirectoryObjectDetailsViewSection;
            if (detailsSection != null)
            {
                InitializeDetailsViewSection(detailsSection);
            }
        }

        private static void InitializeDetailsViewSection(DirectoryObjectDetailsViewSection section)
        {
            // Each viewer's two cells get defaults independently. A viewer with only a name cell
            // class set keeps it and gets "propertyValues" for its values cell.
            foreach(PropertyViewer viewer in section.Viewers)
            {
                if (String.IsNullOrEmpty(viewer.PropertyNameCellCssClass))
                {
                    viewer.PropertyNameCellCssClass = "propertyName";
                }
                if (String.IsNullOrEmpty(viewer.PropertyValuesCellCssClass))
                {
                    viewer.PropertyValuesCellCssClass = "propertyValues";
                }
            }
        }
    }
}
