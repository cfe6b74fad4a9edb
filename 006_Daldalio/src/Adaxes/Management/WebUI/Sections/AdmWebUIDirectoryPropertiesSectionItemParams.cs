using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;

namespace Daldalio.Adaxes.Management.WebUI.Sections
{
	/// <exclude />
	public abstract class AdmWebUIDirectoryPropertiesSectionItemParams :
		AdmWebUIConfigurationSettingsContainer,
		IAdmWebUIDirectoryPropertiesSectionItemParams
	{
		/// <exclude />
		public abstract ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType { get; }
	}
}
