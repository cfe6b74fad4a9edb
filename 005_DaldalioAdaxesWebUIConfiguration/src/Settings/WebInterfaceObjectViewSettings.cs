/*
 * Shared base for object views built from an ordered list of sections, each one a settings object
 * bound to one section element. LoadSections creates a section settings object matching each
 * element's runtime type and loads it. SaveSections saves every section and rebuilds the element
 * collection from their elements. SectionsModified compares the local list with a collection by
 * titles, order and content. CopyTo copies the navigation-link flag and the sections into another
 * view, reusing the destination's section objects when their types line up.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
	using Web = Daldalio.Adaxes.Web.Configuration;

	/// <summary>
	/// Represents the base class for the object view.
	/// </summary>
	internal abstract class WebInterfaceObjectViewSettings : WebInterfaceSettingsImpl
	{
		protected bool displaySectionNavigationLinks;
		/// <summary>
		/// The order matters: it is the display order written back by SaveSections and the order
		/// SectionsModified compares by index.
		/// </summary>
		protected List<WebInterfaceSectionSettings> sections;

		public WebInterfaceObjectViewSettings(string configurationType)
			: base(configurationType)
		{
			sections = new List<WebInterfaceSectionSettings>();
		}

		public bool DisplaySectionNavigationLinks
		{
			get { return displaySectionNavigationLinks; }
			set { displaySectionNavigationLinks = value; }
		}

		public IList<WebInterfaceSectionSettings> Sections
		{
			get { return sections; }
		}

		/// <summary>
		/// Checks run from cheapest to costliest, and the first difference returns true: title
		/// count, title order, each section against its own element, then each section against the
		/// element at the same index.
		/// </summary>
		protected bool SectionsModified(Web.ManageDirectory.DirectoryObjectSectionElementCollection sectionsElement)
		{
			List<string> currentTitles = new List<string>();
			foreach (WebInterfaceSectionSettings section in sections)
			{
                currentTitles.Add(section.Title);
			}

			List<string> configTitles = new List<string>();
            foreach (Web.ManageDirectory.DirectoryObjectSectionElement sectionElement in sectionsElement)
            {
				// Titles from the collection go through the resource lookup for this configuration
				// type before they are compared with the section titles.
				configTitles.Add(
                    ConfigurationResourceHelper.GetResourceString(ConfigurationType, sectionElement.Title));
            }

            if (configTitles.Count != currentTitles.Count)
            {
                return true;
            }

            // The comparison is order-sensitive: sections A, B against a collection B, A are
            // reported as modified even though the sets match.
            if (!configTitles.SequenceEqual(currentTitles))
            {
                return true;
            }

            foreach (WebInterfaceSectionSettings section in sections)
            {
                if (section.IsModified())
                {
                    return true;
                }
            }

            // This cross-check catches a section bound to a different element than the one at its
            // index in the collection.
            try
            {
                for (int i = 0; i < sections.Count; i++)
                {
                    WebInterfaceSectionSettings s = sections[i];

                    Web.ManageDirectory.DirectoryObjectSectionElement config =
                        s.ConfigurationObject as Web.ManageDirectory.DirectoryObjectSectionElement;

                    bool areDifferent;
                    try
                    {
                        s.ConfigurationObject = sectionsElement[i];
                        areDifferent = s.IsModified();
                    }
                    finally
                    {
                        // Runs also when the binding or IsModified throws, so the section is always
                        // rebound to its own element.
                        s.ConfigurationObject = config;
                    }

                    if (areDifferent)
                    {
                        return true;
                    }
                }
            }
            catch 
            {
                // Any exception during the cross-check is reported as a modification rather than
                // passed on.
                return true;
            }

            return false;
		}

		protected void LoadSections(Web.ManageDirectory.DirectoryObjectSectionElementCollection sectionsElement)
		{
			// Cleared first so loading twice does not duplicate sections.
			sections.Clear();
            foreach (Web.ManageDirectory.DirectoryObjectSectionElement configSection in sectionsElement)
            {
				WebInterfaceSectionSettings section;
				
                // The first matching test wins, and elements of none of these types get the
                // generic section settings.
                if (configSection is Web.ManageDirectory.DirectoryObjectAdditionalPropertiesSectionElement)
                {
                    section = new WebInterfaceAdditionalPropertiesSectionSettings(ConfigurationType);
                }
                else if (configSection is Web.ManageDirectory.DirectoryObjectFieldsSectionElement)
                {
                    section = new WebInterfaceFieldSectionSettings(ConfigurationType);
                }
                else if (configSection is Web.ManageDirectory.DirectoryObjectMemberSectionElement)
                {
                    section = new WebInterfaceMemberSectionSettings(ConfigurationType);
                }
                else if (configSection is Web.ManageDirectory.DirectoryObjectMemberOfSectionElement)
                {
                    section = new WebInterfaceMemberOfSectionSettings(ConfigurationType);
                }
                else if (configSection is Web.Exchange.DirectoryObjectExchangeSectionElement)
                {
                    section = new WebInterfaceExchangeSectionSettings(ConfigurationType);
                }
                else if (configSection is Web.O365.DirectoryObjectO365SectionElement)
                {
                    section = new WebInterfaceO365SectionSettings(ConfigurationType);
                }
                else
                {
                    section = new WebInterfaceSectionSettings(ConfigurationType);
                }

                // Each section is bound before Load; the member and member-of sections reject an
                // unbound element in Load.
                section.ConfigurationObject = configSection;
                section.Load();
                sections.Add(section);
            }
		}

        protected void SaveSections(Web.ManageDirectory.DirectoryObjectSectionElementCollection sectionsElement)
        {
            // The collection is cleared and refilled in list order, so removed or reordered
            // sections are reflected in it.
            sectionsElement.Clear();

            foreach (WebInterfaceSectionSettings section in sections)
            {
                // Save runs before ConfigurationObject is read, because a section with no element
                // creates one during Save.
                section.Save();

                Web.ManageDirectory.DirectoryObjectSectionElement configSection = 
                    section.ConfigurationObject as Web.ManageDirectory.DirectoryObjectSectionElement;
                // A section whose element is not a DirectoryObjectSectionElement is left out of
                // the collection.
                if (configSection != null)
                {
                    sectionsElement.Add(configSection);
                }
            }
        }

		/// <summary>
		/// Provides copy of the current settings instance.
		/// </summary>
		/// <exception cref="System.ArgumentNullException">Param copy is null.</exception>
		public override void CopyTo(object copy)
		{
            if (copy == null)
            {
                throw new ArgumentNullException("copy");
            }

			// A destination of another type makes this cast throw InvalidCastException.
			WebInterfaceObjectViewSettings copySettings = (WebInterfaceObjectViewSettings)copy;

			copySettings.displaySectionNavigationLinks = this.displaySectionNavigationLinks;

            // If the counts match and the runtime types match at every index, each section copies
            // in place, keeping the destination's instances and their bindings. For example,
            // [Field, Member] onto [Field, Member] copies pair by pair, while onto [Member, Field]
            // the list is rebuilt.
            if (this.sections.Count == copySettings.Sections.Count &&
                this.sections.SequenceEqual(copySettings.Sections, new ShallowComparer<WebInterfaceSectionSettings>((a, b) => a.GetType() == b.GetType())))
            {
                for (int i = 0; i < this.sections.Count; i++)
                {
                    this.sections[i].CopyTo(copySettings.Sections[i]);
                }
            }
            else
            {
                copySettings.sections.Clear();

                foreach (WebInterfaceSectionSettings section in sections)
                {
                    // Every section type needs a public constructor that takes the configuration
                    // type string, or this call fails.
                    WebInterfaceSectionSettings sectionCopy = 
                        (WebInterfaceSectionSettings)Activator.CreateInstance(section.GetType(), ConfigurationType);
                    section.CopyTo(sectionCopy);
                    copySettings.sections.Add(sectionCopy);
                }
            }
		}
	}
}
