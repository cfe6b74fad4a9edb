// A stand-in for the maker's SAML metadata library (Daldalio.Saml.Metadata), which is not available:
// reads an identity provider's SAML 2.0 metadata (an EntityDescriptor, or the first EntityDescriptor
// with an IDPSSODescriptor in an EntitiesDescriptor). The signature of the metadata is not checked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;

namespace Daldalio.Saml.Metadata
{
	public static class MetadataLoader
	{
		private const string MetadataNamespace = "urn:oasis:names:tc:SAML:2.0:metadata";
		private const string SignatureNamespace = "http://www.w3.org/2000/09/xmldsig#";
		private const string HttpPostBinding = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST";

		/// <summary>Downloads the metadata at the URL (HTTPS certificates are checked as ServicePointManager says).</summary>
		/// <param name="ignoreSelfSigned">Only false is taken: the stand-in checks no metadata signature to ignore.</param>
		public static EntityDescriptor LoadIdp(string metadataUrl, bool ignoreSelfSigned)
		{
			if (string.IsNullOrEmpty(metadataUrl))
				throw new ArgumentNullException(nameof(metadataUrl));
			if (ignoreSelfSigned)
				throw new NotSupportedException("Ignoring self-signed metadata signatures is not supported.");

			byte[] data;
			using (var client = new WebClient())
			{
				data = client.DownloadData(metadataUrl);
			}
			using (var stream = new MemoryStream(data))
			using (XmlReader reader = XmlReader.Create(stream, ReaderSettings()))
			{
				return ReadIdp(reader);
			}
		}

		/// <summary>Reads the metadata from its XML text.</summary>
		/// <param name="ignoreSelfSigned">Only false is taken: the stand-in checks no metadata signature to ignore.</param>
		public static EntityDescriptor BuildIdp(string metadataXml, bool ignoreSelfSigned)
		{
			if (string.IsNullOrEmpty(metadataXml))
				throw new ArgumentNullException(nameof(metadataXml));
			if (ignoreSelfSigned)
				throw new NotSupportedException("Ignoring self-signed metadata signatures is not supported.");

			using (var text = new StringReader(metadataXml))
			using (XmlReader reader = XmlReader.Create(text, ReaderSettings()))
			{
				return ReadIdp(reader);
			}
		}

		private static XmlReaderSettings ReaderSettings()
		{
			return new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
		}

		private static EntityDescriptor ReadIdp(XmlReader reader)
		{
			var document = new XmlDocument { XmlResolver = null };
			document.Load(reader);

			XmlElement root = document.DocumentElement;
			var entities = new List<XmlElement>();
			if (IsMetadata(root, "EntityDescriptor"))
				entities.Add(root);
			else if (IsMetadata(root, "EntitiesDescriptor"))
				entities.AddRange(Children(root, MetadataNamespace, "EntityDescriptor"));
			else
				throw new FormatException("The XML is not SAML 2.0 metadata.");

			foreach (XmlElement entity in entities)
			{
				XmlElement idp = First(Children(entity, MetadataNamespace, "IDPSSODescriptor"));
				if (idp != null)
					return ReadIdp(entity, idp);
			}
			throw new FormatException("The metadata describes no identity provider.");
		}

		private static EntityDescriptor ReadIdp(XmlElement entity, XmlElement idp)
		{
			string entityId = entity.GetAttribute("entityID");
			if (string.IsNullOrEmpty(entityId))
				throw new FormatException("The metadata names no entityID.");

			XmlElement signOn = PreferPost(Children(idp, MetadataNamespace, "SingleSignOnService"));
			if (signOn == null || string.IsNullOrEmpty(signOn.GetAttribute("Location")))
				throw new FormatException("The metadata names no SingleSignOnService of the identity provider.");

			Uri logoutResponseUrl = null;
			XmlElement logout = PreferPost(Children(idp, MetadataNamespace, "SingleLogoutService"));
			if (logout != null)
			{
				string location = logout.GetAttribute("ResponseLocation");
				if (string.IsNullOrEmpty(location))
					location = logout.GetAttribute("Location");
				if (!string.IsNullOrEmpty(location))
					logoutResponseUrl = new Uri(location);
			}

			var certificates = new List<byte[]>();
			foreach (XmlElement key in Children(idp, MetadataNamespace, "KeyDescriptor"))
			{
				string use = key.GetAttribute("use");
				if (use.Length != 0 && use != "signing")
					continue;
				foreach (XmlElement keyInfo in Children(key, SignatureNamespace, "KeyInfo"))
				foreach (XmlElement x509Data in Children(keyInfo, SignatureNamespace, "X509Data"))
				foreach (XmlElement certificate in Children(x509Data, SignatureNamespace, "X509Certificate"))
				{
					string base64 = string.Concat(certificate.InnerText.Split((char[]) null, StringSplitOptions.RemoveEmptyEntries));
					if (base64.Length != 0)
						certificates.Add(Convert.FromBase64String(base64));
				}
			}

			return new EntityDescriptor(entityId, new Uri(signOn.GetAttribute("Location")), logoutResponseUrl, certificates);
		}

		private static bool IsMetadata(XmlElement element, string localName)
		{
			return element != null && element.LocalName == localName && element.NamespaceURI == MetadataNamespace;
		}

		private static XmlElement PreferPost(List<XmlElement> services)
		{
			foreach (XmlElement service in services)
			{
				if (service.GetAttribute("Binding") == HttpPostBinding)
					return service;
			}
			return First(services);
		}

		private static XmlElement First(List<XmlElement> elements)
		{
			return elements.Count == 0 ? null : elements[0];
		}

		private static List<XmlElement> Children(XmlElement parent, string namespaceUri, string localName)
		{
			var children = new List<XmlElement>();
			foreach (XmlNode node in parent.ChildNodes)
			{
				if (node is XmlElement element && element.LocalName == localName && element.NamespaceURI == namespaceUri)
					children.Add(element);
			}
			return children;
		}
	}
}
