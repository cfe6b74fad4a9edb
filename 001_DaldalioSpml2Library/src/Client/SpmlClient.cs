/*
 * Base for SPML clients over a particular transport. It turns a Request into bytes, hands them to
 * a subclass to send either synchronously or through Begin/End, and turns the reply bytes back
 * into a Response. Around serialization and deserialization it calls the adapter hooks and raises
 * four events in a fixed order: PreSendRequest with the request, SendRequest with the bytes,
 * ReceiveResponse with the reply bytes, then PostReceiveResponse with the parsed response. A
 * response with failure status is thrown as Spml2ResponseException instead of being returned.
 */
using System;
using System.Net;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Resources;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Client
{
    public abstract class SpmlClient
    {
        private SpmlClientAdapter adapter;
        private Uri spmlServerUri;
        private NetworkCredential networkCredential;

        public event EventHandler<RequestEventArgs> PreSendRequest;
        public event EventHandler<BinaryDataEventArgs> SendRequest;
        public event EventHandler<BinaryDataEventArgs> ReceiveResponse;
        public event EventHandler<ResponseEventArgs> PostReceiveResponse;

        protected SpmlClient(Uri spmlServerUri)
            : this(spmlServerUri, null)
        {
        }

        protected SpmlClient(Uri spmlServerUri, NetworkCredential networkCredential)
        {
            if (spmlServerUri == null)
            {
                throw new ArgumentNullException("spmlServerUri");
            }

            this.spmlServerUri = spmlServerUri;
            this.networkCredential = networkCredential;
        }

        /// <summary>
        /// Created on first read through CreateDefaultAdapter and stored via the setter, so an
        /// overriding setter also sees the default. Assigning null makes the next read create a
        /// fresh default adapter.
        /// </summary>
        public virtual SpmlClientAdapter Adapter
        {
            get
            {
                if (adapter == null)
                {
                    Adapter = CreateDefaultAdapter();
                }
                return adapter;
            }
            set { adapter = value; }
        }

        public NetworkCredential NetworkCredential
        {
            get { return networkCredential; }
            set { networkCredential = value; }
        }
        /// <summary>
        /// Unlike the credential, the server URI can never be set to null, which matches the
        /// constructor check.
        /// </summary>
        public Uri SpmlServerUri
        {
            get { return spmlServerUri; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                spmlServerUri = value;
            }
        }

        /// <summary>
        /// Adapter preparation, serialization and the request events run on the calling thread
        /// before the send starts. The returned IAsyncResult must go to EndSendRequest, which does
        /// all response processing.
        /// </summary>
        public IAsyncResult BeginSendRequest(Request request, AsyncCallback callback, object state)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            byte[] requestBinary = PrepareAndSerializeRequest(request);

            return BeginSendData(requestBinary, callback, state);
        }

        /// <summary>
        /// Gets the reply bytes from EndSendData, then parses them, so it may throw
        /// Spml2ResponseException just as Send does.
        /// </summary>
        public Response EndSendRequest(IAsyncResult asyncResult)
        {
            if (asyncResult == null)
            {
                throw new ArgumentNullException("asyncResult");
            }

            byte[] responseBinary = EndSendData(asyncResult);

            return ReceiveAndDeserializeResponse(responseBinary);
        }

        public Response Send(Request request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            byte[] requestBinary = PrepareAndSerializeRequest(request);
            byte[] responseBinary = SendData(requestBinary);

            return ReceiveAndDeserializeResponse(responseBinary);
        }


        protected abstract SpmlClientAdapter CreateDefaultAdapter();
        protected abstract IAsyncResult BeginSendData(byte[] binaryData, AsyncCallback callback, object state);
        protected abstract byte[] EndSendData(IAsyncResult asyncResult);
        protected abstract byte[] SendData(byte[] binaryData);
        protected abstract Response DeserializeResponse(byte[] binaryData);
        protected abstract byte[] SerializeRequest(Request request);

        /// <summary>
        /// Each raiser copies the delegate into a local first, so a handler removed on another
        /// thread between the null check and the call cannot cause a null invocation.
        /// </summary>
        protected virtual void OnPreSendRequest(RequestEventArgs args)
        {
            EventHandler<RequestEventArgs> preSendRequestHandler = PreSendRequest;
            if (preSendRequestHandler != null)
            {
                preSendRequestHandler(this, args);
            }
        }

        protected virtual void OnSendRequest(BinaryDataEventArgs args)
        {
            EventHandler<BinaryDataEventArgs> sendRequestHandler = SendRequest;
            if (sendRequestHandler != null)
            {
                sendRequestHandler(this, args);
            }
        }

        protected virtual void OnReceiveResponse(BinaryDataEventArgs args)
        {
            EventHandler<BinaryDataEventArgs> receiveResponseHandler = ReceiveResponse;
            if (receiveResponseHandler != null)
            {
                receiveResponseHandler(this, args);
            }
        }

        protected virtual void OnPostReceiveResponse(ResponseEventArgs args)
        {
            EventHandler<ResponseEventArgs> postReceiveResponspeHandler = PostReceiveResponse;
            if (postReceiveResponspeHandler != null)
            {
                postReceiveResponspeHandler(this, args);
            }
        }

        /// <summary>
        /// The adapter prepares the request before PreSendRequest handlers see it, so handlers
        /// observe the adapted request. SendRequest handlers then run after serialization, just
        /// before the bytes are returned to be sent.
        /// </summary>
        private byte[] PrepareAndSerializeRequest(Request request)
        {
            Adapter.PrepareRequest(request, this);
            OnPreSendRequest(new RequestEventArgs(request));

            byte[] requestBinary = SerializeRequest(request);
            OnSendRequest(new BinaryDataEventArgs(requestBinary));

            return requestBinary;
        }

        private Response ReceiveAndDeserializeResponse(byte[] responseBinary)
        {
            BinaryDataEventArgs receiveResponseEventArgs = new BinaryDataEventArgs(responseBinary);
            OnReceiveResponse(receiveResponseEventArgs);

            // The bytes are read back from the event args after the ReceiveResponse handlers have
            // run, so whatever BinaryData holds at that point is what gets parsed.
            byte[] responseBinaryToDeserialize = receiveResponseEventArgs.BinaryData;

            Response response;
            try
            {
                response = DeserializeResponse(responseBinaryToDeserialize);
            }
            catch (Spml2Exception)
            {
                // A Spml2Exception from the subclass passes through unchanged. Any other exception
                // is replaced by a Spml2Exception that carries only its message text.
                throw;
            }
            catch (Exception e)
            {
                throw new Spml2Exception(ExceptionHelper.FormatMessage(Strings.ErrorTheFollowingUnexpectedErrorOccurredTemplate,
                    e.Message));
            }

            OnPostReceiveResponse(new ResponseEventArgs(response));

            Adapter.ReceiveResponse(response, this);

            // Failure is checked only after PostReceiveResponse and the adapter have seen the
            // response, so both still run for failed responses.
            if (response.Status == StatusCode.Failure)
            {
                throw new Spml2ResponseException(response);
            }

            return response;
        }
    }
}
