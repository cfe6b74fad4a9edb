/*
 * A section of unrecognized kind. It keeps the common section data and reports the unknown
 * SectionType value.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Sections
{
	using System;
	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;


	[Serializable]
	public class UnknownDirectoryObjectViewSection :
		DirectoryObjectViewSection
	{
		public UnknownDirectoryObjectViewSection(string id, string title, string description, bool hiddenByDefault) :
			base(id, title, description, hiddenByDefault) {}


		public override ADM_WEBUI_SECTION_TYPE_ENUM SectionType
		{
			get { return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_UNKNOWN; }
		}
	}
}
