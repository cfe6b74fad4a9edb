/*
 * Holds the settings for a view of a directory object: a navigation-links flag and a collection of
 * sections. The XML serializer reads and writes the sections through SectionsInternal, which goes
 * through ToHolders and RestoreFromHolders on the collection. Callers use the Sections interface
 * view of that same collection.
 */
namespace Daldalio.Adaxes.Management.WebUI.Sections {
	using System;
	using System.Collections.Generic;
	using System.Xml.Serialization;

	using Interop.Adsi.Management.WebUI.Sections;
	using Interop.Adsi.Utils;

	public class AdmWebUIDirectoryObjectView :
		AdmWebUIConfigurationSettingsContainer, 
		IAdmWebUIDirectoryObjectView {
		internal const string SectionElemName = "sections";
		internal const string AddElemName = "add";

		private AdmWebUIDirectoryObjectViewSectionCollection sections = new AdmWebUIDirectoryObjectViewSectionCollection();

		private bool navigationLinksEnabled;

		[XmlAttribute("navigationLinksEnabled")]
		public bool NavigationLinksEnabled {
			get { return this.navigationLinksEnabled; }
			set { this.navigationLinksEnabled = value; }
		}

		[XmlIgnore]
		public IAdmWebUIDirectoryObjectViewSectionCollection Sections {
			get { return this.sections; }
		}

		/// <summary>
		/// Registers the section collection as a child container after the base class's own
		/// children.
		/// </summary>
		protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children) {
			if (children == null) {
				throw new ArgumentNullException("children");
			}

			base.AddChildContainers(children);

			children.Add(this.sections);
		}

		[XmlArray(SectionElemName, Namespace = AdaxesXml.NamespaceUri)]
		[XmlArrayItem(AddElemName)]
		public AdmWebUIDirectoryObjectViewSectionHolder[] SectionsInternal {
			get { return this.sections.ToHolders(); }
			set { this.sections.RestoreFromHolders(value); }
		}
	}
}
