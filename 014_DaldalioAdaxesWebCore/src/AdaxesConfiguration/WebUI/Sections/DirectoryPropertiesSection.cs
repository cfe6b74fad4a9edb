using System;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections
{
	/// <summary>
	/// Represents the "Common Properties" WebUI object view section, which displays the predefined set of 
	/// some object's properties, including value types and properties of multiple related objects.
	/// </summary>
	public class DirectoryPropertiesSection : DirectoryObjectViewSection
	{
		/// <summary>
		/// Set only in the constructor, so the editable state is fixed for the life of the section.
		/// </summary>
		private bool isEditable;
		/// <summary>
		/// Never null: a null items array becomes an empty collection. The collection is a view
		/// over the caller's array, not a copy.
		/// </summary>
		private ReadOnlyCollection<DirectoryPropertiesSectionItem> items;

		/// <summary>
		/// Initializes a new instance of <see cref="DirectoryPropertiesSection"/> class.
		/// </summary>
		public DirectoryPropertiesSection(string id, string title, string description, bool hiddenByDefault,
			bool isEditable, DirectoryPropertiesSectionItem[] items)
			: base(id, title, description, hiddenByDefault)
		{
			this.isEditable = isEditable;
			this.items = new ReadOnlyCollection<DirectoryPropertiesSectionItem>(
				items ?? Array.Empty<DirectoryPropertiesSectionItem>());
		}

		/// <summary>
		/// Gets the section type.
		/// </summary>
		public override ADM_WEBUI_SECTION_TYPE_ENUM SectionType
		{
			// Must match the value that DirectoryObjectViewSectionJsonConverter maps to
			// DirectoryPropertiesSection.
			get { return ADM_WEBUI_SECTION_TYPE_ENUM.AdmWUSectTypeDirProps; }
		}

		/// <summary>
		/// Gets a value that indicates if any of the displayed properties can be modified.
		/// </summary>
		/// <value><value>True</value> if any of the displayed properties can be modified; <value>false</value> otherwise.</value>
		public bool IsEditable
		{
			get { return isEditable; }
		}

		/// <summary>
		/// Gets section items.
		/// </summary>
		public ReadOnlyCollection<DirectoryPropertiesSectionItem> Items
		{
			get { return items; }
		}
	}
}
