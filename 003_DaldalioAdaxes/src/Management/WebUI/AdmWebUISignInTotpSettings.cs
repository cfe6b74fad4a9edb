/*
 * Keeps the TOTP sign-in switch and the enrollment application; XmlSerializer writes both as
 * attributes, with the enum property ignored and carried instead by an int proxy.
 */
using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI
{
	[XmlRootAttribute("totpSettings", Namespace = Constants.NamespaceUri)]
	[Serializable]
	public class AdmWebUISignInTotpSettings : Interop.Adsi.Management.WebUI.IAdmWebUISignInTotpSettings
	{
		#region Properties

		private bool enabled;
		[XmlAttribute(AttributeName = "enabled")]
		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		Interop.Adsi.ADM_TOTPENROLLMENTAPPLICATION_ENUM totpApplication;
		[XmlIgnore]
		public Interop.Adsi.ADM_TOTPENROLLMENTAPPLICATION_ENUM TotpApplication
		{
			get { return totpApplication; }
			set { totpApplication = value; }
		}

		/// <summary>
		/// Proxy for TotpApplication: it writes the enum's numeric value and casts any int back
		/// without checking that it is a defined member.
		/// </summary>
		[XmlAttribute(AttributeName = "application")]
		public int TotpApplicationInternal
		{
			get { return (int)totpApplication; }
			set { totpApplication = (Interop.Adsi.ADM_TOTPENROLLMENTAPPLICATION_ENUM)value; }
		}

		#endregion
	}
}
