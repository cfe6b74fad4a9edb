/*
 * Describes a section that lists directory properties as items in an item collection, plus an
 * editable flag. Constructors accept either ready items or bare property names, and names are
 * wrapped in new items without parameters. The item collection is exposed to callers as Items,
 * added as a child container, and serialized under an items element through ItemsInternal.
 */
namespace Daldalio.Adaxes.Management.WebUI.Sections {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Serialization;

	using Interop.Adsi.Management.WebUI.Sections;

	public class AdmWebUIDirectoryPropertiesSection :
		AdmWebUIDirectoryObjectViewSection, IAdmWebUIDirectoryPropertiesSection {
		private AdmWebUIDirectoryPropertiesSectionItemCollection items = new AdmWebUIDirectoryPropertiesSectionItemCollection();

		/// <summary>
		/// Defaults to true for the parameterless and three-argument constructors and for
		/// deserialized sections that lack the attribute. The constructors that take items or names
		/// but no isEditable argument pass false instead.
		/// </summary>
		private bool isEditable = true;

		public AdmWebUIDirectoryPropertiesSection() {
		}

		public AdmWebUIDirectoryPropertiesSection(string title, string description, bool hiddenByDefault) : base(title, description, hiddenByDefault) {
		}

		public AdmWebUIDirectoryPropertiesSection(string title, string description, bool hiddenByDefault,
			AdmWebUIDirectoryPropertiesSectionItem[] items) :
			this(title, description, hiddenByDefault, false, items) {
		}

		public AdmWebUIDirectoryPropertiesSection(string title, string description, bool hiddenByDefault,
			bool isEditable, AdmWebUIDirectoryPropertiesSectionItem[] items) : base(title, description, hiddenByDefault) {
			this.isEditable = isEditable;

			// A null array leaves the collection empty; null entries inside it are passed to Add
			// as they are.
			if (items != null) {
				items.ToList().ForEach(item => this.items.Add(item));
			}
		}

		public AdmWebUIDirectoryPropertiesSection(string title, string description, bool hiddenByDefault,
			string[] itemNames) :
			this(title, description, hiddenByDefault, false, itemNames) {
		}

		public AdmWebUIDirectoryPropertiesSection(string title, string description, bool hiddenByDefault,
			bool isEditable, string[] itemNames) : base(title, description, hiddenByDefault) {
			this.isEditable = isEditable;

			if (itemNames != null) {
				itemNames.ToList().ForEach(name => this.items.Add(new AdmWebUIDirectoryPropertiesSectionItem(name)));
			}
		}

		[XmlAttribute("isEditable")]
		public bool IsEditable {
			get { return this.isEditable; }
			set { this.isEditable = value; }
		}

		[XmlIgnore]
		public IAdmWebUIDirectoryPropertiesSectionItemCollection Items {
			get { return this.items; }
		}

		public override ADM_WEBUI_SECTION_TYPE_ENUM SectionType {
			get { return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_DIRECTORY_PROPERTIES; }
		}

		protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children) {
			if (children == null) {
				throw new ArgumentNullException("children");
			}

			base.AddChildContainers(children);

			children.Add(this.items);
		}

		[XmlArray("items", Namespace = AdaxesXml.NamespaceUri)]
		[XmlArrayItem("add", Type = typeof(AdmWebUIDirectoryPropertiesSectionItem))]
		public AdmWebUIDirectoryPropertiesSectionItemCollection ItemsInternal {
			get { return this.items; }
			// A null assignment from the serializer is replaced with an empty collection, so Items
			// and AddChildContainers do not get null from this field.
			set { this.items = value ?? new AdmWebUIDirectoryPropertiesSectionItemCollection(); }
		}
	}
}
