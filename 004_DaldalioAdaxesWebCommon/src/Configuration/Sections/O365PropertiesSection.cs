/*
 * A section showing Office 365 properties. It holds an editable flag and the required settings
 * object, which is exposed without a setter.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Sections
{
	using System;
	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
	using Daldalio.Adaxes.Web.Common.Configuration.O365;


	[Serializable]
	public class O365PropertiesSection :
		DirectoryObjectViewSection
	{
		private readonly bool isEditable;
		private O365PropertiesSettings parameters;


		public O365PropertiesSection(string id, string title, string description, bool hiddenByDefault,
			bool isEditable, O365PropertiesSettings parameters) :
			base(id, title, description, hiddenByDefault)
		{
			// Required at construction. No setter exists, so the reference stays fixed for the
			// life of the section.
			if (parameters == null)
				throw new ArgumentNullException("parameters");

			this.isEditable = isEditable;
			this.parameters = parameters;
		}


		public override ADM_WEBUI_SECTION_TYPE_ENUM SectionType
		{
			get { return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_O365_PROPERTIES; }
		}


		public bool IsEditable
		{
			get { return isEditable; }
		}


		public O365PropertiesSettings Parameters
		{
			get { return parameters; }
		}
	}
}
