/*
 * Parameters used when an item's kind is unrecognized. They hold no data beyond the unknown
 * ParametersType value.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Sections
{
	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;


	public class DirectoryPropertiesSectionItemUnknownParams :
		DirectoryPropertiesSectionItemParams
	{
		public override ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType
		{
			get { return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_UNKNOWN_PARAMS; }
		}
	}
}
