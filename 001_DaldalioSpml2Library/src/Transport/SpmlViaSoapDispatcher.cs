/*
 * Wraps each SPML exchange in a SOAP envelope. It opens Envelope and Body on the output writer
 * first, reads the input up to its SOAP Body, and then hands the reader, positioned inside the
 * body, to the request processor together with the same writer. Any exception raised while reading
 * or processing becomes a Fault element inside that same Body: XML and format errors are Client
 * faults and anything else is a Server fault. Both the input and the output use UTF-8 without a
 * byte order mark, and both streams stay open for the caller.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using Daldalio.Spml2Library.Configuration;

namespace Daldalio.Spml2Library.Transport
{
    /// <summary>
    /// Provides server side SPML dispatcher via SOAP.
    /// </summary>
    public class SpmlViaSoapDispatcher : RpcDispatcher
    {
        /// <summary>
        /// Gets SOAP content type.
        /// </summary>
        public override string ContentType
        {
            get { return contentType; }
        }

        /// <summary>
        /// Processes SOAP message of SPML request.
        /// </summary>
        /// <param name="input">
        /// The input <see cref="Stream"/> that
        /// contains request message.
        /// </param>
        /// <param name="output">The output stream that
        /// will receive a response message.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="input"/> is <c>null</c> OR
        /// <paramref name="output"/> is <c>null</c>.
        /// </exception>
        public override void DispatchRequest(Stream input, Stream output)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            if (output == null)
            {
                throw new ArgumentNullException("output");
            }

            XmlWriterSettings settings = new XmlWriterSettings();
            // Disposing the writer at the end of the using block flushes it but leaves the
            // caller's output stream open.
            settings.CloseOutput = false;
            settings.Indent = false;
            settings.OmitXmlDeclaration = false;
            // Writes UTF-8 without a byte order mark, matching the charset declared in the content
            // type.
            settings.Encoding = encoding;

            using (XmlWriter writer = XmlWriter.Create(output, settings))
            {
                // Envelope and Body are opened before the request is read, so a normal response
                // and a fault both end up inside the same Body.
                writer.WriteStartElement("Envelope", soapNamespace);
                writer.WriteStartElement("Body", soapNamespace);

                SoapFaultInfo soapFault = null;
                try
                {
                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                    // Disposing the reader leaves the caller's input stream open.
                    readerSettings.CloseInput = false;
                    readerSettings.IgnoreComments = true;
                    readerSettings.IgnoreProcessingInstructions = true;
                    // Because whitespace and comments are skipped, the reader lands directly on
                    // the first SPML element once the Body start tag has been consumed.
                    readerSettings.IgnoreWhitespace = true;
                    using (XmlReader bodyReader =
                        XmlReader.Create(
                            new StreamReader(input, encoding), readerSettings))
                    {
                        // Skips the Envelope and any Header up to the first Body in the SOAP
                        // namespace. A Body in any other namespace does not match, so a missing
                        // Body raises a FormatException, which becomes a Client fault.
                        if (!bodyReader.ReadToFollowing("Body", soapNamespace))
                        {
                            throw new FormatException(
                                Resources.Strings.
                                ErrorRequestMessageDoesNotContainSOAPBodyElement);
                        }
                        // Consumes the Body start tag, leaving the reader on the body's first
                        // child element.
                        bodyReader.ReadStartElement();
                        Provider.SpmlRequestProcessor.Instance.ProcessRequest(
                            bodyReader, writer);
                    }
                }
                catch (XmlException ex)
                {
                    // Malformed request XML is reported as the client's fault, using the parser's
                    // message.
                    soapFault = new SoapFaultInfo(
                        "Client",
                        ex.Message,
                        null);
                }
                catch (FormatException ex)
                {
                    soapFault = new SoapFaultInfo(
                        "Client",
                        ex.Message,
                        null);
                }
                catch (Exception ex)
                {
                    // Any other failure, including one thrown by the request processor, is
                    // reported as a Server fault.
                    soapFault = new SoapFaultInfo(
                        "Server",
                        ex.Message,
                        null);
                }

                // The fault is written only when an exception was caught. It follows whatever the
                // processor had already written into Body.
                if (soapFault != null)
                {
                    writer.WriteStartElement("Fault", soapNamespace);
                    writer.WriteElementString(
                        "faultcode", soapNamespace, soapFault.Faultcode);
                    writer.WriteElementString(
                        "faultstring", soapNamespace, soapFault.Faultstring);
                    if (!String.IsNullOrEmpty(soapFault.Detail))
                    {
                        writer.WriteElementString(
                            "detail", soapNamespace, soapFault.Faultstring);
                    }
                    writer.WriteEndElement();
                }

                // Closes Body and then Envelope, in the reverse order they were opened.
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }

        #region SoapFaultInfo class

        /// <summary>
        /// Carries the fault code, fault string and detail from the catch blocks to the code that
        /// writes the Fault element.
        /// </summary>
        private sealed class SoapFaultInfo
        {
            public SoapFaultInfo(string faultcode, string faultstring, string detail)
            {
                this.faultcode = faultcode;
                this.faultstring = faultstring;
                this.detail = detail;
            }

            public string Faultcode
            {
                get { return faultcode; }
            }

            public string Faultstring
            {
                get { return faultstring; }
            }

            public string Detail
            {
                get { return detail; }
            }

            private string faultcode;

            private string faultstring;

            private string detail;
        }
        #endregion

        /// <summary>
        /// Passing false leaves out the byte order mark.
        /// </summary>
        private static readonly UTF8Encoding encoding = new UTF8Encoding(false);

        private const string contentType = "text/xml; charset=UTF-8";

        /// <summary>
        /// The SOAP 1.1 envelope namespace, used for the Envelope, Body and Fault elements and for
        /// the fault's child elements.
        /// </summary>
        private const string soapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
    }
}
