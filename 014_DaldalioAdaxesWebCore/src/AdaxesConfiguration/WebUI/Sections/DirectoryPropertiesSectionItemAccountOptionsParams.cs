using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections
{
	/// <summary>
	/// Parameter for account options properties.
	/// </summary>
	public class DirectoryPropertiesSectionItemAccountOptionsParams : DirectoryPropertiesSectionItemParams
	{
		/// <summary>
		/// A flags value, so several account options can be set at once.
		/// </summary>
		private readonly ADS_USER_FLAG_ENUM accountOptions;

		/// <summary>
		/// Initializes a new instance of <see cref="DirectoryPropertiesSectionItemAccountOptionsParams"/> class.
		/// </summary>
		/// <param name="accountOptions">Possible account options bit flags.</param>
		public DirectoryPropertiesSectionItemAccountOptionsParams(ADS_USER_FLAG_ENUM accountOptions) 
		{
			this.accountOptions = accountOptions;
		}

		/// <summary>
		/// Gets type of the parameters.
		/// </summary>
		public override ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType
		{
			// Must match the id that DirectoryPropertyParametersJsonConverter maps back to this
			// class.
			get { return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmDirPropsParamsAcctOpts; }
		}

		/// <summary>
		/// Gets account options bit flags.
		/// </summary>
		public ADS_USER_FLAG_ENUM AccountOptions
		{
			get { return accountOptions; }
		}
	}
}
