/*
 * Describes one property entry in a directory properties section: a property name and optional
 * type-specific parameters. Parameters are kept inside a holder object so that the XML serializer
 * can choose the element name by the concrete parameter type, and the Parameters property unwraps
 * and wraps that holder for callers. CreateParameters builds a fresh parameter object for a given
 * type without attaching it; the caller then assigns it through Parameters.
 */
namespace Daldalio.Adaxes.Management.WebUI.Sections {
	using System;
	using System.Collections.Generic;
	using System.Xml.Serialization;

	using Interop.Adsi.Management.WebUI.Sections;

	public class AdmWebUIDirectoryPropertiesSectionItem :
		AdmWebUIConfigurationSettingsContainer, IAdmWebUIDirectoryPropertiesSectionItem {
		private string name;

		private AdmWebUIDirectoryPropertiesSectionItemParamsHolder parametersHolder;

		public AdmWebUIDirectoryPropertiesSectionItem() {
		}

		public AdmWebUIDirectoryPropertiesSectionItem(string name) :
			this(name, null) {
		}

		public AdmWebUIDirectoryPropertiesSectionItem(string name,
			AdmWebUIDirectoryPropertiesSectionItemParams parameters) {
			this.name = name;

			if (parameters != null) {
				this.parametersHolder = new AdmWebUIDirectoryPropertiesSectionItemParamsHolder(parameters);
			}
		}

		[XmlAttribute("name")]
		public string Name {
			get { return this.name; }
			set { this.name = value; }
		}

		[XmlIgnore]
		public IAdmWebUIDirectoryPropertiesSectionItemParams Parameters {
			get { return (this.parametersHolder == null) ? null : this.parametersHolder.Instance; }
			// Null removes the holder entirely, so no parameters element is written. Any other
			// value must be one of the concrete parameter classes, or the cast throws
			// InvalidCastException.
			set {
				if (value == null) {
					this.parametersHolder = null;
				}
				else {
					this.parametersHolder = new AdmWebUIDirectoryPropertiesSectionItemParamsHolder(
						(AdmWebUIDirectoryPropertiesSectionItemParams)value);
				}
			}
		}

		public IAdmWebUIDirectoryPropertiesSectionItemParams CreateParameters(
			ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM typeArg) {
			// Maps each listed parameter type to a new instance of its class; any other value
			// throws ArgumentOutOfRangeException.
			switch (typeArg) {
				case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECIONITEM_PARAMSTYPE_ACCOUNT_OPTIONS:
					return new AdmWebUIDirectoryPropertiesSectionItemAccountOptionsParams();
				case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECIONITEM_PARAMSTYPE_BOOL:
					return new AdmWebUIDirectoryPropertiesSectionItemBoolParams();
				case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECIONITEM_PARAMSTYPE_DN:
					return new AdmWebUIDirectoryPropertiesSectionItemDNParams();
				case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECIONITEM_PARAMSTYPE_PRIMARY_SECONDARY:
					return new AdmWebUIDirectoryPropertiesSectionItemPrimarySecondaryParams();
				case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECIONITEM_PARAMSTYPE_GROUPMANAGEDBY:
					return new AdmWebUIDirectoryPropertiesSectionItemGroupManagedByParams();
				case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECIONITEM_PARAMSTYPE_MULTILINE:
					return new AdmWebUIDirectoryPropertiesSectionItemMultilineParams();
				case ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECIONITEM_PARAMSTYPE_UNICODEPWD:
					return new AdmWebUIDirectoryPropertiesSectionItemUnicodePwdParams();
				default:
					throw new ArgumentOutOfRangeException("typeArg");
			}
		}

		protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children) {
			if (children == null) {
				throw new ArgumentNullException("children");
			}

			base.AddChildContainers(children);

			// Only items that have parameters contribute a child container, and that child is the
			// held parameter object itself rather than its holder.
			if (this.parametersHolder != null) {
				children.Add(this.parametersHolder.Instance);
			}
		}

		/// <summary>
		/// Serializer access to the raw holder. A missing parameters element leaves it null, which
		/// Parameters then reports as null.
		/// </summary>
		[XmlElement("parameters", Namespace = AdaxesXml.NamespaceUri)]
		public AdmWebUIDirectoryPropertiesSectionItemParamsHolder ParametersInternal {
			get { return this.parametersHolder; }
			set { this.parametersHolder = value; }
		}
	}
}
