/*
 * Holds the XML namespace for the web configuration types and lazily loads the matching XSD from
 * the application base directory, caching it for the AppDomain.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.IO;

namespace Daldalio.Adaxes.Web.Utils
{
	public static class XmlSerializationInfo
	{
		// Public Fields
		public const string AdaxesWebNS = "http://daldalio.com/adaxes/web";

		// Private Fields
		private const string adaxesWebSchemaFile = "Adaxes.Web.xsd";
		private static XmlSchema adaxesWebSchema;
		
		// Public Properties
		public static XmlSchema AdaxesWebSchema
		{
			get
			{
				// Double-checked locking keeps the file to one read; if reading throws, the field
				// stays null and the next call retries.
				if (adaxesWebSchema == null)
				{
					lock (syncRoot)
					{
						if (adaxesWebSchema == null)
						{
							string schemaPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, adaxesWebSchemaFile);

							XmlReader xmlReader = XmlReader.Create(schemaPath);
							adaxesWebSchema = XmlSchema.Read(xmlReader, null);							
						}
					}
				}

				return adaxesWebSchema;
			}
		}
		
		// Private Static Fields
		private static readonly object syncRoot = new object();
	}
}
