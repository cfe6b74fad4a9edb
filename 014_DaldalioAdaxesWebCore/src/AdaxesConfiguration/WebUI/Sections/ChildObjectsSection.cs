/*
 * Holds a child-objects view section: the base id, title, description and hidden flag, plus filter
 * settings and column customization, both exposed read-only. Its section type is the value the
 * section JSON converter maps back to this class.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections
{
	public class ChildObjectsSection : DirectoryObjectViewSection
	{
		private ChildObjectsFilterSettings filterSettings;
		private readonly ColumnSettingsCustomization columnsCustomization;

		public ChildObjectsSection(string id, string title, string description, bool hiddenByDefault,
			ChildObjectsFilterSettings filterSettings, ColumnSettingsCustomization columnsCustomization) :
			base(id, title, description, hiddenByDefault)
		{
			// A null filterSettings throws before any field is assigned, so FilterSettings never
			// returns null. columnsCustomization is stored unchecked and may be null.
			if (filterSettings == null)
				throw new ArgumentNullException("filterSettings");
			this.filterSettings = filterSettings;
			this.columnsCustomization = columnsCustomization;
		}

		public override ADM_WEBUI_SECTION_TYPE_ENUM SectionType
		{
			get { return ADM_WEBUI_SECTION_TYPE_ENUM.AdmWUSectTypeChildObjects; }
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
