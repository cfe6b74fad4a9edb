/*
 * Holds the settings for showing account and password status as XML attributes. DisplayStatus is
 * kept out of the XML and stored as an integer through ObjectViewDisplayStatusInternal, which
 * shares the displayStatus field, so both properties always read and write the same value.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using Daldalio.Adaxes.Resources;
namespace Daldalio.Adaxes.Management.WebUI
{
	[XmlRoot("browsingAccountPasswordStatusSettings", Namespace="http://daldalio.com/adaxes")]
	public class AdmWebUIBrowsingAccountPasswordStatusSettings :
		AdmWebUIConfigurationSettingsContainer, IAdmWebUIBrowsingAccountPasswordStatusSettings
	{
		[XmlAttribute("displayStatusEnabled")]
		public bool DisplayStatusEnabled
		{
			get
			{
				return displayStatusEnabled;
			}
			set
			{
				displayStatusEnabled = value;
			}
		}
		private bool displayStatusEnabled;

		/// <summary>
		/// Excluded from XML; its value is persisted under the "displayStatus" attribute by
		/// ObjectViewDisplayStatusInternal.
		/// </summary>
		[XmlIgnore]
		public ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM DisplayStatus
		{
			get
			{
				return displayStatus;
			}
			set
			{
				displayStatus = value;
			}
		}
		private ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM displayStatus;

		[XmlAttribute("accountExpirationAfterDays")]
		public int AccountExpirationAfterDays
		{
			get
			{
				return accountExpirationAfterDays;
			}
			set
			{
				accountExpirationAfterDays = value;
			}
		}
		private int accountExpirationAfterDays;

		[XmlAttribute("passwordExpirationAfterDays")]
		public int PasswordExpirationAfterDays
		{
			get
			{
				return passwordExpirationAfterDays;
			}
			set
			{
				passwordExpirationAfterDays = value;
			}
		}
		private int passwordExpirationAfterDays;

		/// <summary>
		/// The cast does not validate, so any integer read from XML is stored as an enum value even
		/// when no enum member has that number.
		/// </summary>
		[XmlAttribute("displayStatus")]
		public int ObjectViewDisplayStatusInternal
		{
			get
			{
				return (int)displayStatus;
			}
			set
			{
				displayStatus = (ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM)value;
			}
		}
	}
}
