/*
 * Base for all item parameter kinds. Each subclass reports which kind it is through
 * ParametersType.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Sections
{
	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;


	public abstract class DirectoryPropertiesSectionItemParams
	{
		public abstract ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType { get; }
	}
}
