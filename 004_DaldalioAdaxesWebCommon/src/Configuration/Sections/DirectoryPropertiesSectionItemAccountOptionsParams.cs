/*
 * Parameters for an account-options property item. They hold an ADS_USER_FLAG_ENUM value, a flags
 * enum, so several account options can be combined into one value.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Sections
{
	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
	using Daldalio.Adaxes.Web.Common.Configuration.Base;
	using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;


	public class DirectoryPropertiesSectionItemAccountOptionsParams :
		DirectoryPropertiesSectionItemParams
	{
		/// <summary>
		/// Stored as given; no combination of flags is rejected.
		/// </summary>
		private readonly ADS_USER_FLAG_ENUM accountOptions;


		public DirectoryPropertiesSectionItemAccountOptionsParams(ADS_USER_FLAG_ENUM accountOptions)
		{
			this.accountOptions = accountOptions;
		}


		public override ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType
		{
			get { return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMS_ACCOUNT_OPTIONS; }
		}


		public ADS_USER_FLAG_ENUM AccountOptions
		{
			get { return accountOptions; }
		}
	}
}
