/*
 * Stores whether TOTP is enabled and which enrollment application is used. The application is
 * serialized as an integer attribute named application through TotpApplicationInternal, because
 * the enum property itself is ignored by the serializer.
 */
using Daldalio.Adaxes.Management.WebInterface;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Interop.Adsi;
using AdaxesModels = Daldalio.Adaxes.Models;
namespace Daldalio.Adaxes.Management.WebInterface.SignIn
{
	using System.Xml;
	using System.Xml.Serialization;

	/// <summary>
	/// TOTP settings
	/// </summary>
	[XmlRoot("totpSettings", Namespace = "http://daldalio.com/adaxes")]
	public class SignInTotpSettings
	{
		private bool enabled;
		private ADM_TOTPENROLLMENTAPPLICATION_ENUM totpApplication;


		/// <summary>
		/// Specifies whether TOTP is enabled.
		/// </summary>
		[XmlAttribute("enabled")]
		public bool Enabled { get => enabled; set => enabled = value; }

		[XmlIgnore]
		public ADM_TOTPENROLLMENTAPPLICATION_ENUM TotpApplication
		{
			get => totpApplication;
			set => totpApplication = value;
		}

		[XmlAttribute("application")]
		public int TotpApplicationInternal
		{
			get
			{
				return (int)totpApplication;
			}
			set
			{
				// The enum cast does no range check, so a number read from XML that matches no
				// member is kept as is.
				totpApplication = (ADM_TOTPENROLLMENTAPPLICATION_ENUM)value;
			}
		}
	}
}
