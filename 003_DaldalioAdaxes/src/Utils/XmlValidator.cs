/*
 * Checks XML, given as a string or a loaded XmlDocument, against a schema set and any inline
 * schemas by reading it to the end through a validating reader. The string overloads parse the
 * text with resolvers switched off, and every path ends in the XmlDocument and XmlSchemaSet
 * overload. Errors and warnings are thrown from the event handler, so a normal return means the
 * whole document passed.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Helper class using for XML validation.
	/// </summary>
	/// <remarks>
	/// Validation errors and warnings are thrown as exceptions.
	/// </remarks>
	internal static class XmlValidator
	{
		/// <summary>
		/// Validates XML document.
		/// </summary>
		/// <param name="formattedMessageDoc">
		/// Document to be validated.
		/// </param>
		public static void ValidateDocument(string formattedMessageDoc)
		{
			ValidateDocument(formattedMessageDoc, null);
		}

		/// <summary>
		/// Validates XML document.
		/// </summary>
		/// <param name="doc">
		/// Document to be validated.
		/// </param>
		public static void ValidateDocument(XmlDocument doc)
		{
			ValidateDocument(doc, null);
		}

		/// <summary>
		/// Validates XML document.
		/// </summary>
		/// <param name="schemas">
		/// Schemas to use during validation.
		/// </param>
		/// <param name="formattedMessageDoc">
		/// Document to be validated.
		/// </param>
		public static void ValidateDocument(string formattedMessageDoc, XmlSchemaSet schemas)
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, loading does not fetch external entities or DTDs.
			doc.XmlResolver = null;
			using (StringReader stringReader = new StringReader(formattedMessageDoc))
			using (XmlReader reader2 = XmlReader.Create(stringReader, new XmlReaderSettings { XmlResolver = null }))
				doc.Load(reader2);

			ValidateDocument(doc, schemas);
		}

		/// <summary>
		/// Validates XML document.
		/// </summary>
		/// <param name="doc">
		/// Document to be validated.
		/// </param>
		/// <param name="schemas">
		/// Schemas to use during validation.
		/// </param>
		public static void ValidateDocument(XmlDocument doc, XmlSchemaSet schemas)
		{
			using (XmlNodeReader xmlReader = new XmlNodeReader(doc))
			{
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.ValidationEventHandler += ValidateDocumentEventHandler;
				settings.ValidationType = ValidationType.Schema;
				// Reporting warnings sends them to the handler, so they also throw instead of
				// being silently ignored.
				settings.ValidationFlags |= 
				    XmlSchemaValidationFlags.ProcessInlineSchema |
				    XmlSchemaValidationFlags.ProcessSchemaLocation |
				    XmlSchemaValidationFlags.ReportValidationWarnings;
				settings.Schemas = schemas;
				settings.XmlResolver = null;

				// Validation happens only as nodes are read, which is why the empty loop below
				// must run to the end.
				using (XmlReader reader = XmlReader.Create(xmlReader, settings))
				{
					// Read the whole document to validate it.
					while (reader.Read())
					{
					}
				}
			}
		}
		
		private static void ValidateDocumentEventHandler(object sender, ValidationEventArgs e)
		{
			if (e.Severity == XmlSeverityType.Error || e.Severity == XmlSeverityType.Warning)
			{
				Exception ex = e.Exception;
				// An event with no exception attached is ignored.
				if (ex != null)
				{
					// Throwing inside the handler escapes from reader.Read(), which stops
					// validation at the first problem.
					throw ex;
				}
			}
		}
	}
}
