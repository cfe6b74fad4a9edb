namespace Daldalio.Adaxes
{
	using System;
	using System.Globalization;
	using System.IO;
	using System.Xml;
	using Daldalio.Adaxes.Adsi;

	/// <summary>
	/// Reads the init file the installer writes beside the service assembly: a single
	/// <c>serviceInit</c> element whose attributes hold the values (serviceAdminSid in SDDL form,
	/// installationId, replicationSource, webInterfaceUrl, culture). Without the file every value is
	/// null. The file is read once, when the reader is created.
	/// </summary>
	public class InitFileReader : IInitFile
	{
		public const string FileName = "ServiceInit.xml";

		private const string elementServiceInit = "serviceInit";
		private const string attributeServiceAdminSid = "serviceAdminSid";
		private const string attributeInstallationId = "installationId";
		private const string attributeReplicationSource = "replicationSource";
		private const string attributeWebInterfaceUrl = "webInterfaceUrl";
		private const string attributeCulture = "culture";

		private readonly string serviceAdminSid;
		private readonly string serviceInstallationId;
		private readonly string backendReplicationSource;
		private readonly string webInterfaceUrl;
		private readonly CultureInfo culture;

		public InitFileReader()
			: this(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileName))
		{
		}

		public InitFileReader(string filePath)
		{
			if (!File.Exists(filePath))
			{
				return;
			}

			XmlDocument document = new XmlDocument();
			document.Load(filePath);
			XmlElement root = document.DocumentElement;
			if (root == null || root.Name != elementServiceInit)
			{
				return;
			}

			serviceAdminSid = GetAttribute(root, attributeServiceAdminSid);
			serviceInstallationId = GetAttribute(root, attributeInstallationId);
			backendReplicationSource = GetAttribute(root, attributeReplicationSource);
			webInterfaceUrl = GetAttribute(root, attributeWebInterfaceUrl);
			string cultureName = GetAttribute(root, attributeCulture);
			culture = cultureName == null ? null : CultureInfo.GetCultureInfo(cultureName);
		}

		/// <summary>
		/// Made from its SDDL form when asked for (by the first start's backend step), not when the
		/// file is read.
		/// </summary>
		public Sid ServiceAdminSid
		{
			get { return serviceAdminSid == null ? null : new Sid(serviceAdminSid); }
		}

		public string ServiceInstallationId
		{
			get { return serviceInstallationId; }
		}

		public string BackendReplicationSource
		{
			get { return backendReplicationSource; }
		}

		public string WebInterfaceUrl
		{
			get { return webInterfaceUrl; }
		}

		public CultureInfo Culture
		{
			get { return culture; }
		}

		/// <summary>
		/// An attribute that is missing or empty counts as not written.
		/// </summary>
		private static string GetAttribute(XmlElement element, string name)
		{
			string value = element.GetAttribute(name);
			return String.IsNullOrEmpty(value) ? null : value;
		}
	}
}
