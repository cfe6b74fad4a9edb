/*
 * Reads a license XML file through XmlSerializer and exposes its contents as typed values. Each
 * typed value sits in a private field that the serializer reaches through a paired string
 * property, and that property's setter parses the XML text with a nested mapper class. Malformed
 * dates or versions therefore fail during LoadFromXml, not later. IssuedFor and AllowedUsersNumber
 * are recomputed on every read from the stored fields, so they reflect any later changes to those
 * fields.
 */
namespace Daldalio.Adaxes.Licensing
{
	using System;
	using System.Globalization;
	using System.IO;
	using System.Xml.Serialization;

	[XmlRoot("license")]
	public class AdaxesLicenseXmlDocument
	{
		private string id;
		private LicenseType type;
		private DateTime? issueDate;
		private string commercialName;
		private Version productVersion;
		private string owner;
		private string company;
		private string email;
		private DateTime? expirationDate;
		private DateTime? upgradeProtectionEndDate;
		private string details;
		private AdaxesLicenseXmlDocumentFeature[] features;

		[XmlElement("id")]
		public string Id
		{
			get { return this.id; }
			set { this.id = value; }
		}

		[XmlIgnore]
		internal LicenseType Type
		{
			get { return this.type; }
			set { this.type = value; }
		}

		/// <summary>
		/// Matches "Standard" and "Unlimited" in any letter case; any other text, including a
		/// missing element, becomes LicenseType.Unknown, and Unknown is written back as null.
		/// </summary>
		[XmlElement("type")]
		public string TypeInternal
		{
			get { return LicenseTypeStringMapper.MapLicenseTypeToString(this.type); }
			set { this.type = LicenseTypeStringMapper.MapStringToLicenseType(value); }
		}

		[XmlIgnore]
		public DateTime? IssueDate
		{
			get { return this.issueDate; }
			set { this.issueDate = value; }
		}

		/// <summary>
		/// An empty or missing element gives a null IssueDate.
		/// </summary>
		[XmlElement("issueDate")]
		public string IssueDateInternal
		{
			get { return DateTimeStringMapper.MapDateToString(this.issueDate); }
			set { this.issueDate = DateTimeStringMapper.MapStringToDate(value); }
		}

		[XmlElement("commercialname")]
		public string CommercialName
		{
			get { return this.commercialName; }
			set { this.commercialName = value; }
		}

		[XmlIgnore]
		public Version ProductVersion
		{
			get { return this.productVersion; }
			set { this.productVersion = value; }
		}

		[XmlElement("productversion")]
		public string ProductVersionInternal
		{
			get { return VersionStringMapper.MapVersionToString(this.productVersion); }
			set { this.productVersion = VersionStringMapper.MapStringToVersion(value); }
		}

		/// <summary>
		/// Uses the commercial name when it is not empty, otherwise Major.Minor of the product
		/// version (3.7.1 gives "3.7"), otherwise an empty string.
		/// </summary>
		[XmlIgnore]
		public string IssuedFor
		{
			get { return this.GetIssuedFor(); }
		}

		[XmlElement("ownername")]
		public string Owner
		{
			get { return this.owner; }
			set { this.owner = value; }
		}

		[XmlElement("company")]
		public string Company
		{
			get { return this.company; }
			set { this.company = value; }
		}

		[XmlElement("email")]
		public string Email
		{
			get { return this.email; }
			set { this.email = value; }
		}

		[XmlIgnore]
		public DateTime? ExpirationDate
		{
			// DateTime.MinValue is treated as having no expiration and reported as null. Object
			// Equals works here because a nullable that has a value boxes to a plain DateTime.
			get
			{
				var value = this.expirationDate;
				if (Equals(value, DateTime.MinValue))
					return null;

				return value;
			}

			set { this.expirationDate = value; }
		}

		[XmlElement("notafter")]
		public string ExpirationDateInternal
		{
			get { return DateTimeStringMapper.MapDateToString(this.expirationDate); }
			set { this.expirationDate = DateTimeStringMapper.MapStringToDate(value); }
		}

