/*
 * Wraps one section for XML so that the element name selects the concrete section class. Elements
 * with unrecognized names are kept as unknown sections so they are written back out. When writing,
 * at most one of SupportedSection and UknownElements yields a value for a given holder.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews
{
	///-- Typed Xml deserialization is impossible, because it does not support Xml namespaces.
	public class DirectoryObjectViewSectionHolder
	{
		[XmlElement("exchangeProperties", typeof(ExchangePropertiesSection))]
		[XmlElement("directoryProperties", typeof(DirectoryPropertiesSection))]
		[XmlElement("memberOf", typeof(MemberOfSection))]
		[XmlElement("members", typeof(MembersSection))]
		[XmlElement("o365Properties", typeof(M365PropertiesSection))]
		[XmlElement("additionalProperties", typeof(AdditionalPropertiesSection))]
		[XmlElement("childObjects", typeof(ChildObjectsSection))]
		[XmlElement("membershipType", typeof(MembershipTypeSection))]
		[XmlElement("azureGroupSettings", typeof(AzureGroupSettingsSection))]
		public DirectoryObjectViewSection SupportedSection
		{
			// Unknown sections are hidden here so they are written only through UknownElements.
			get => section is UnknownDirectoryObjectViewSection
					? null
					: section;
			set
			{
				// A null value is ignored and does not overwrite a section that is already set.
				if (value != null)
				{
					section = value;
				}
			}
		}

		#region Custom settings

		[XmlAnyElement]
		public XmlElement[] UknownElements
		{
			get
			{
				var unknownSection = section as UnknownDirectoryObjectViewSection;
				return unknownSection is null
						? null
						: new XmlElement[] { unknownSection.XmlElement };
			}
			set
			{
				// Only the first unmatched element is kept. An empty or null array changes
				// nothing.
				if (value != null && value.Length > 0)
				{
					section = UnknownDirectoryObjectViewSection.Create(value[0]);
				}
			}
		}

		#endregion

		[XmlIgnore]
		public DirectoryObjectViewSection Section => section;

		private DirectoryObjectViewSection section;

		public DirectoryObjectViewSectionHolder()
		{
		}

		public DirectoryObjectViewSectionHolder(DirectoryObjectViewSection section)
		{
			this.section = section ?? throw new ArgumentNullException(nameof(section));
		}
	}
}
