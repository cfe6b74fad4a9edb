/*
 * Resolves relative XML URIs against the application's base directory, and escapes text for XML
 * element content through one reusable fragment writer; Close ends that writer, so the encoder
 * should not be used afterwards.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Text;


namespace Daldalio.Adaxes.Utils
{
	//=================================================
	// class : XmlAppDomainBaseDirResolver
	//=================================================

	internal class XmlAppDomainBaseDirResolver : System.Xml.XmlUrlResolver
	{
		public override System.Uri ResolveUri(System.Uri baseUri, string relativeUri)
		{
			bool isAbsolute = true;
			Uri uri = null;

			try
			{
				uri = new Uri(relativeUri, System.UriKind.Absolute);
			}
			catch(System.UriFormatException)
			{
				isAbsolute = false;
			}

			// Only a string that fails to parse as absolute, such as 'schema.xsd', is rebased onto
			// the base directory; the caller's base URI is dropped so it cannot override that.
			if (!isAbsolute && uri == null)
			{
				relativeUri = System.AppDomain.CurrentDomain.BaseDirectory + "\\" + relativeUri;
				baseUri = null;
			}

			return base.ResolveUri(baseUri, relativeUri);
		}
	}


	//
	// XmlEncoder
	//
	public class XmlEncoder
	{
		public XmlEncoder()
		{
			XmlWriterSettings settings	= new XmlWriterSettings();
			settings.OmitXmlDeclaration	= true;
			settings.ConformanceLevel	= ConformanceLevel.Fragment;
			settings.CloseOutput		= false;
			settings.CheckCharacters	= false;
			encodedStringBuilder = new StringBuilder();
			writer = XmlWriter.Create(encodedStringBuilder, settings);
		}

		public string XmlElementTextEncode(string str)
		{
			// Clearing first makes each result hold only this call's text; Flush pushes it into
			// the builder before reading.
			if (encodedStringBuilder.Length != 0)
				encodedStringBuilder.Length = 0;

			writer.WriteString(str);
			writer.Flush();
			
			return encodedStringBuilder.ToString();
		}

		public void Close()
		{
			writer.Close();
		}

		private readonly XmlWriter writer;
		private readonly StringBuilder encodedStringBuilder;
	};
}
