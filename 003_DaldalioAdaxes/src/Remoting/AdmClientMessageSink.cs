using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Remoting;
using Daldalio.Remoting.Channels;
using Daldalio.Remoting.Lifetime;
using Daldalio.Remoting.Messaging;

namespace Daldalio.Adaxes.Remoting
{
    /// <summary>
    /// This sink is used to handle Adsi specific details of messaging using MethodMessageProcessors:
    /// * Client context properties of the call
    /// * ADSI error handling
    /// </summary>
    internal class AdmClientMessageSink : ClientMessageSink
    {
        /// <summary>
        /// The Adaxes client version, to prevent incompatible versions from conflict.
        /// </summary>
        private static readonly Version clientVersion = typeof(MethodMessageProcessor).Assembly.GetName().Version;

        #region IClientMessageSink Members

        /// <summary>
        /// The ClientMessageSink method that process the message from the client to the server.
        /// This allows a client to post-process the message before deserialization, among other things.
        /// </summary>
        /// <param name="uri">The URI of the remote object.</param>
        /// <param name="message">
        /// A Message containing the information about the call being made on a method of the remote object.
        /// </param>
        /// <returns>
        /// It returns a Message interface on which the client can obtain the server's response by querying its
        /// properties like any other satellite object attached to it.
        /// </returns>
        public override Message ProcessMessage(string uri, Message message)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(uri, "uri");
            ExceptionHelper.ThrowIfNull(message, "message");

            var methodCallMsg = message as MethodCallMessage;
            // Only method calls carry client context and ADSI error handling; any other message
            // passes straight to the next sink untouched.
            if (methodCallMsg == null) return NextSink.ProcessMessage(uri, message);

            // The processor may be null; pre- and post-processing skip it in that case.
            var processor = MethodMessageProcessor.GetMessageProcessor(methodCallMsg);
            // Context properties must be added before the call leaves, because the server reads
            // them from the request message.
            methodCallMsg = PreProcessMessage(methodCallMsg, processor);

            Trace.TraceInformation("Begin {0} ({1})", methodCallMsg.MethodName, methodCallMsg.Type.FullName);

            // The cast assumes a method call always yields a MethodCallResultMessage; any other
            // result type throws InvalidCastException here.
            var methodResultMsg = (MethodCallResultMessage)NextSink.ProcessMessage(uri, methodCallMsg);

            Trace.TraceInformation("End {0}({1})", methodCallMsg.MethodName, methodCallMsg.Type.FullName);

            // Post-processing runs even when the result carries an exception, so the last ADSI
            // error and the exception mapping are always updated.
            methodResultMsg = PostProcessMessage(methodCallMsg, methodResultMsg, processor);

            return methodResultMsg;
        }

        /// <summary>
        /// The ClientMessageSink method that process the message from the client to the server.
        /// This allows a client to post-process the message before deserialization, among other things.
        /// </summary>
        /// <param name="uri">The URI of the remote object.</param>
        /// <param name="message">
        /// A Message containing the information about the call being made on a method of the remote object.
        /// </param>
        /// <returns>
        /// It returns a Message interface on which the client can obtain the server's response by querying its
        /// properties like any other satellite object attached to it.
        /// </returns>
        public override async Task<Message> ProcessMessageAsync(string uri, Message message)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(uri, "uri");
            ExceptionHelper.ThrowIfNull(message, "message");

            var methodCallMsg = message as MethodCallMessage;
            if (methodCallMsg == null)
            {
                return await NextSink.ProcessMessageAsync(uri, message).ConfigureAwait(false);
            }

            // Same steps as the synchronous path, so both paths tag calls and map errors the same
            // way.
            var processor = MethodMessageProcessor.GetMessageProcessor(methodCallMsg);
            methodCallMsg = PreProcessMessage(methodCallMsg, processor);

            Trace.TraceInformation("Begin {0} ({1})", methodCallMsg.MethodName, methodCallMsg.Type.FullName);

            var methodResultMsg = (MethodCallResultMessage)await NextSink.ProcessMessageAsync(uri, methodCallMsg).ConfigureAwait(false);

            Trace.TraceInformation("End {0}({1})", methodCallMsg.MethodName, methodCallMsg.Type.FullName);

            // ConfigureAwait(false) above means this may run on a pool thread, so the last ADSI
            // error is set on whatever thread resumes.
            methodResultMsg = PostProcessMessage(methodCallMsg, methodResultMsg, processor);

