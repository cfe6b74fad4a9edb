namespace Daldalio.Adaxes.Licensing
{
	using System;
	using System.IO;
	using System.Xml;
	using Daldalio.Adaxes.Resources;

	/// <summary>
	/// A license the service runs under, loaded from the license XML (see
	/// <see cref="AdaxesLicenseXmlDocument"/>) once its digital signature is verified.
	/// </summary>
	/// <remarks>
	/// The key that verifies license signatures is not part of this source tree, and none is made
	/// here: <see cref="LoadFromXml"/> rejects every license as not verified, so the service stays in
	/// evaluation mode or stops exactly as LicenseVerifier decides for a license that fails
	/// verification.
	/// </remarks>
	public class AdaxesLicense
	{
		private AdaxesLicenseXmlDocument document;

		/// <summary>
		/// Loads and verifies the license. Text that is not XML throws <see cref="XmlException"/>; a
		/// document that is not a signed license throws <see cref="InvalidLicenseException"/> with
		/// <see cref="LicensingStrings.ErrorInvalidLicenseKey"/>, and one whose signature is not
		/// verified with <see cref="LicensingStrings.ErrorLicenseNotVerified"/>.
		/// </summary>
		public void LoadFromXml(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException(nameof(stream));

			var xml = new XmlDocument { PreserveWhitespace = true };
			xml.Load(stream);

			XmlElement root = xml.DocumentElement;
			XmlElement signature = root == null ? null : root[AdaxesLicenseConstants.ElementDigitalSignature];
			if (root == null || root.Name != AdaxesLicenseConstants.ElementLicense
				|| signature == null || string.IsNullOrEmpty(signature.InnerText))
			{
				throw new InvalidLicenseException(InvalidLicenseExceptionType.Invalid, LicensingStrings.ErrorInvalidLicenseKey);
			}

			if (!IsSignatureVerified(root, signature))
			{
				throw new InvalidLicenseException(InvalidLicenseExceptionType.Invalid, LicensingStrings.ErrorLicenseNotVerified);
			}

			using (var reader = new XmlNodeReader(root))
			{
				this.document = (AdaxesLicenseXmlDocument)new System.Xml.Serialization.XmlSerializer(typeof(AdaxesLicenseXmlDocument)).Deserialize(reader);
			}
		}

		public string LicenseId
		{
			get { return this.document.Id; }
		}

		public DateTime IssueDate
		{
			get { return this.document.IssueDate ?? DateTime.MinValue; }
		}

		public string CommercialName
		{
			get { return this.document.CommercialName; }
		}

		public Version ProductVersion
		{
			get { return this.document.ProductVersion; }
		}

		public string OwnerName
		{
			get { return this.document.Owner; }
		}

		public string Company
		{
			get { return this.document.Company; }
		}

		public string Email
		{
			get { return this.document.Email; }
		}

		/// <summary>
		/// DateTime.MinValue when the license does not expire.
		/// </summary>
		public DateTime ExpireDate
		{
			get { return this.document.ExpirationDate ?? DateTime.MinValue; }
		}

		/// <summary>
		/// The issue date when the license names no end of upgrade protection.
		/// </summary>
		public DateTime UpgradeProtectionEndingDate
		{
			get { return this.document.UpgradeProtectionEndDate ?? this.IssueDate; }
		}

		public string Details
		{
			get { return this.document.Details; }
		}

		/// <summary>
		/// -1 when the number of users is not limited.
		/// </summary>
		public int AllowedUsersNumber
		{
			get { return this.document.AllowedUsersNumber; }
		}

		/// <summary>
		/// Verifying the signature takes the product's license verification key, which this source
		/// tree does not hold; without it no signature counts as verified.
		/// </summary>
		private static bool IsSignatureVerified(XmlElement license, XmlElement signature)
		{
			return false;
		}
	}
}
