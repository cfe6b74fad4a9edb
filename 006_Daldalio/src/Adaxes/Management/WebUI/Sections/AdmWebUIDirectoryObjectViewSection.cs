/*
 * Abstract base for every view section, storing a title, a description, a hidden-by-default flag
 * and an identifier, all written as XML attributes. Subclasses supply the section type. The
 * identifier is a nullable Guid created lazily, and Id returns it in the hyphenated D format.
 */
namespace Daldalio.Adaxes.Management.WebUI.Sections {
	using System;
	using System.Globalization;
	using System.Xml.Serialization;

	using Interop.Adsi.Management.WebUI.Sections;

	public abstract class AdmWebUIDirectoryObjectViewSection :
		AdmWebUIConfigurationSettingsContainer, IAdmWebUIDirectoryObjectViewSection {
		internal const string IdAttrName = "id";
		internal const string TitleAttrName = "title";
		internal const string DescriptionAttrName = "description";
		internal const string HiddenByDefaultAttrName = "hiddenByDefault";
		
		private Guid? id;

		private string title;
		private string description;
		private bool hiddenByDefault;
		
		protected AdmWebUIDirectoryObjectViewSection() {
		}

		protected AdmWebUIDirectoryObjectViewSection(string title, string description, bool hiddenByDefault) {
			this.title = title;
			this.description = description;
			this.hiddenByDefault = hiddenByDefault;
		}
		
		public string Id {
			get { return this.IdInternal.ToString("D", CultureInfo.InvariantCulture); }
		}

		[XmlAttribute(TitleAttrName)]
		public string Title {
			get { return this.title; }
			set { this.title = value; }
		}

		[XmlAttribute(DescriptionAttrName)]
		public string Description {
			get { return this.description; }
			set { this.description = value; }
		}

		[XmlAttribute(HiddenByDefaultAttrName)]
		public bool HiddenByDefault {
			get { return this.hiddenByDefault; }
			set { this.hiddenByDefault = value; }
		}

		[XmlIgnore]
		public abstract ADM_WEBUI_SECTION_TYPE_ENUM SectionType { get; }

		/// <summary>
		/// The first read of an unset id generates a new Guid and keeps it, so Id, IdInternal and
		/// serialization all see the same value afterwards. A deserialized id attribute sets the
		/// field and prevents generation. Reading Id fixes the identifier just as reading
		/// IdInternal does.
		/// </summary>
		[XmlAttribute(IdAttrName)]
		public Guid IdInternal {
			get {
				if (!this.id.HasValue) {
					this.id = Guid.NewGuid();
				}

				return this.id.Value;
			}
			set { this.id = value; }
		}
	}
}
