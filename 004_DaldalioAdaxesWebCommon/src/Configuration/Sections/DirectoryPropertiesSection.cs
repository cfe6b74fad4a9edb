/*
 * A section that lists directory properties as items, each with its own display parameters, and
 * records whether the section can be edited. The items are kept as a read-only view that always
 * exists.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Sections
{
	using System;
	using System.Collections.ObjectModel;
	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;


	[Serializable]
	public class DirectoryPropertiesSection :
		DirectoryObjectViewSection
	{
		private bool isEditable;
		private ReadOnlyCollection<DirectoryPropertiesSectionItem> items;


		public DirectoryPropertiesSection(string id, string title, string description, bool hiddenByDefault,
			bool isEditable, DirectoryPropertiesSectionItem[] items) :
			base(id, title, description, hiddenByDefault)

		{
			this.isEditable = isEditable;
			// A null array becomes an empty collection. Otherwise the caller's array is wrapped
			// rather than copied.
			this.items = new ReadOnlyCollection<DirectoryPropertiesSectionItem>(items ?? new DirectoryPropertiesSectionItem[0]);
		}


		public override ADM_WEBUI_SECTION_TYPE_ENUM SectionType
		{
			get { return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_DIRECTORY_PROPERTIES; }
		}


		public bool IsEditable
		{
			get { return isEditable; }
		}


		public ReadOnlyCollection<DirectoryPropertiesSectionItem> Items
		{
			get { return items; }
		}
	}
}