            return methodResultMsg;
        }

        #endregion

        #region PropertyNames

        /// <summary>
        /// Property name for the 'AdmVersion'.
        /// </summary>
        public const string PropertyNameClientVersion = "AdmVersion";

        /// <summary>
        /// Property name for the 'AdmClientContextId'.
        /// </summary>
        public const string PropertyNameClientContextId = "AdmClientContextId";

        /// <summary>
        /// Property name for the 'AdmCurrentCulture'.
        /// </summary>
        public const string PropertyNameCurrentCulture = "AdmCurrentCulture";

        /// <summary>
        /// Property name for the 'AdmCurrentUICulture'.
        /// </summary>
        public const string PropertyNameCurrentUICulture = "AdmCurrentUICulture";

        /// <summary>
        /// Property name for the 'AdmTimeZone'.
        /// </summary>
        public const string PropertyNameTimeZone = "AdmTimeZone";

        /// <summary>
        /// Property name for the 'AdmAdsiError'.
        /// </summary>
        public const string PropertyNameAdsiError = "AdmAdsiError";

        #endregion

        /// <summary>
        /// Adds client context to the call: assembly version, context id, culture names and the
        /// optional time zone. Properties.Add is used, so a message that already holds one of these
        /// keys would make Add throw on the duplicate.
        /// </summary>
        private MethodCallMessage PreProcessMessage(MethodCallMessage message,
            MethodMessageProcessor processor)
        {
            message.Properties.Add(PropertyNameClientVersion, clientVersion);
            // The context id is sent as its pipe-joined string form, which ClientContextId.Parse
            // reads back.
            message.Properties.Add(PropertyNameClientContextId, ClientContextId.Current.ToString());
            // Culture names are sent rather than CultureInfo objects; the invariant culture has
            // the empty name.
            message.Properties.Add(PropertyNameCurrentCulture, CultureInfo.CurrentCulture.Name);
            message.Properties.Add(PropertyNameCurrentUICulture, CultureInfo.CurrentUICulture.Name);

            // The time zone is an AsyncLocal value that callers set for the current flow; when
            // nothing was set, the property is left off entirely.
            var timeZone = ClientTimeZoneMarshaller.GetClientTimeZone();
            if (timeZone != null)
            {
                message.Properties.Add(PropertyNameTimeZone, timeZone);
            }

            // The method-specific processor runs last, so it sees the common properties and may
            // replace the message.
            if (processor != null)
            {
                message = processor.ProcessClientCallMethodMessage(message);
            }

            return message;
        }

        private static MethodCallResultMessage PostProcessMessage(MethodCallMessage methodCallMsg,
            MethodCallResultMessage methodResultMsg, MethodMessageProcessor processor)
        {
            // The server's ADSI error always replaces the stored last error; a result with no
            // error clears it, so a stale error never outlives the next call.
            var error = methodResultMsg.GetProperty<AdsiError>(PropertyNameAdsiError);
            if (error == null)
            {
                AdsiError.ClearLast();
            }
            else
            {
                AdsiError.SetLast(error);
            }

            if (methodResultMsg.Exception != null)
            {
                // Transport failures are reported as the service being unreachable, with the
                // original exception kept as the inner exception.
                if (IsServiceUnavailableException(methodResultMsg.Exception))
                {
                    Exception ex = new ServiceUnavailableException(RemotingStrings.ErrorServiceUnavailableFirewall,
                        methodResultMsg.Exception);
                    methodResultMsg.Exception = ex;
                }
                else if (methodResultMsg.Exception is UnknownRemoteObjectException)
                {
                    methodResultMsg.Exception = new RemoteObjectUnavailableException();
                }
                else if (methodResultMsg.Exception is ProtocolErrorException)
                {
                    var message = RemotingStrings.ErrorSrvVersionIncompatible;

                    methodResultMsg.Exception = ServiceUnavailableException.CreateVersionIncompatibleException(message);
                }
                else if (methodResultMsg.Exception is RemotingException)
                {
                    methodResultMsg.Exception = new RemoteInvocationException(methodResultMsg.Exception.Message,
                        methodResultMsg.Exception.InnerException);
                }    
            }

            if (processor != null)
            {
                methodResultMsg = processor.ProcessClientReturnMethodMessage(methodCallMsg, methodResultMsg);
            }

            return methodResultMsg;
        }

        /// <summary>
        /// True for a SocketException, one directly wrapped in another exception, or a plain
        /// IOException. Exact type checks are used, so subclasses of these do not count.
        /// </summary>
        private static bool IsServiceUnavailableException(Exception e)
        {
            Type exType = e.GetType();
            if (exType == typeof(SocketException)) return true;

            if (e.InnerException != null && e.InnerException.GetType() == typeof(SocketException)) return true;

            if (exType == typeof(IOException))
            {
                return true;
            }

            return false;
        }
    }
}
