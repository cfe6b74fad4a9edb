using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections
{
	/// <summary>
	/// Unknown properties parameters.
	/// </summary>
	public class DirectoryPropertiesSectionItemUnknownParams : DirectoryPropertiesSectionItemParams
	{
		/// <summary>
		/// Gets type of the parameters.
		/// </summary>
		public override ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType
		{
			// Placeholder type that carries no settings. The converter maps the unknown id to it
			// so that such items still load.
			get { return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmDirPropsParamsUnknown; }
		}
	}
}
