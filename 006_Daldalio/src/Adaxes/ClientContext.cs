using System;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes {
	/// <summary>
	/// Describes the client on whose behalf the service works: the user name, the user's access
	/// token, the client computer, the ADSI authentication options, the client's time zone and the
	/// version of the client software.
	/// </summary>
	public class ClientContext : IXmlSerializable {
		private string username;
		private AccessToken accessToken;
		private string hostname;
		private ADS_AUTHENTICATION_ENUM authOptions;
		private TimeZoneInfo timeZone;
		private Version clientVersion;

		// attributes
		private const string attributeUsername = "username";
		private const string attributeHostname = "hostname";
		private const string attributeAuthOptions = "authOptions";
		private const string attributeTimeZone = "timeZone";
		private const string attributeClientVersion = "clientVersion";

		// elements
		private const string elementAccessToken = "accessToken";

		private const string xmlNamespace = "http://daldalio.com/adaxes";

		/// <summary>Creates a blank instance; used by XML deserialization (ReadXml fills it).</summary>
		public ClientContext() {
		}

		/// <summary>Creates a copy of <paramref name="prototype"/>.</summary>
		public ClientContext(ClientContext prototype) {
			if (prototype == null) {
				throw new ArgumentNullException("prototype");
			}
			username = prototype.username;
			accessToken = prototype.accessToken;
			hostname = prototype.hostname;
			authOptions = prototype.authOptions;
			timeZone = prototype.timeZone;
			clientVersion = prototype.clientVersion;
		}

		/// <summary>Constructs a ClientContext.</summary>
		/// <param name="username">Name of the client user.</param>
		/// <param name="accessToken">Access token of the client user.</param>
		/// <param name="hostname">Name of the client computer.</param>
		/// <param name="authOptions">ADSI authentication options the client asked for.</param>
		/// <param name="timeZone">Time zone of the client; <c>null</c> stands for the service's own.</param>
		public ClientContext(string username, AccessToken accessToken, string hostname, ADS_AUTHENTICATION_ENUM authOptions, TimeZoneInfo timeZone = null) {
			this.username = username;
			this.accessToken = accessToken;
			this.hostname = hostname;
			this.authOptions = authOptions;
			this.timeZone = timeZone;
		}

		#region Properties

		/// <summary>Gets the name of the client user.</summary>
		public string Username {
			get { return username; }
		}

		/// <summary>Gets the access token of the client user.</summary>
		public AccessToken AccessToken {
			get { return accessToken; }
		}

		/// <summary>Gets the name of the client computer.</summary>
		public string Hostname {
			get { return hostname; }
		}

		/// <summary>Gets or sets the ADSI authentication options.</summary>
		public ADS_AUTHENTICATION_ENUM AuthOptions {
			get { return authOptions; }
			set { authOptions = value; }
		}

		/// <summary>Gets the time zone of the client; <c>null</c> when the client sent none.</summary>
		public TimeZoneInfo TimeZone {
			get { return timeZone; }
		}

		/// <summary>Gets or sets the version of the client software; <c>null</c> when unknown.</summary>
		public Version ClientVersion {
			get { return clientVersion; }
			set { clientVersion = value; }
		}

		#endregion

		/// <summary>Creates a copy of this context; derived contexts return their own type.</summary>
		public virtual ClientContext Clone() {
			return new ClientContext(this);
		}

		#region IXmlSerializable Members

		public XmlSchema GetSchema() {
			return null;
		}

		/// <summary>
		/// Reads the context from the element the reader is positioned on and leaves the reader on
		/// that element's end tag (or on the element itself when it is empty).
		/// </summary>
		public void ReadXml(XmlReader reader) {
			if (reader == null) {
				throw new ArgumentNullException("reader");
			}
			if (reader.NodeType != XmlNodeType.Element) {
				throw new ArgumentException(reader.NodeType.ToString(), "reader");
			}

			username = reader.GetAttribute(attributeUsername);
			hostname = reader.GetAttribute(attributeHostname);

			string value = reader.GetAttribute(attributeAuthOptions);
			authOptions = String.IsNullOrEmpty(value)
				? default(ADS_AUTHENTICATION_ENUM)
				: (ADS_AUTHENTICATION_ENUM)Int32.Parse(value, CultureInfo.InvariantCulture);

			value = reader.GetAttribute(attributeTimeZone);
			timeZone = String.IsNullOrEmpty(value) ? null : TimeZoneInfo.FromSerializedString(value);

			value = reader.GetAttribute(attributeClientVersion);
			clientVersion = String.IsNullOrEmpty(value) ? null : new Version(value);

			accessToken = null;
			if (reader.IsEmptyElement) {
				return;
			}

			reader.Read();
			reader.MoveToContent();
			if (reader.IsStartElement(elementAccessToken, xmlNamespace)) {
				accessToken = new AccessToken();
				accessToken.ReadXml(reader);
				reader.Read();
				reader.MoveToContent();
			}
		}

		/// <summary>Writes the context into the element the caller has opened.</summary>
		public void WriteXml(XmlWriter writer) {
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}

			if (username != null) {
				writer.WriteAttributeString(attributeUsername, username);
			}
			if (hostname != null) {
				writer.WriteAttributeString(attributeHostname, hostname);
			}
			writer.WriteAttributeString(attributeAuthOptions, ((int)authOptions).ToString(CultureInfo.InvariantCulture));
			if (timeZone != null) {
				writer.WriteAttributeString(attributeTimeZone, timeZone.ToSerializedString());
			}
			if (clientVersion != null) {
				writer.WriteAttributeString(attributeClientVersion, clientVersion.ToString());
			}

			if (accessToken != null) {
				writer.WriteStartElement(elementAccessToken, xmlNamespace);
				accessToken.WriteXml(writer);
				writer.WriteEndElement();
			}
		}

		#endregion
	}
}