		[XmlIgnore]
		public DateTime? UpgradeProtectionEndDate
		{
			// An end date equal to the issue date is reported as null, meaning no upgrade
			// protection. When both dates are null, the lifted == is true, so the result is null
			// either way.
			get
			{
				var ograde = this.upgradeProtectionEndDate;
				if (ograde == this.issueDate)
					return null;

				return this.upgradeProtectionEndDate;
			}

			set { this.upgradeProtectionEndDate = value; }
		}

		[XmlElement("upgradeprotection")]
		public string UpgradeProtectionEndDateInternal
		{
			get { return DateTimeStringMapper.MapDateToString(this.upgradeProtectionEndDate); }
			set { this.upgradeProtectionEndDate = DateTimeStringMapper.MapStringToDate(value); }
		}

		[XmlElement("details")]
		public string Details
		{
			get { return this.details; }
			set { this.details = value; }
		}

		[XmlArray("features")]
		[XmlArrayItem("feature")]
		public AdaxesLicenseXmlDocumentFeature[] Features
		{
			get { return this.features; }
			set { this.features = value; }
		}

		[XmlIgnore]
		public int AllowedUsersNumber
		{
			get { return this.GetAllowedUserNumber(); }
		}

		// Helpers
		private static class DateTimeStringMapper
		{
			public static DateTime? MapStringToDate(string value)
			{
				if (string.IsNullOrEmpty(value))
					return null;

				var result = DateTime.Parse(value, CultureInfo.InvariantCulture);
				return result;
			}

			public static string MapDateToString(DateTime? value)
			{
				if (!value.HasValue)
					return null;

				// Uses the short date pattern of the current culture.
				return value.Value.ToString("d", CultureInfo.CurrentCulture);
			}
		}

		private static class LicenseTypeStringMapper
		{
			public static LicenseType MapStringToLicenseType(string value)
			{
				const string standard = "Standard";
				if (string.Equals(value, standard, StringComparison.OrdinalIgnoreCase))
					return LicenseType.Standard;

				const string unlimited = "Unlimited";
				if (string.Equals(value, unlimited, StringComparison.OrdinalIgnoreCase))
					return LicenseType.Unlimited;

				return LicenseType.Unknown;
			}

			public static string MapLicenseTypeToString(LicenseType value)
			{
				switch (value)
				{
					case LicenseType.Standard:
						return "Standard";
					case LicenseType.Unlimited:
						return "Unlimited";
				}

				return null;
			}
		}

		private static class VersionStringMapper
		{
			public static Version MapStringToVersion(string value)
			{
				if (string.IsNullOrEmpty(value))
					return null;

				// Text not in the form Major.Minor with optional build and revision (for example
				// 3.7.1) makes the Version constructor throw.
				return new Version(value);
			}

			public static string MapVersionToString(Version value)
			{
				if (value == null)
					return string.Empty;

				return value.ToString();
			}
		}

		public static AdaxesLicenseXmlDocument LoadFromXml(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException(nameof(stream));

			// A new serializer is built on each call, and the root element must be "license".
			var serializer = new XmlSerializer(typeof(AdaxesLicenseXmlDocument));
			var xml = (AdaxesLicenseXmlDocument)serializer.Deserialize(stream);
			return xml;
		}

		private string GetIssuedFor()
		{
			if (!string.IsNullOrEmpty(this.commercialName))
				return this.commercialName;

			var productVersion = this.productVersion;
			if (productVersion != null)
				return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", productVersion.Major, productVersion.Minor);

			return string.Empty;
		}

		private int GetAllowedUserNumber()
		{
			if (this.type == LicenseType.Unlimited)
				return -1;

			if (this.features == null)
				return -1;

			AdaxesLicenseXmlDocumentFeature userNumberFeatureDefenition = null;
			// The first feature named exactly "user.number" wins; this comparison is ordinal and
			// case-sensitive.
			foreach (var feature in this.features)
			{
				if (string.Equals(feature.Name, "user.number"))
				{
					userNumberFeatureDefenition = feature;
					break;
				}
			}

			if (userNumberFeatureDefenition == null)
				return -1;

			int result;
			// Accepts only a plain integer with an optional sign and surrounding whitespace, so
			// "250" gives 250.
			if (int.TryParse(userNumberFeatureDefenition.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
				return result;

			return -1;
		}
	}
}
