/*
 * A directory object view section of the additional-properties kind. It carries only the common
 * section data and adds a fixed SectionType value.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Sections
{
	using System;
	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;


	[Serializable]
	public class AdditionalPropertiesSection : DirectoryObjectViewSection
	{
		public AdditionalPropertiesSection(string id, string title, string description, bool hiddenByDefault) :
			base(id, title, description, hiddenByDefault) {}


		public override ADM_WEBUI_SECTION_TYPE_ENUM SectionType
		{
			get { return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_ADDITIONAL_PROPERTIES; }
		}
	}
}
