using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Configuration;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.AccessControl
{
	/// <summary>
	/// Describes the <daldalio.adaxes/accessControl> configuration section
	/// for use with the <see cref="System.Configuration"/> namespace.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Every instance of this class represents the settings contained within
	/// every configuration element of this configuration section.
	/// This class is instantiated and processed for every configuration section,
	/// <i>regardless of whether or not it is actually defined</i>
	/// between the <configSections> tags.
	/// </para>
	/// </remarks>
	[XmlRoot("accessControl", Namespace = "http://config.example/adaxes/config")]
	[XmlSchemaProvider("GetSchema")]
	public sealed class AccessControlConfig : IXmlSerializable
	{
		/// <summary>
		/// This key is passed to ConfigurationManager.GetSection by Current.
		/// </summary>
		private const string sectionName = "daldalio.adaxes/accessControl";

		private const string xsdType = "AccessControlSection";

		private const string elementTopContainerRdn = "topContainerRdn";
		private const string elementRolesContainerRdn = "rolesContainerRdn";
		private const string elementCheckers = "checkers";
		private const string elementChecker = "checker";
		private const string attrCleanupPermissionInterval = "cleanupPermissionInterval";

		private string topContainerRdn;
		private AdsPath topContainerPath;
		private string rolesContainerRdn;
		private AdsPath rolesContainerPath;
		/// <summary>
		/// The one-day default applies before ReadXml runs, and also when the attribute is missing,
		/// empty or unparsable.
		/// </summary>
		private TimeSpan cleanupPermissionInterval = cleanupPermissionIntervalDefault;
		private List<string> checkers = new List<string>();

		private static readonly TimeSpan cleanupPermissionIntervalDefault = TimeSpan.FromDays(1);

		private static AccessControlConfig current;
		private static readonly object currentSyncRoot = new object();

		#region XmlSerialization
		/// <summary>
		/// This method supports the Adaxes API
		/// and is not intended to be used directly from your code.
		/// </summary>
		/// <returns>null indeed</returns>
		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// This method supports the Adaxes API
		/// and is not intended to be used directly from your code.
		/// </summary>
		/// <param name="reader">XmlRecear</param>
		public void ReadXml(XmlReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException(nameof(reader));
			if (reader.NodeType != XmlNodeType.Element)
				throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, nameof(reader));

			// The attribute is read while the reader is still on the section element. Once
			// ReadStartElement moves past it, the attribute is no longer reachable.
			var intervalValue = XmlSerializationHelper.ReadStringAttribute(
				reader,
				attrCleanupPermissionInterval,
				null,
				false);
			if (!string.IsNullOrEmpty(intervalValue))
			{
				// TryParse overwrites the field even when it fails, so the default has to be
				// assigned again.
				if (!TimeSpan.TryParse(intervalValue, CultureInfo.InvariantCulture, out cleanupPermissionInterval))
					cleanupPermissionInterval = cleanupPermissionIntervalDefault;
			}
			else
				cleanupPermissionInterval = cleanupPermissionIntervalDefault;

			reader.ReadStartElement();
			// Order matters here. TopContainerRdn must be set before RolesContainerRdn, because
			// the roles path is built from TopContainerPath. The XML elements must appear in this
			// same order.
			TopContainerRdn = reader.ReadElementString(elementTopContainerRdn, "http://config.example/adaxes/config");
			RolesContainerRdn = reader.ReadElementString(elementRolesContainerRdn, "http://config.example/adaxes/config");

			// IsEmptyElement must be captured before ReadStartElement consumes the element. An
			// empty checkers element has no end tag for ReadEndElement to read.
			reader.MoveToContent();
			bool isEmptyElement = reader.IsEmptyElement;
			reader.ReadStartElement(elementCheckers, "http://config.example/adaxes/config");

			if (!isEmptyElement)
			{
				reader.MoveToContent();
				// The loop stops at the first node that is not a checker element in the config
				// namespace. ReadEndElement then expects the end tag of checkers.
				while (reader.LocalName == elementChecker
					&& reader.NamespaceURI == "http://config.example/adaxes/config"
					&& reader.NodeType == XmlNodeType.Element)
				{
					// Checkers are appended to the existing list, so reading into the same
					// instance twice keeps both sets of entries.
					checkers.Add(reader.ReadElementString());
					reader.MoveToContent();
				}

				reader.ReadEndElement();
			}
		}

		/// <summary>
		/// This method supports the Adaxes API
		/// and is not intended to be used directly from your code.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException(nameof(writer));

			XmlSerializationHelper.WriteXsiTypeAttribute(
				writer,
				new XmlQualifiedName(xsdType, "http://config.example/adaxes/config"));
			XmlSerializationHelper.WriteClrTypeAttribute(writer, GetType());

			writer.WriteElementString(elementTopContainerRdn, "http://config.example/adaxes/config", TopContainerRdn);
			writer.WriteElementString(elementRolesContainerRdn, "http://config.example/adaxes/config", RolesContainerRdn);

			writer.WriteStartElement(elementCheckers, "http://config.example/adaxes/config");
			for (int i = 0; i < Checkers.Count; i++)
				writer.WriteElementString(elementChecker, "http://config.example/adaxes/config", Checkers[i]);
			writer.WriteEndElement();
		}

		/// <summary>
		/// This method supports the Adaxes API
		/// and is not intended to be used directly from your code.
		/// It has to be public due to XML serialization restrictions.
		/// </summary>
		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			if (schemas == null)
				throw new ArgumentNullException(nameof(schemas));
			schemas.Add(XmlSerializationHelper.AdaxesConfigSchema);
			return new XmlQualifiedName(xsdType, "http://config.example/adaxes/config");
		}
		#endregion

		#region Public Instance Properties
		/// <value>
		///<para>
		///Gets or sets the RDN of the top container
		///holding Adaxes access control data.
		///</para>
		///<para>
		///Note that the value supplied must be the RDN of an existing
		///<see href="Adaxes_Schema_Container_aadmAccessControlContainer.htm">aadmAccessControlContainer</see>.
		///</para>
		///<para>
		///Sample value: "CN=AccessControl,CN=DomainSettings"
		///</para>
		///</value>
		public string TopContainerRdn
		{
			get { return topContainerRdn; }
			set
			{
				topContainerRdn = value;
				// The full path is recomputed on every set, relative to the configuration
				// container of the replicated partition that BackendInfo.Current reports.
				topContainerPath = BackendInfo.Current.ReplicatedPartition.ConfigurationContainerPath.CreateChildPath(topContainerRdn);
			}
		}

		/// <value>
		/// Gets the relative ADSI path of the top container
		/// holding Adaxes access control data.
		/// </value>
		public AdsPath TopContainerPath
		{
			get { return topContainerPath; }
		}

		/// <value>
		///<para>
		///Gets or sets the RDN of the container
		///holding Adaxes roles.
		///</para>
		///<para>
		///Note that the value supplied must be the RDN of an existing
		///<see href="Adaxes_Schema_Container_aadmRolesContainer.htm">aadmRolesContainer</see>
		///and be a descendant of the container specified
		///in <see cref="TopContainerRdn"/>.
		///</para>
		///<para>
		///Sample value: "CN=Roles,CN=AccessControl,CN=DomainSetting"
		///</para>
		///</value>
		public string RolesContainerRdn
		{
			get { return rolesContainerRdn; }
			set
			{
				rolesContainerRdn = value;
				// This path is built from the current TopContainerPath. Changing TopContainerRdn
				// afterwards does not recompute it.
				rolesContainerPath = TopContainerPath.CreateChildPath(rolesContainerRdn);
			}
		}

		/// <value>
		/// Gets the relative ADSI path of the container
		/// holding Adaxes roles.
		/// </value>
		public AdsPath RolesContainerPath
		{
			get { return rolesContainerPath; }
		}

		/// <value>
		/// Gets period between permission assignment checks.
		/// </value>
		public TimeSpan CleanupPermissionInterval
		{
			get { return cleanupPermissionInterval; }
		}

		/// <value>
		/// A list of checker server that should perform invalid Permission objects cleanup.
		/// </value>
		public IList<string> Checkers
		{
			get { return checkers; }
		}

		public static AccessControlConfig Current
		{
			get
			{
				// Double-checked locking loads the section once per process. If the section is
				// missing or of another type, the call throws and nothing is cached, so the next
				// call tries again.
				if (current == null)
				{
					lock (currentSyncRoot)
					{
						if (current == null)
						{
							current = ConfigurationManager.GetSection(sectionName) as AccessControlConfig;
							if (current == null)
								throw new Daldalio.Adaxes.Configuration.ConfigurationSectionMissingException(sectionName);
						}
					}
				}

				return current;
			}
		}
		#endregion
	}
}
