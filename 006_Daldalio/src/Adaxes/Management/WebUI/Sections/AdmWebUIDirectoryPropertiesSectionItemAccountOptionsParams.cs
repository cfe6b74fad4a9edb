/*
 * Parameters for an item that shows account options, holding a set of user flag values that
 * callers read and write as the enum.
 */
namespace Daldalio.Adaxes.Management.WebUI.Sections {
	using Interop.Adsi.Management.WebUI.Sections;
	using Interop.Adsi.PersistentObjects;

	public class AdmWebUIDirectoryPropertiesSectionItemAccountOptionsParams :
		AdmWebUIDirectoryPropertiesSectionItemParams,
		IAdmWebUIDirectoryPropertiesSectionItemAccountOptionsParams {
		private ADS_USER_FLAG_ENUM accountOptions;

		public override ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType {
			get { return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECIONITEM_PARAMSTYPE_ACCOUNT_OPTIONS; }
		}

		[System.Xml.Serialization.XmlIgnore]
		public ADS_USER_FLAG_ENUM AccountOptions {
			get { return this.accountOptions; }
			set { this.accountOptions = value; }
		}

		/// <summary>
		/// Serializes the flags as a plain integer attribute. The value is cast both ways without
		/// checking, so combined flags and unlisted bits survive the round trip.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("accountOptions")]
		public int AccountOptionsInternal {
			get { return (int)this.accountOptions; }
			set { this.accountOptions = (ADS_USER_FLAG_ENUM)value; }
		}
	}
}
