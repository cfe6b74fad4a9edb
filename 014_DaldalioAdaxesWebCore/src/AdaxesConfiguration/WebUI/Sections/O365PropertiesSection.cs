using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.O365;
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections
{
	/// <summary>
	/// Represents configuration of the 'O365 Properties' tab in the objects view page.
	/// </summary>
	/// <remarks>
	/// The properties of the class must reflect the properties of <c>IAdmWebUIO365PropertiesSection</c> object.
	/// </remarks>
	public class O365PropertiesSection : DirectoryObjectViewSection
	{
		private readonly bool isEditable;
		/// <summary>
		/// Not reassigned after the constructor, which rejects null, so Parameters is never null.
		/// </summary>
		private O365PropertiesSettings parameters;

		/// <summary>
		/// Initializes a new instance of the <see cref="WebUI.O365PropertiesSection"/> class.
		/// </summary>
		/// <param name="id">Identifier of the section.</param>
		/// <param name="title">Display name of the section, may include placeholders substituted
		/// with for the current object if used on the Web page.</param>
		/// <param name="description">Description of the section, may include placeholders substituted
		/// with for the current object if used on the Web page.</param>
		/// <param name="hiddenByDefault">Specifies whether the section should initially be hidden
		/// on the Web page.</param>
		/// <param name="isEditable">Specifies whether properties displayed in the objects view page are editable in html.</param>
		/// <param name="parameters">Settings for the section properties.</param>
		public O365PropertiesSection(string id, string title, string description, bool hiddenByDefault, bool isEditable, O365PropertiesSettings parameters) : base(id, title, description, hiddenByDefault)
		{
			// O365PropertiesSettings in turn requires licenses, so Parameters.Licenses can be read
			// without null checks.
			if (parameters == null)
			{
				throw new ArgumentNullException("parameters");
			}
			this.isEditable = isEditable;
			this.parameters = parameters;
		}

		/// <inheritdoc/>
		public override ADM_WEBUI_SECTION_TYPE_ENUM SectionType
		{
			get { return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_O365_PROPERTIES; }
		}

		/// <summary>
		/// Gets a value indicating whether properties displayed in the objects view page are editable in html.
		/// </summary>
		public bool IsEditable
		{
			get { return this.isEditable; }
		}

		/// <summary>
		/// Gets settings for the section properties.
		/// </summary>
		public O365PropertiesSettings Parameters
		{
			get { return this.parameters; }
		}
	}
}
