/*
 * Base class for adapters that shape the SOAP envelope around SPML messages. The public Read and
 * Write methods fix the element structure and the namespace checks. They then call virtual
 * attribute hooks, which do nothing by default, and abstract child hooks that subclasses must
 * supply. Readers must be positioned on the Header or Body start tag.
 */
using System;
using System.Globalization;
using System.Xml;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Resources;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Client
{
	public abstract class SoapSpmlClientAdapter :
		SpmlClientAdapter
	{
		#region Methods

		/// <summary>
		/// SoapSpmlClient calls this after adding its SOAPAction header, so an override may add
		/// headers or credentials or replace that value.
		/// </summary>
		public virtual void InitializeWebClient( IWebClient webClient, SoapSpmlClient spmlClient )
		{
			// will do nothing by default
		}

		public void ReadSoapHeader( XmlReader reader, SoapSpmlClient spmlClient )
		{
			if (reader == null)
			{
				throw new ArgumentNullException( "reader" );
			}

			if (reader.NodeType != XmlNodeType.Element
				|| reader.LocalName != "Header"
				|| reader.NamespaceURI != "http://schemas.xmlsoap.org/soap/envelope/")
			{
				throw new ArgumentException( string.Format( CultureInfo.CurrentCulture, Strings.ErrorUnexpectedXmlNodeTemplate, "Header", "http://schemas.xmlsoap.org/soap/envelope/" ), "reader" );
			}

			// IsEmptyElement must be read before ReadStartElement moves the reader. For an empty
			// <Header/> there is no end tag, so both the child hook and ReadEndElement are
			// skipped.
			bool isEmptyElement = reader.IsEmptyElement;
			ReadSoapHeaderAttributes( reader, spmlClient );
			reader.ReadStartElement();
			if (!isEmptyElement)
			{
				// The child hook must leave the reader on the Header end tag, or ReadEndElement
				// throws.
				ReadSoapHeaderChildElements( reader, spmlClient );
				reader.ReadEndElement();
			}
		}

		public Response ReadSoapBody( XmlReader reader, SoapSpmlClient spmlClient )
		{
			if (reader == null)
			{
				throw new ArgumentNullException( "reader" );
			}

			if (reader.NodeType != XmlNodeType.Element
				|| reader.LocalName != "Body"
				|| reader.NamespaceURI != "http://schemas.xmlsoap.org/soap/envelope/")
			{
				throw new ArgumentException( string.Format( CultureInfo.CurrentCulture, Strings.ErrorUnexpectedXmlNodeTemplate, "Body", "http://schemas.xmlsoap.org/soap/envelope/" ), "reader" );
			}

			// An empty Body cannot hold a response, so it is rejected before any hook runs.
			if (reader.IsEmptyElement)
			{
				throw new Spml2Exception( Strings.ErrorNoSpmlResponseInSoapBody );
			}

			ReadSoapBodyAttributes( reader, spmlClient );
			// The reader is left on the first child of Body; ReadSoapBody itself never consumes
			// the Body end tag.
			reader.ReadStartElement();
			return ReadSoapBodyChildsElements( reader, spmlClient );
		}

		public void WriteSoapHeader( XmlWriter writer, SoapSpmlClient spmlClient )
		{
			if (writer == null)
			{
				throw new ArgumentNullException( "writer" );
			}

			writer.WriteStartElement( "Header", "http://schemas.xmlsoap.org/soap/envelope/" );
			// Attributes must come right after WriteStartElement, because XmlWriter refuses
			// attributes once child content has been written.
			WriteSoapHeaderAttributes( writer, spmlClient );
			WriteSoapHeaderChildElement( writer, spmlClient );
			writer.WriteEndElement();
		}

		public void WriteSoapBody( Request spmlRequest, XmlWriter writer, SoapSpmlClient spmlClient )
		{
			if (spmlRequest == null)
			{
				throw new ArgumentNullException( "spmlRequest" );
			}

			if (writer == null)
			{
				throw new ArgumentNullException( "writer" );
			}

			writer.WriteStartElement( "Body", "http://schemas.xmlsoap.org/soap/envelope/" );
			WriteSoapBodyAttributes( spmlRequest, writer, spmlClient );
			WriteSoapBodyChildElement( spmlRequest, writer, spmlClient );
			writer.WriteEndElement();
		}

		protected virtual void ReadSoapHeaderAttributes( XmlReader reader, SoapSpmlClient spmlClient )
		{
			// will do nothing by default
		}

		protected virtual void ReadSoapBodyAttributes( XmlReader reader, SoapSpmlClient spmlClient )
		{
			// will do nothing by default
		}

		protected virtual void WriteSoapHeaderAttributes( XmlWriter writer, SoapSpmlClient spmlClient )
		{
			// will do nothing by default
		}

		protected virtual void WriteSoapBodyAttributes( Request spmlRequest, XmlWriter writer, SoapSpmlClient spmlClient )
		{
			// will do nothing by default
		}

		protected abstract void ReadSoapHeaderChildElements( XmlReader reader, SoapSpmlClient spmlClient );

		protected abstract Response ReadSoapBodyChildsElements( XmlReader reader, SoapSpmlClient spmlClient );

		protected abstract void WriteSoapHeaderChildElement( XmlWriter writer, SoapSpmlClient spmlClient );

		protected abstract void WriteSoapBodyChildElement( Request spmlRequest, XmlWriter writer, SoapSpmlClient spmlClient );

		/// <summary>
		/// Advances node by node until the reader is on the SOAP Header end tag or at end of input,
		/// without consuming that tag; if the reader is already on it, nothing moves.
		/// </summary>
		protected static void ReadUntilEndOfSoapHeader( XmlReader reader )
		{
			if (reader == null)
			{
				throw new ArgumentNullException( "reader" );
			}

			while (!reader.EOF)
			{
				if (reader.NodeType == XmlNodeType.EndElement
					&& reader.LocalName == "Header"
					&& reader.NamespaceURI == "http://schemas.xmlsoap.org/soap/envelope/")
				{
					break;
				}
				reader.Read();
			}
		}

		#endregion Methods
	}
}
