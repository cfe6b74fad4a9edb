/*
 * Describes a child-objects section of a directory object view, and how sections of a directory
 * object view are read from and written to XML. The section class keeps its filter and column
 * settings in two fields. Callers use them through interface-typed properties, and XmlSerializer
 * reads and writes them through concrete-typed properties. The holder class wraps any directory
 * object view section for serialization. Known section kinds map to named elements, while an
 * element matched by none of them is kept as an unknown-section object built from that raw XML
 * element and written back from it.
 */
using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Management.WebUI.Base;

namespace Daldalio.Adaxes.Management.WebUI.Sections
{
	/// <exclude />
	public class AdmWebUIChildObjectsSection : AdmWebUIDirectoryObjectViewSection,
		IAdmWebUIChildObjectsSection2,
		IAdmWebUIChildObjectsSection
	{
		/// <exclude />
		public AdmWebUIChildObjectsSection()
		{ }

		/// <exclude />
		public AdmWebUIChildObjectsSection(string title, string description, bool hiddenByDefault)
			: base(title, description, hiddenByDefault)
		{ }


		/// <exclude />
		[XmlIgnore]
		public IAdmWebUIChildObjectsFilterSettings FilterSettings
		{
			// A null field yields a new default instance on each read, and that instance is not
			// stored in the field.
			get { return this.filterSettings ?? new AdmWebUIChildObjectsFilterSettings(); }
			// The cast means only this concrete class is accepted: any other implementation throws
			// InvalidCastException, while null clears the field.
			set { this.filterSettings = (AdmWebUIChildObjectsFilterSettings)value; }
		}

		/// <exclude />
		[XmlIgnore]
		public IAdmWebUIColumnSettingsCustomization ColumnsCustomization
		{
			get { return this.columnsCustomization ?? new AdmWebUIColumnSettingsCustomization(); }
			set { this.columnsCustomization = (AdmWebUIColumnSettingsCustomization)value; }
		}

		/// <exclude />
		public void PingIAdmWebUIChildObjectsSection2() { }


		/// <exclude />
		public override ADM_WEBUI_SECTION_TYPE_ENUM SectionType
		{
			get { return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_CHILD_OBJECTS; }
		}

		/// <exclude />
		[XmlElement("filterSettings", Namespace = AdaxesXml.NamespaceUri)]
		public AdmWebUIChildObjectsFilterSettings FilterSettingsInternal
		{
			// Exposes the raw field, including null, so the element is left out of the XML when no
			// filter settings were set.
			get { return this.filterSettings; }
			set { this.filterSettings = value; }
		}

		/// <exclude />
		[XmlElement("columnsCustomization", Namespace = AdaxesXml.NamespaceUri)]
		public AdmWebUIColumnSettingsCustomization ColumnsCustomizationInternal
		{
			get { return this.columnsCustomization; }
			set { this.columnsCustomization = value; }
		}


		private AdmWebUIChildObjectsFilterSettings filterSettings;
		private AdmWebUIColumnSettingsCustomization columnsCustomization;
	}

	/// <exclude />
	public class AdmWebUIDirectoryObjectViewSectionHolder
	{
		/// <exclude />
		public AdmWebUIDirectoryObjectViewSectionHolder()
		{}

		/// <exclude />
		public AdmWebUIDirectoryObjectViewSectionHolder(AdmWebUIDirectoryObjectViewSection section)
		{
			if (section == null)
			{
				throw new ArgumentNullException("section");
			}

			this.section = section;
		}

		private AdmWebUIDirectoryObjectViewSection section;

		/// <exclude />
		[XmlIgnore]
		public AdmWebUIDirectoryObjectViewSection Section
		{
			get { return this.section; }
		}


		/// <exclude />
		[XmlElement("directoryProperties", typeof(AdmWebUIDirectoryPropertiesSection))]
		[XmlElement("members", typeof(AdmWebUIMembersSection))]
		[XmlElement("memberOf", typeof(AdmWebUIMemberOfSection))]
		[XmlElement("additionalProperties", typeof(AdmWebUIAdditionalPropertiesSection))]
		[XmlElement("exchangeProperties", typeof(AdmWebUIExchangePropertiesSection))]
		[XmlElement("o365Properties", typeof(AdmWebUIO365PropertiesSection))]
		[XmlElement("childObjects", typeof(AdmWebUIChildObjectsSection))]
		public AdmWebUIDirectoryObjectViewSection SupportedSection
		{
			get
			{
				// Unknown sections return null here, so they are written through UknownElements
				// instead of as one of the named elements.
				if (this.section is AdmWebUIUnknownDirectoryObjectViewSection)
				{
					return null;
				}

				return this.section;
			}
			set
			{
				if (value != null)
				{
					this.section = value;
				}
			}
		}

		/// <exclude />
		[XmlAnyElement]
		public System.Xml.XmlElement[] UknownElements
		{
			get
			{
				var unknown = this.section as AdmWebUIUnknownDirectoryObjectViewSection;
				if (unknown == null)
				{
					return null;
				}
				
				return new[] {unknown.XmlElement};
			}
			set
			{
				if (value != null && value.Length > 0)
				{
					// Only the first unknown element is kept; any further ones in the array are
					// dropped.
					this.section = AdmWebUIUnknownDirectoryObjectViewSection.Create(value[0]);
				}
			}
		}
	}
}
