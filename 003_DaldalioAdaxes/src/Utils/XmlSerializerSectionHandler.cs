using System;
using System.Configuration;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Implements serialization of configuration section to the object that declared in 'type' attribute.
	/// </summary>
	public class XmlSerializerSectionHandler : IConfigurationSectionHandler
	{
		/// <summary>
		/// Gets the section object that is stored in a configuration file.
		/// </summary>
		/// <param name="parent">Parent object.</param>
		/// <param name="configContext">Configuration context.</param>
		/// <param name="section">Section XML node.</param>
		/// <returns>Section object.</returns>
		public object Create(object parent, object configContext, XmlNode section)
		{
			if (section == null)
			{
				throw new ArgumentNullException("section");
			}

			// The type attribute of the section element names the target type. A missing or
			// unknown name throws, because throwOnError is true.
			Type configSectionType = Type.GetType((string)section.CreateNavigator().Evaluate("string(@type)"), true);
			using (XmlNodeReader reader = new XmlNodeReader(section))
			{
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.IgnoreComments = true;
				settings.ValidationEventHandler += XmlSerializerValidationEventHandler;
				// Schema validation is on, using inline schemas and schemaLocation hints. Those
				// locations are resolved through XmlAppDomainBaseDirResolver.
				settings.ValidationType = ValidationType.Schema;
				settings.ValidationFlags |=
					XmlSchemaValidationFlags.ProcessInlineSchema |
					XmlSchemaValidationFlags.ProcessSchemaLocation |
					XmlSchemaValidationFlags.ReportValidationWarnings;
				settings.XmlResolver = new XmlAppDomainBaseDirResolver();

				using (XmlReader xmlReader = XmlReader.Create(reader, settings))
				{
					XmlSerializer serializer = new XmlSerializer(configSectionType);
					return serializer.Deserialize(xmlReader);
				}
			}
		}

		private static void XmlSerializerValidationEventHandler(object sender, ValidationEventArgs e)
		{
			// An error that carries an exception is rethrown and stops deserialization. A warning
			// is only logged, and reading continues.
			if (e.Severity == XmlSeverityType.Error)
			{
				Exception ex = e.Exception;
				if (ex != null)
					throw ex;
			}
			else if (e.Severity == XmlSeverityType.Warning)
			{
				var options = new LogMessageOptions
				{
					Exception = e.Exception
				};
				Logger.Log(112, options, sender);
			}
		}
	}
}
