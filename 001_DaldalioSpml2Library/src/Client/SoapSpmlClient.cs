/*
 * Sends SPML requests as SOAP 1.1 envelopes over HTTP POST and turns the replies back into
 * Response objects. SerializeRequest writes the Envelope and lets the adapter write the Header and
 * Body. SendData, or BeginSendData and EndSendData, posts the bytes through an IWebClient that
 * first gets the SOAPAction header and is then set up by the adapter. DeserializeResponse walks
 * the Envelope, the optional Header and the Body, and hands each part to the adapter. Transport
 * failures become Spml2Exception, taking the SOAP fault string from the HTTP error body when one
 * is found.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Daldalio.Spml2Library.Client.Apm;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Client
{
	public class SoapSpmlClient :
		SpmlClient
	{
		#region Static Fields

		private const string methodUsedToSendRequest = "POST";
		/// <summary>
		/// Guards the certificate-callback setup in EnsureInitialized; the flag is static, so all
		/// instances share it.
		/// </summary>
		private static readonly object initSyncRoot = new object();
		private static bool initialized = false;

		#endregion Static Fields

		#region Fields

		/// <summary>
		/// Optional SOAPAction header value; when it is null or empty, this class adds no header.
		/// </summary>
		private string soapAction;
		/// <summary>
		/// Proxy applied to each web client that CreateWebClient builds; null leaves the WebClient
		/// default.
		/// </summary>
		private IWebProxy webProxy;

		#endregion Fields

		#region Constructors

		public SoapSpmlClient( Uri spmlServerUri )
			: this( spmlServerUri, null, null )
		{
		}

		public SoapSpmlClient( Uri spmlServerUri, NetworkCredential networkCredential )
			: this( spmlServerUri, networkCredential, null )
		{
		}

		public SoapSpmlClient( Uri spmlServerUri, NetworkCredential networkCredential, IWebProxy webProxy )
			: base( spmlServerUri, networkCredential )
		{
			// Runs before any request can be sent, so the process-wide certificate callback is
			// installed; after the first client the call only checks the flag.
			EnsureInitialized();
			this.webProxy = webProxy;
		}

		#endregion

		#region Properties

		public override SpmlClientAdapter Adapter
		{
			get
			{
				return base.Adapter;
			}

			set
			{
				// Null is allowed through. Any other adapter must be a SoapSpmlClientAdapter,
				// because serialization, deserialization and web-client setup all cast Adapter to
				// that type.
				if (value != null && !( value is SoapSpmlClientAdapter ))
				{
					throw new ArgumentException( string.Format( CultureInfo.CurrentCulture, Resources.Strings.ErrorArgMustInheritedTemplate, typeof( SoapSpmlClientAdapter ).AssemblyQualifiedName ) );
				}
				base.Adapter = value;
			}
		}

		public string SoapAction
		{
			get
			{
				return soapAction;
			}
			set
			{
				soapAction = value;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Throws a Spml2Exception built from the fault's faultstring when the reader is on a SOAP
		/// Fault start element; on any other node the reader is not moved.
		/// </summary>
		public static void EnsureCurrentElementIsNotFaultElement( XmlReader reader, Exception innerException )
		{
			if (reader == null)
			{
				throw new ArgumentNullException( "reader" );
			}

			if (reader.NodeType == XmlNodeType.Element
				&& reader.LocalName == "Fault"
				&& reader.NamespaceURI == "http://schemas.xmlsoap.org/soap/envelope/")
			{
				throw CreateExceptionFromFaultElement( reader, innerException );
			}
		}

		/// <summary>
		/// Overridable factory; the default wraps WebClient and applies the proxy only when one was
		/// supplied.
		/// </summary>
		protected virtual IWebClient CreateWebClient()
		{
			IWebClient result = new SimpleWebClient();
			if (webProxy != null)
			{
				result.Proxy = webProxy;
			}
			return result;
		}

		/// <summary>
		/// Starts an asynchronous POST. The AsyncResult is passed as the user token, so
		/// WebClient_UploadDataCompleted can complete it with the reply bytes or the error, which
		/// EndSendData then returns or rethrows.
		/// </summary>
		protected override IAsyncResult BeginSendData( byte[] binaryData, AsyncCallback callback, object state )
		{
			// disable Expect100Continue
			Disable100ContinueBehaviorForSpmlServerUri();

			using (IWebClient webClient = CreateAndInitializedWebClient())
			{
				webClient.UploadDataCompleted += WebClient_UploadDataCompleted;

				var asyncResult = new AsyncResult<byte[]>( callback, state );
				webClient.UploadDataAsync( SpmlServerUri, methodUsedToSendRequest, binaryData, asyncResult );
				return asyncResult;
			}
		}

		/// <summary>
		/// Casts back to the AsyncResult made by BeginSendData, so any other IAsyncResult throws
		/// InvalidCastException. Errors stored by the completion handler come out of EndInvoke and
		/// are converted the same way as synchronous errors.
		/// </summary>
		protected override byte[] EndSendData( IAsyncResult asyncResult )
		{
			var asyncResultCasted = (AsyncResult<byte[]>)asyncResult;
			try
			{
				return asyncResultCasted.EndInvoke();
			}
			catch (Exception ex)
			{
				throw ConvertToSpml2Exception( ex );
			}
		}

		protected override byte[] SendData( byte[] binaryData )
		{
			// Setting Expect100Continue to false on the server's service point sends the body
			// together with the headers instead of waiting for a 100 reply; the setting applies to
			// every request to that endpoint in the process.
			Disable100ContinueBehaviorForSpmlServerUri();

			using (IWebClient webClient = CreateAndInitializedWebClient())
			{
				try
				{
					// HTTP error statuses arrive as WebException, and ConvertToSpml2Exception maps
					// them.
					return webClient.UploadData( SpmlServerUri, methodUsedToSendRequest, binaryData );
				}
				catch (Exception ex)
				{
					throw ConvertToSpml2Exception( ex );
				}
			}
		}

		protected override SpmlClientAdapter CreateDefaultAdapter()
		{
			return new DefaultSoapSpmlClientAdapter();
		}

		/// <summary>
		/// Comments are skipped. A reply that is not well-formed XML becomes a Spml2Exception
		/// wrapping the XmlException, while a missing Envelope or Body raises Spml2Exception
		/// directly.
		/// </summary>
		protected override Response DeserializeResponse( byte[] binaryData )
		{
			using (var stream = new MemoryStream( binaryData ))
			{
				var settings = new XmlReaderSettings();
				settings.ValidationType = ValidationType.None;
				settings.IgnoreComments = true;
				try
				{
					using (XmlReader reader = XmlReader.Create( stream, settings ))
					{
						var soapAdapter = (SoapSpmlClientAdapter)Adapter;

						// ReadToFollowing skips anything before the first SOAP Envelope; if there
						// is none, the reply is rejected.
						if (!reader.ReadToFollowing( "Envelope", "http://schemas.xmlsoap.org/soap/envelope/" ))
						{
							throw new Spml2Exception( string.Format( CultureInfo.CurrentCulture, Resources.Strings.ErrorXmlElementDoesNotExistTemplate, "Envelope", "http://schemas.xmlsoap.org/soap/envelope/" ) );
						}
						// Steps inside Envelope; MoveToContent then skips whitespace so the Header
						// check sees the first child element.
						reader.ReadStartElement();

						reader.MoveToContent();
						// Header is optional. When present, the adapter consumes it and must leave
						// the reader after it, so that Body is the next element.
						if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "Header" && reader.NamespaceURI == "http://schemas.xmlsoap.org/soap/envelope/")
						{
							soapAdapter.ReadSoapHeader( reader, this );
							reader.MoveToContent();
						}

						if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "Body" && reader.NamespaceURI == "http://schemas.xmlsoap.org/soap/envelope/")
						{
							return soapAdapter.ReadSoapBody( reader, this );
						}
						else
						{
							throw new Spml2Exception( Resources.Strings.ErrorResponseMessageDoesNotContainSOAPBodyElement );
						}
					}
				}
				catch (XmlException ex)
				{
					throw new Spml2Exception( Resources.Strings.ErrorResponseMessageIsNotValidXmlDocument, ex );
				}
			}
		}

		/// <summary>
		/// Produces Envelope, then Header, then Body, UTF-8 without a byte order mark and without
		/// indentation. The Header element is always written, even when empty, because
		/// WriteSoapHeader emits it unconditionally.
		/// </summary>
		protected override byte[] SerializeRequest( Request request )
		{
			// StringWriter UTF8 does not work correctly with SPML
			//     + the Size of the buffer is always constant (so it could not grow) - 256 symbols
			//     + with chars \x80-\x9C
			//       - SPML server returned with an error
			//       - Sun WSP 4 through an exception with the message: Invalid UTF8 sequence, fractional character: [W!#?]
			using (var stream = new MemoryStream())
			{
				var settings = new XmlWriterSettings();
				settings.Encoding = new System.Text.UTF8Encoding( false ); // encoding without BOM
				settings.Indent = false;
				using (XmlWriter writer = XmlWriter.Create( stream, settings ))
				{
					var soapAdapter = (SoapSpmlClientAdapter)Adapter;

					writer.WriteStartElement( "Envelope", "http://schemas.xmlsoap.org/soap/envelope/" );

					soapAdapter.WriteSoapHeader( writer, this );
					soapAdapter.WriteSoapBody( request, writer, this );

					writer.WriteEndElement();
				}

				// ToArray runs after the writer is disposed, so all buffered output has been
				// flushed into the stream.
				return stream.ToArray();
			}
		}

		/// <summary>
		/// Mapping order: non-web errors, and web errors without an HTTP response, keep their
		/// message; a 401 becomes Spml2UnauthorizedException; any other status tries to read a SOAP
		/// Fault from the error body and falls back to the original message.
		/// </summary>
		private static Spml2Exception ConvertToSpml2Exception( Exception exception )
		{
			var webException = exception as WebException;
			if (webException == null)
			{
				return new Spml2Exception( exception.Message, exception );
			}

			var httpWebResponse = webException.Response as HttpWebResponse;
			if (httpWebResponse == null)
			{
				return new Spml2Exception( exception.Message, exception );
			}

			if (httpWebResponse.StatusCode == HttpStatusCode.Unauthorized)
			{
				// Every HTTP path closes the response, here directly and below in finally, so the
				// connection is released.
				httpWebResponse.Close();
				return new Spml2UnauthorizedException( exception.Message, exception );
			}
			else
			{
				var readerSettings = new XmlReaderSettings();
				readerSettings.IgnoreComments = true;
				readerSettings.IgnoreProcessingInstructions = true;
				readerSettings.IgnoreWhitespace = true;
				// An XmlException from a non-XML error body is caught and ignored, and the generic
				// exception below is returned.
				try
				{
					using (XmlReader reader = XmlReader.Create( httpWebResponse.GetResponseStream() ))
					{
						if (reader.ReadToFollowing( "Fault", "http://schemas.xmlsoap.org/soap/envelope/" ))
						{
							return CreateExceptionFromFaultElement( reader, exception );
						}
					}
				}
				catch (XmlException)
				{
				}
				finally
				{
					httpWebResponse.Close();
				}
				return new Spml2Exception( exception.Message, exception );
			}
		}

		/// <summary>
		/// Prefers the faultstring text as the message. Without one it reuses the inner exception's
		/// message, and with neither it uses a parameterless Spml2Exception.
		/// </summary>
		private static Spml2Exception CreateExceptionFromFaultElement( XmlReader reader, Exception innerException )
		{
			if (ReadToFaultString( reader ))
			{
				return new Spml2Exception( reader.ReadElementString(), innerException );
			}
			else if (innerException != null)
			{
				return new Spml2Exception( innerException.Message, innerException );
			}
			else
			{
				return new Spml2Exception();
			}
		}

		/// <summary>
		/// Scans forward from the current node for a faultstring element that is unqualified or in
		/// the SOAP envelope namespace. The search is not limited to the Fault subtree, and it
		/// returns false only at the end of input.
		/// </summary>
		private static bool ReadToFaultString( XmlReader reader )
		{
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element
					&& reader.LocalName == "faultstring"
					&& ( reader.NamespaceURI.Length == 0 || reader.NamespaceURI == "http://schemas.xmlsoap.org/soap/envelope/" ))
				{
					return true;
				}
			}
			return false;
		}

		private IWebClient CreateAndInitializedWebClient()
		{
			IWebClient webClient = CreateWebClient();
			// should add SOAPAction header first, because the adapter tries to rewrite what we've set here
			if (!string.IsNullOrEmpty( soapAction ))
			{
				webClient.Headers.Add( "SOAPAction", soapAction );
			}
			var adapter = (SoapSpmlClientAdapter)Adapter;
			adapter.InitializeWebClient( webClient, this );
			return webClient;
		}

		/// <summary>
		/// Double-checked: the outer test avoids the lock after setup, and the inner test stops two
		/// racing constructors from both installing the callback. The callback replaces
		/// ServicePointManager's validator for every HTTPS connection in the process.
		/// </summary>
		private static void EnsureInitialized()
		{
			if (!initialized)
			{
				lock (initSyncRoot)
				{
					if (!initialized)
					{
						// accept only certificates that pass the standard validation
						ServicePointManager.ServerCertificateValidationCallback =
							delegate( object sender, X509Certificate cert,
								X509Chain chain, SslPolicyErrors policyErrors )
						{
							return policyErrors == SslPolicyErrors.None;
						};

						initialized = true;
					}
				}
			}
		}

		private void Disable100ContinueBehaviorForSpmlServerUri()
		{
			ServicePointManager.FindServicePoint( SpmlServerUri ).Expect100Continue = false;
		}

		/// <summary>
		/// One static handler serves every upload; it finds its AsyncResult in UserState and stores
		/// either the error or the reply bytes for EndSendData.
		/// </summary>
		private static void WebClient_UploadDataCompleted( object sender, UploadDataCompletedEventArgs e )
		{
			var asyncResult = (AsyncResult<byte[]>)e.UserState;
			if (e.Error != null)
			{
				asyncResult.SetAsCompleted( e.Error, false );
			}
			else
			{
				asyncResult.SetAsCompleted( e.Result, false );
			}
		}

		#endregion Methods

		#region Nested Classes

		/// <summary>
		/// Adapter used when none is set: it sends UTF-8 text/xml with the client's credentials,
		/// skips the incoming SOAP header, writes no header children, and puts the SPML payload as
		/// the Body content.
		/// </summary>
		private class DefaultSoapSpmlClientAdapter :
			SoapSpmlClientAdapter
		{
			#region Methods

			public override void InitializeWebClient( IWebClient webClient, SoapSpmlClient spmlClient )
			{
				if (webClient == null)
				{
					throw new ArgumentNullException( "webClient" );
				}

				if (spmlClient == null)
				{
					throw new ArgumentNullException( "spmlClient" );
				}

				webClient.Encoding = System.Text.Encoding.UTF8;
				webClient.Headers.Add( HttpRequestHeader.ContentType, "text/xml; charset=UTF-8" );

				if (spmlClient.NetworkCredential != null)
				{
					webClient.Credentials = spmlClient.NetworkCredential;
				}
			}

			protected override void ReadSoapHeaderChildElements( XmlReader reader, SoapSpmlClient spmlClient )
			{
				// Skips the header children and leaves the reader on the Header end tag, which
				// ReadSoapHeader then consumes.
				SoapSpmlClientAdapter.ReadUntilEndOfSoapHeader( reader );
			}

			protected override Response ReadSoapBodyChildsElements( XmlReader reader, SoapSpmlClient spmlClient )
			{
				if (reader == null)
				{
					throw new ArgumentNullException( "reader" );
				}

				// Skips whitespace, so a Fault that is the first Body child is found and thrown
				// before SPML deserialization starts.
				reader.MoveToContent();
				SoapSpmlClient.EnsureCurrentElementIsNotFaultElement( reader, null );

				return DeserializeSpmlResponse( reader );
			}

			protected override void WriteSoapHeaderChildElement( XmlWriter writer, SoapSpmlClient spmlClient )
			{
				// no code
			}

			protected override void WriteSoapBodyChildElement( Request spmlRequest, XmlWriter writer, SoapSpmlClient spmlClient )
			{
				SerializeSpmlRequest( spmlRequest, writer );
			}

			#endregion Methods
		}

		/// <summary>
		/// Thin IWebClient wrapper over WebClient. Every member forwards to it, except synchronous
		/// UploadData, which retries once when the kept-alive connection had been closed.
		/// </summary>
		private sealed class SimpleWebClient :
			IWebClient
		{
			#region Fields

			private WebClient webClient;

			#endregion Fields

			#region Constructors

			public SimpleWebClient()
			{
				this.webClient = new WebClient();
			}

			#endregion Constructors

			#region Properties

			public ICredentials Credentials
			{
				get
				{
					return this.webClient.Credentials;
				}

				set
				{
					this.webClient.Credentials = value;
				}
			}

			public System.Text.Encoding Encoding
			{
				get
				{
					return this.webClient.Encoding;
				}

				set
				{
					this.webClient.Encoding = value;
				}
			}

			public IWebProxy Proxy
			{
				get
				{
					return this.webClient.Proxy;
				}

				set
				{
					this.webClient.Proxy = value;
				}
			}

			public WebHeaderCollection Headers
			{
				get
				{
					return this.webClient.Headers;
				}
			}

			#endregion Properties

			#region Event Definitions

			public event UploadDataCompletedEventHandler UploadDataCompleted
			{
				add
				{
					this.webClient.UploadDataCompleted += value;
				}

				remove
				{
					this.webClient.UploadDataCompleted -= value;
				}
			}

			#endregion Event Definitions

			#region Methods

			public byte[] UploadData( Uri address, string method, byte[] data )
			{
				try
				{
					return this.webClient.UploadData( address, method, data );
				}
				catch (WebException ex)
				{
					// Try again if socket was closed
					if (ex.Status == WebExceptionStatus.KeepAliveFailure)
					{
						// The retry is a single plain call; if it fails, that exception
						// propagates.
						return this.webClient.UploadData( address, method, data );
					}
					throw;
				}
			}

			public void UploadDataAsync( Uri address, string method, byte[] data, object userToken )
			{
				this.webClient.UploadDataAsync( address, method, data, userToken );
			}

			#endregion Methods

			#region IDisposable Methods

			public void Dispose()
			{
				Dispose( true );
				GC.SuppressFinalize( this );
			}

			/// <summary>
			/// Nulling the field makes any further Dispose call return early.
			/// </summary>
			private void Dispose( bool disposing )
			{
				if (this.webClient == null)
				{
					return;
				}

				if (disposing)
				{
					this.webClient.Dispose();
					this.webClient = null;
				}
			}

			#endregion IDisposable Methods
		}

		#endregion Nested Classes
	}
}
