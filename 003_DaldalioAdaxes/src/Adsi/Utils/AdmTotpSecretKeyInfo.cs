using System;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi.Utils
{
	/// <summary>
	/// Contains information about user's TOTP secret key.
	/// </summary>
	[Serializable]
	public class AdmTotpSecretKeyInfo : IAdmTotpSecretKeyInfo
	{
		/// <summary>
		/// The values are fixed at construction and can only be read; none is checked, so any may
		/// be null.
		/// </summary>
		private string secretKey;
		private string userPrincipalName;
		private string barcodeUrl;

		/// <summary>
		/// Initializes a new instance of <see cref="AdmTotpSecretKeyInfo"/> class.
		/// </summary>
		public AdmTotpSecretKeyInfo(string secretKey, string userPrincipalName, string barcodeUrl)
		{
			this.secretKey = secretKey;
			this.userPrincipalName = userPrincipalName;
			this.barcodeUrl = barcodeUrl;
		}

		public string SecretKey
		{
			get { return this.secretKey; }
		}

		/// <summary>
		/// Returns the user principal name passed to the constructor.
		/// </summary>
		public string Username
		{
			get { return this.userPrincipalName; }
		}

		public string BarcodeUrl
		{
			get { return this.barcodeUrl; }
		}
	}
}
