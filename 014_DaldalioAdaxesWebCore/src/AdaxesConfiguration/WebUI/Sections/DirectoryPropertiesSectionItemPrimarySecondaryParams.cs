using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections
{
	/// <summary>
	/// Parameter for primary review rule.
	/// </summary>
	public class DirectoryPropertiesSectionItemPrimarySecondaryParams : DirectoryPropertiesSectionItemParams
	{
		private readonly bool displaySecondaryPropertyEnabled;

		/// <summary>
		/// Initializes a new instance of <see cref="DirectoryPropertiesSectionItemPrimarySecondaryParams"/> class.
		/// </summary>
		/// <param name="displaySecondaryPropertyEnabled">A value that indicates whether the secondary review rule property is displayed.</param>
		public DirectoryPropertiesSectionItemPrimarySecondaryParams(bool displaySecondaryPropertyEnabled)
		{
			this.displaySecondaryPropertyEnabled = displaySecondaryPropertyEnabled;
		}

		/// <summary>
		/// Gets type of the parameters.
		/// </summary>
		public override ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType
		{
			// Must match the id that DirectoryPropertyParametersJsonConverter maps back to this
			// class.
			get { return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmDirPropsParamsPrimarySecondary; }
		}

		/// <summary>
		/// Gets a value that indicates whether the secondary review rule property is displayed.
		/// </summary>
		/// <remarks>This parameter is mostly for future use, as secondary review rule property is not supported.</remarks>
		public bool DisplaySecondaryPropertyEnabled
		{
			get { return displaySecondaryPropertyEnabled; }
		}
	}
}
