/*
 * Chooses the concrete web UI section class for a DirectoryObjectViewSection from its
 * "SectionType" property, an ADM_WEBUI_SECTION_TYPE_ENUM value. The shared base converter loads
 * the JSON object and deserializes it as the returned class.
 */
using System;
using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Web.Common.Configuration.Sections;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections;

namespace Daldalio.Adaxes.Web.Common.Utils.Json
{
	public class DirectoryObjectViewSectionConverter :
		AbstractClassConverter<DirectoryObjectViewSection, ADM_WEBUI_SECTION_TYPE_ENUM>
	{
		protected override String PropertyName
		{
			get { return "SectionType"; }
		}

		protected override Type TryDetermineType(ADM_WEBUI_SECTION_TYPE_ENUM typeId)
		{
			switch (typeId)
			{
				// The UNKNOWN member is mapped to its own class rather than rejected, so only
				// values outside these eight cases fail in the base converter.
				case ADM_WEBUI_SECTION_TYPE_ENUM.ADSI_WEBUI_SECTION_UNKNOWN:
					return typeof (UnknownDirectoryObjectViewSection);
				case ADM_WEBUI_SECTION_TYPE_ENUM.ADSI_WEBUI_SECTION_DIRECTORY_PROPERTIES:
					return typeof (DirectoryPropertiesSection);
				case ADM_WEBUI_SECTION_TYPE_ENUM.ADSI_WEBUI_SECTION_ADDITIONAL_PROPERTIES:
					return typeof (AdditionalPropertiesSection);
				case ADM_WEBUI_SECTION_TYPE_ENUM.ADSI_WEBUI_SECTION_MEMBER_OF:
					return typeof (MemberOfSection);
				case ADM_WEBUI_SECTION_TYPE_ENUM.ADSI_WEBUI_SECTION_MEMBERS:
					return typeof (MembersSection);
				case ADM_WEBUI_SECTION_TYPE_ENUM.ADSI_WEBUI_SECTION_EXCHANGE_PROPERTIES:
					return typeof (ExchangePropertiesSection);
				case ADM_WEBUI_SECTION_TYPE_ENUM.ADSI_WEBUI_SECTION_365_PROPERTIES:
					return typeof (O365PropertiesSection);
				case ADM_WEBUI_SECTION_TYPE_ENUM.ADSI_WEBUI_SECTION_CHILD_OBJECTS:
					return typeof(ChildObjectsSection);
				default:
					return null;
			}
		}
	}
}
