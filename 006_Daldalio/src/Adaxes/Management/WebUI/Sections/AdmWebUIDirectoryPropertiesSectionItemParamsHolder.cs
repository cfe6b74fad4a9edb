/*
 * Wraps one parameter object so the XML serializer can write it under an element name chosen by
 * its concrete type, and can keep parameters it does not recognize. Known elements go through
 * SupportedParameters. Any other child element is captured by the any-element property as an
 * unknown-parameters object that holds the raw element and writes it back unchanged. Instance
 * gives callers whichever object was read or passed in.
 */
namespace Daldalio.Adaxes.Management.WebUI.Sections {
	using System;
	using System.Xml;
	using System.Xml.Serialization;

	using Interop.Adsi.Management.WebUI.Sections;

	public class AdmWebUIDirectoryPropertiesSectionItemParamsHolder {
		private AdmWebUIDirectoryPropertiesSectionItemParams instance;

		public AdmWebUIDirectoryPropertiesSectionItemParamsHolder() {
		}

		public AdmWebUIDirectoryPropertiesSectionItemParamsHolder(AdmWebUIDirectoryPropertiesSectionItemParams instance) {
			if (instance == null) {
				throw new ArgumentNullException("instance");
			}

			this.instance = instance;
		}

		[XmlIgnore]
		public AdmWebUIDirectoryPropertiesSectionItemParams Instance {
			get { return this.instance; }
		}

		[XmlElement("accountOptionsParameters",
			typeof(AdmWebUIDirectoryPropertiesSectionItemAccountOptionsParams), Namespace = AdaxesXml.NamespaceUri)]
		[XmlElement("boolParameters",
			typeof(AdmWebUIDirectoryPropertiesSectionItemBoolParams), Namespace = AdaxesXml.NamespaceUri)]
		[XmlElement("dnParameters",
			typeof(AdmWebUIDirectoryPropertiesSectionItemDNParams), Namespace = AdaxesXml.NamespaceUri)]
		[XmlElement("primarySecondaryParameters",
			typeof(AdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams), Namespace = AdaxesXml.NamespaceUri)]
		[XmlElement("groupManagedByParameters",
			typeof(AdmWebUIDirectoryPropertiesSectionItemGroupManagedByParams), Namespace = AdaxesXml.NamespaceUri)]
		[XmlElement("multilineParameters",
			typeof(AdmWebUIDirectoryPropertiesSectionItemMultilineParams), Namespace = AdaxesXml.NamespaceUri)]
		[XmlElement("unicodePwdParameters",
			typeof(AdmWebUIDirectoryPropertiesSectionItemUnicodePwdParams), Namespace = AdaxesXml.NamespaceUri)]
		public AdmWebUIDirectoryPropertiesSectionItemParams SupportedParameters {
			// Returns null for unknown parameters so the serializer writes no typed element for
			// them. A null assignment is ignored and leaves the current instance in place.
			get {
				return (this.instance is AdmWebUIDirectoryPropertiesSectionItemUnknownParams)
					? null
					: this.instance;
			}
			set {
				if (value != null) {
					this.instance = value;
				}
			}
		}

		[XmlAnyElement]
		public XmlElement[] UknownElements {
			get {
				var instanceAsUkn = this.instance as AdmWebUIDirectoryPropertiesSectionItemUnknownParams;

				return (instanceAsUkn == null) ? null : new XmlElement[] {instanceAsUkn.XmlElement};
			}
			set {
				// Only the first captured element is kept, so when there are several unrecognized
				// elements the rest are dropped. An empty or null array changes nothing.
				if ((value != null) && (value.Length > 0)) {
					this.instance = new AdmWebUIDirectoryPropertiesSectionItemUnknownParams(value[0]);
				}
			}
		}
	}
}
