/*
 * Parameters for a property item shown as a primary value. They hold only whether the secondary
 * property is displayed alongside it.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Sections
{
	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
	using Daldalio.Adaxes.Web.Common.Configuration.Base;


	public class DirectoryPropertiesSectionItemPrimarySecondaryParams :
		DirectoryPropertiesSectionItemParams
	{
		private readonly bool displaySecondaryPropertyEnabled;


		public DirectoryPropertiesSectionItemPrimarySecondaryParams(bool displaySecondaryPropertyEnabled)
		{
			this.displaySecondaryPropertyEnabled = displaySecondaryPropertyEnabled;
		}


		public override ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType
		{
			get { return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMS_PRIMARY_SECONDARY; }
		}


		public bool DisplaySecondaryPropertyEnabled
		{
			get { return displaySecondaryPropertyEnabled; }
		}
	}
}
