using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections
{
	/// <summary>
	/// Represents properties parameters of <see cref="DirectoryPropertiesSection"/>.
	/// </summary>
	public abstract class DirectoryPropertiesSectionItemParams
	{

		/// <summary>
		/// Gets type of the parameters.
		/// </summary>
		public abstract ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType { get; }
	}
}
