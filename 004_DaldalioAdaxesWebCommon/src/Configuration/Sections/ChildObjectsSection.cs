/*
 * Describes a child-objects section of a directory object view. On top of the common section data,
 * it carries filter settings and a column customization.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Sections
{
	using System;
	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
	using Daldalio.Adaxes.Web.Common.Configuration.Base;


	public class ChildObjectsSection :
		DirectoryObjectViewSection
	{
		private ChildObjectsFilterSettings filterSettings;
		private readonly ColumnSettingsCustomization columnsCustomization;


		public ChildObjectsSection(string id, string title, string description, bool hiddenByDefault,
			ChildObjectsFilterSettings filterSettings, ColumnSettingsCustomization columnsCustomization) :
			base(id, title, description, hiddenByDefault)
		{
			// The filter settings are required. The column customization is not checked and may be
			// null, so readers of ColumnsCustomization must allow for that.
			if (filterSettings == null)
				throw new ArgumentNullException("filterSettings");

			this.filterSettings = filterSettings;
			this.columnsCustomization = columnsCustomization;
		}


		public override ADM_WEBUI_SECTION_TYPE_ENUM SectionType
		{
			get { return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_CHILD_OBJECTS; }
		}


		public ChildObjectsFilterSettings FilterSettings
		{
			get { return filterSettings; }
		}


		public ColumnSettingsCustomization ColumnsCustomization
		{
			get { return columnsCustomization; }
		}
	}
}
