/*
 * Adds one remoting sink on the client chain and one on the server chain that pre- and
 * post-process method messages, chiefly those for directory search calls. For each method message
 * a MethodMessageProcessor is chosen by the called MethodBase. The client sink stamps the call
 * with a context cookie, culture names and the client assembly version, forwards it, then applies
 * the processor to the reply. The server sink checks service availability, lets the processor
 * check bans and version and switch thread cultures, forwards, and sends the last ADSI error back
 * in the logical call context. Subclassed processors carry unmanaged pointer arguments across by
 * marshaling their contents into the call context, so each processor's four steps must run in the
 * order client call, server call, server return, client return.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using System.Security;
using System.Threading;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Search;

namespace Daldalio.Adaxes.Remoting
{
    /// <summary>
    /// Serves as both client and server sink provider; each CreateSink wraps the sink made by the
    /// next provider, so Next must be set before CreateSink is called or the call fails with a null
    /// reference.
    /// </summary>
    public sealed class AdsiMessageSinkProvider : IClientChannelSinkProvider, IServerChannelSinkProvider
    {
        /// <summary>
        /// Neither the configuration properties nor the provider data are read; the constructor
        /// only has the signature that remoting configuration uses to create providers.
        /// </summary>
        public AdsiMessageSinkProvider(IDictionary properties, ICollection providerData)
        {
        }

        [SecurityCritical]
        IClientChannelSink IClientChannelSinkProvider.CreateSink(IChannelSender channel, string url, object remoteChannelData)
        {
            // The new sink works only through IMessageSink, so the sink created by the next
            // provider must itself be a message sink.
            return new ClientAdsiMessageSink(nextClientProvider.CreateSink(channel, url, remoteChannelData));
        }

        IClientChannelSinkProvider IClientChannelSinkProvider.Next
        {
            [SecurityCritical]
            get { return nextClientProvider; }
            [SecurityCritical]
            set { nextClientProvider = value; }
        }

        [SecurityCritical]
        void IServerChannelSinkProvider.GetChannelData(IChannelDataStore channelData)
        {
            // No channel data.
        }

        [SecurityCritical]
        IServerChannelSink IServerChannelSinkProvider.CreateSink(IChannelReceiver channel)
        {
            // The channel is passed so the server sink can take its URL once, at creation, rather
            // than on each call.
            return new ServerAdsiMessageSink(channel, nextServerProvider.CreateSink(channel));
        }

        IServerChannelSinkProvider IServerChannelSinkProvider.Next
        {
            [SecurityCritical]
            get { return nextServerProvider; }
            [SecurityCritical]
            set { nextServerProvider = value; }
        }

        /// <summary>
        /// Reply sink for asynchronous client calls: runs the processor's client-return step on the
        /// reply, then hands it to the caller's original reply sink.
        /// </summary>
        private class ClientReplyAdsiMessageSink : IMessageSink
        {
            private readonly MethodMessageProcessor processor;
            private readonly IMessageSink nextSink;

            public ClientReplyAdsiMessageSink(MethodMessageProcessor processor, IMessageSink nextSink)
            {
                this.processor = processor;
                this.nextSink = nextSink;
            }

            public IMessage SyncProcessMessage(IMessage msg)
            {
                // Processor is null only when the request was not a method message; the reply then
                // passes through untouched.
                if (processor != null)
                {
                    IMethodReturnMessage returnMsg = msg as IMethodReturnMessage;
                    if (returnMsg != null)
                        msg = processor.ProcessClientReturnMethodMessage(returnMsg);
                }

                return nextSink.SyncProcessMessage(msg);
            }

            public IMessageCtrl AsyncProcessMessage(IMessage msg, IMessageSink replySink)
            {
                throw new NotImplementedException();
            }

            public IMessageSink NextSink
            {
                get { return nextSink; }
            }
        }

        /// <summary>
        /// Implements IClientChannelSink only so the provider can place it in a client chain; every
        /// channel-sink member throws, so it must be driven through IMessageSink.
        /// </summary>
        private class ClientAdsiMessageSink : IMessageSink, IClientChannelSink
        {
            private readonly IClientChannelSink nextSink;
            private readonly Hashtable properties;

            public ClientAdsiMessageSink(IClientChannelSink nextSink)
            {
                this.nextSink = nextSink;
                properties = new Hashtable();
            }

            public IDictionary Properties
            {
                get { return properties; }
            }

            public IMessage SyncProcessMessage(IMessage msg)
            {
                if (msg == null)
                {
                    throw new ArgumentNullException("msg");
                }

                MethodMessageProcessor processor = null;
                // GetMessageProcessor falls back to a default processor, so processor is non-null
                // for every method message and null for anything else.
                IMethodMessage methodMessage = msg as IMethodMessage;
                if (methodMessage != null)
                    processor = MethodMessageProcessor.GetMessageProcessor(methodMessage);

                if (processor != null)
                {
                    IMethodCallMessage callMessage = msg as IMethodCallMessage;
                    if (callMessage != null)
                        msg = processor.ProcessClientCallMethodMessage(callMessage);
                }

                IMessage retMsg;

                // Begin and End trace lines bracket the forwarded call; End is written in the
                // finally block even when the next sink throws.
                if (methodMessage != null)
                    Trace.TraceInformation("Begin {0} ({1})", methodMessage.MethodName, methodMessage.TypeName);

                try
                {
                    // The cast requires the next sink to be a message sink; an exception here
                    // skips the return processing below.
                    retMsg = ((IMessageSink)nextSink).SyncProcessMessage(msg);
                }
                finally
                {
                    if (methodMessage != null)
                        Trace.TraceInformation("End {0}", methodMessage.MethodName);
                }


                // The return step restores the last ADSI error on this thread and copies data the
                // server produced back into the caller's unmanaged memory.
                if (processor != null)
                {
                    IMethodReturnMessage returnMsg = retMsg as IMethodReturnMessage;
                    if (returnMsg != null)
                        retMsg = processor.ProcessClientReturnMethodMessage(returnMsg);
                }

                return retMsg;
            }

            public IMessageCtrl AsyncProcessMessage(IMessage msg, IMessageSink replySink)
            {
                MethodMessageProcessor processor = null;
                IMethodMessage methodMessage = msg as IMethodMessage;
                if (methodMessage != null)
                    processor = MethodMessageProcessor.GetMessageProcessor(methodMessage);

                if (processor != null)
                {
                    IMethodCallMessage callMessage = msg as IMethodCallMessage;
                    if (callMessage != null)
                        msg = processor.ProcessClientCallMethodMessage(callMessage);
                }

                // Wrapping the reply sink defers the return step until the asynchronous reply
                // arrives.
                IMessageSink newReplySink = new ClientReplyAdsiMessageSink(processor, replySink);
                return NextSink.AsyncProcessMessage(msg, newReplySink);
            }

            public IMessageSink NextSink
            {
                get { return (IMessageSink)nextSink; }
            }

            public void ProcessMessage(IMessage msg, ITransportHeaders requestHeaders, Stream requestStream, out ITransportHeaders responseHeaders, out Stream responseStream)
            {
                throw new NotImplementedException(Strings.ErrorSinkCanNotBeChannelSink);
            }

            public void AsyncProcessRequest(IClientChannelSinkStack sinkStack, IMessage msg, ITransportHeaders headers, Stream stream)
            {
                throw new NotImplementedException(Strings.ErrorSinkCanNotBeChannelSink);
            }

            public void AsyncProcessResponse(IClientResponseChannelSinkStack sinkStack, object state, ITransportHeaders headers, Stream stream)
            {
                throw new NotImplementedException(Strings.ErrorSinkCanNotBeChannelSink);
            }

            public Stream GetRequestStream(IMessage msg, ITransportHeaders headers)
            {
                throw new NotImplementedException(Strings.ErrorSinkCanNotBeChannelSink);
            }

            public IClientChannelSink NextChannelSink
            {
                get { throw new NotImplementedException(Strings.ErrorSinkCanNotBeChannelSink); }
            }
        }

        /// <summary>
        /// Server-side counterpart that runs availability, ban, version and culture checks before
        /// the next sink and ships results back after it.
        /// </summary>
        private class ServerAdsiMessageSink : IServerChannelSink
        {
            private readonly string channelUri;
            private readonly IServerChannelSink nextSink;

            private readonly Hashtable properties = new Hashtable();

            public ServerAdsiMessageSink(IChannelReceiver channel, IServerChannelSink nextSink)
            {
                // The first URL the channel reports for an empty object URI becomes this sink's
                // identity for every call.
                string[] urls = channel.GetUrlsForUri(String.Empty);
                channelUri = urls[0];
                this.nextSink = nextSink;
            }

            public ServerProcessing ProcessMessage(IServerChannelSinkStack sinkStack, IMessage requestMsg, ITransportHeaders requestHeaders, Stream requestStream, out IMessage responseMsg, out ITransportHeaders responseHeaders, out Stream responseStream)
            {
                if (sinkStack == null)
                    throw new ArgumentNullException("sinkStack");

                if (requestMsg == null)
                    throw new ArgumentNullException("requestMsg");

                // Checked before pushing onto the stack, so an unavailable service throws
                // ServiceUnavailableException without the request reaching the next sink.
                EnsureServiceIsInitialized();

                // Pushed with null state; this sink has nothing to do in asynchronous response
                // processing.
                sinkStack.Push(this, null);

                MethodMessageProcessor processor = null;
                IMethodMessage methodMessage = requestMsg as IMethodMessage;
                if (methodMessage != null)
                    processor = MethodMessageProcessor.GetMessageProcessor(methodMessage);

                if (processor != null)
                {
                    IMethodCallMessage callMessage = requestMsg as IMethodCallMessage;
                    // For pointer-carrying methods the server call step swaps in server-side
                    // memory, since the client's addresses mean nothing in this process.
                    if (callMessage != null)
                        requestMsg = processor.ProcessServerCallMethodMessage(callMessage);
                }

                ServerProcessing result = nextSink.ProcessMessage(
                    sinkStack, requestMsg, requestHeaders, requestStream,
                    out responseMsg, out responseHeaders, out responseStream);

                if (processor != null)
                {
                    IMethodReturnMessage returnMsg = responseMsg as IMethodReturnMessage;
                    if (returnMsg != null)
                    {
                        // The channel URL and the client's cookie are recorded before the return
                        // step so they are in place while it runs.
                        ContextCookie.SetForServer(channelUri);
                        ContextCookie.SetClientForServer(returnMsg.LogicalCallContext);
                        responseMsg = processor.ProcessServerReturnMethodMessage(returnMsg);
                    }
                }

                // If the next sink leaves responseMsg null, the as-cast yields null and the return
                // step is skipped, but the result is returned unchanged.
                return result;
            }

            public void AsyncProcessResponse(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg, ITransportHeaders headers, Stream stream)
            {
                throw new NotImplementedException();
            }

            public Stream GetResponseStream(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg, ITransportHeaders headers)
            {
                return null;
            }

            public IServerChannelSink NextChannelSink
            {
                get { return nextSink; }
            }

            public IDictionary Properties
            {
                get { return properties; }
            }

            /// <summary>
            /// Any status other than available throws, carrying the status message and status
            /// returned with it.
            /// </summary>
            private static void EnsureServiceIsInitialized()
            {
                ADM_SERVICE_STATUS_ENUM status = ServiceStatusObservable.GetServiceStatus(out string statusMessage);
                if (status != ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_AVAILABLE)
                    throw new ServiceUnavailableException(statusMessage, status);
            }
        }

        /// <summary>
        /// Base processor with the steps shared by every method; subclasses call the base step
        /// first and then move pointer data.
        /// </summary>
        private class MethodMessageProcessor
        {
            /// <summary>
            /// Shared by all methods that have no registered processor; it holds no per-call state.
            /// </summary>
            private static readonly MethodMessageProcessor defaultProcessor = new MethodMessageProcessor();
            /// <summary>
            /// Version of this assembly, sent with every client call and compared on the server
            /// against the minimum required version.
            /// </summary>
            private static readonly Version clientVersion = typeof(MethodMessageProcessor).Assembly.GetName().Version;
            private static Dictionary<MethodBase, MethodMessageProcessor> processors;

            /// <summary>
            /// Lazily built: concurrent first callers may each build a dictionary, but
            /// CompareExchange publishes only the first, and every caller returns the published
            /// field.
            /// </summary>
            private static Dictionary<MethodBase, MethodMessageProcessor> Processors
            {
                get
                {
                    if (processors == null)
                    {
                        var newProcessors = new Dictionary<MethodBase, MethodMessageProcessor>();

                        // Keys are the interface's MethodInfo objects, so a call matches only when
                        // its MethodBase equals one of these three methods.
                        Type iface = typeof(IDirectorySearch);
                        MethodInfo mi = iface.GetMethod("SetSearchPreference");
                        newProcessors.Add(mi, new SetSearchPreferenceProcessor());
                        mi = iface.GetMethod("GetColumn");
                        newProcessors.Add(mi, new GetColumnProcessor());
                        mi = iface.GetMethod("FreeColumn");
                        newProcessors.Add(mi, new FreeColumnProcessor());

                        Interlocked.CompareExchange(ref processors, newProcessors, null);
                    }

                    return processors;
                }
            }

            #region Shared

            /// <summary>
            /// Never returns null: unregistered methods get the default processor.
            /// </summary>
            public static MethodMessageProcessor GetMessageProcessor(IMethodMessage message)
            {
                if (Processors.TryGetValue(
                    message.MethodBase, out MethodMessageProcessor processor))
                {
                    return processor;
                }

                return defaultProcessor;
            }

            #endregion Shared

            #region Client

            public virtual IMethodCallMessage ProcessClientCallMethodMessage(IMethodCallMessage message)
            {
                ContextCookie.SetForClient(message.LogicalCallContext);
                message.LogicalCallContext.SetData(currentCultureName, CultureInfo.CurrentCulture.Name);
                message.LogicalCallContext.SetData(currentUICultureName, CultureInfo.CurrentUICulture.Name);
                message.Properties.Add(clientVersionKey, clientVersion);
                return message;
            }

            #endregion Client

            #region Server
            /// <summary>
            /// The ban and version checks run before cultures are switched, so a rejected call
            /// throws before it changes the thread's cultures.
            /// </summary>
            public virtual IMethodCallMessage ProcessServerCallMethodMessage(IMethodCallMessage message)
            {
                if (message == null)
                    throw new ArgumentNullException("message");

                EnsureSessionIsNotBanned(message);
                EnsureClientVersionCompatible(message);
                ReplaceCurrentCultures(message.LogicalCallContext);

                return message;
            }

            /// <summary>
            /// The call step stored the thread's previous culture names under the same keys, so
            /// when the return context carries them this swaps the thread back, e.g. client de-DE
            /// over server en-US: call sets de-DE and stores en-US, return restores en-US.
            /// </summary>
            public virtual IMethodReturnMessage ProcessServerReturnMethodMessage(IMethodReturnMessage message)
            {
                ReplaceCurrentCultures(message.LogicalCallContext);

                // A non-zero error code is cleared on the server thread and shipped; otherwise
                // null is sent so the client clears its own last error.
                if (AdsiError.GetLast() is var adsiError && adsiError.ErrorCode != 0)
                {
                    AdsiError.ClearLast();
                    message.LogicalCallContext.SetData(adsiErrorName, adsiError);
                }
                else
                {
                    message.LogicalCallContext.SetData(adsiErrorName, null);
                }

                return message;
            }

            /// <summary>
            /// Mirrors the server's last error onto the client thread, then turns socket failures
            /// into a service-unavailable reply.
            /// </summary>
            public virtual IMethodReturnMessage ProcessClientReturnMethodMessage(IMethodReturnMessage message)
            {
                AdsiError adsiError = (AdsiError)message.LogicalCallContext.GetData(adsiErrorName);
                if (adsiError != null)
                {
                    AdsiError.SetLast(adsiError);
                }
                else
                {
                    AdsiError.ClearLast();
                }

                // Only the exception or its direct inner exception is checked; a SocketException
                // nested deeper is returned as is.
                if (message.Exception != null && IsSocketException(message.Exception))
                {
                    return new ReturnMessage(new ServiceUnavailableException(RemotingStrings.ErrorServiceUnavailableFirewall, message.Exception), null);
                }

                return message;
            }

            protected virtual void EnsureSessionIsNotBanned(IMethodCallMessage message)
            {
                BanManager.ThrowIfContextIsBanned(ContextCookie.GetClient(message.LogicalCallContext));
            }

            /// <summary>
            /// Replaces the thread culture with the name from the context and writes the old name
            /// back under the same key; an empty or missing name changes nothing, and an unknown
            /// name leaves the thread culture as it was although the context entry was already
            /// overwritten.
            /// </summary>
            private static void ReplaceCurrentCultures(LogicalCallContext callContext)
            {
                string cultureName = callContext.GetData(currentCultureName) as string;
                if (!String.IsNullOrEmpty(cultureName))
                {
                    callContext.SetData(currentCultureName, Thread.CurrentThread.CurrentCulture.Name);
                    try
                    {
                        Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo(cultureName);
                    }
                    catch (CultureNotFoundException)
                    { }
                    catch (Exception)
                    { }
                }

                string uiCultureName = callContext.GetData(currentUICultureName) as string;
                if (!String.IsNullOrEmpty(uiCultureName))
                {
                    callContext.SetData(currentUICultureName, Thread.CurrentThread.CurrentUICulture.Name);
                    try
                    {
                        Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(uiCultureName);
                    }
                    catch (CultureNotFoundException)
                    { }
                    catch (Exception)
                    { }
                }
            }

            private static void EnsureClientVersionCompatible(IMethodCallMessage message)
            {
                bool isCompatible = false;
                if (message.Properties.Contains(clientVersionKey))
                {
                    isCompatible = ((Version)message.Properties[clientVersionKey]
                                        >= MinRequiredVersionInfo.Version);
                }

                if (!isCompatible)
                {
                    string str0 = string.Format(CultureInfo.CurrentCulture,
                                   RemotingStrings.ErrorAdsiProviderNotCompatibleWithService,
                                   "2023");

                    throw ServiceUnavailableException.CreateVersionIncompatibleException(str0);
                }
            }

            /// <summary>
            /// Compares exact types, so classes derived from SocketException do not match.
            /// </summary>
            private static bool IsSocketException(Exception e)
            {
                if (e.GetType() == typeof(SocketException))
                    return true;

                if (e.InnerException != null && e.InnerException.GetType() == typeof(SocketException))
                    return true;

                return false;
            }

            #endregion Server
        }

        /// <summary>
        /// SetSearchPreference passes a pointer to an unmanaged preference array in Args[0] and its
        /// count in Args[1]; the array is copied to the server, filled in there and its statuses
        /// written back to the client.
        /// </summary>
        private class SetSearchPreferenceProcessor : MethodMessageProcessor
        {
            private const string nameClientPtrSearchPrefs = "clientPtrSearchPrefs";
            private const string nameServerPtrSearchPrefs = "serverPtrSearchPrefs";
            private const string nameNumberSearchPrefs = "numberSearchPrefs";
            private const string nameSearchPrefs = "searchPrefs";

            public override IMethodCallMessage ProcessClientCallMethodMessage(IMethodCallMessage message)
            {
                message = base.ProcessClientCallMethodMessage(message);
                IntPtr ptrSearchPrefs = (IntPtr)message.Args[0];
                int numSearchPrefs = (int)message.Args[1];

                // The client address is kept as a long so it can travel in the context and be
                // found again on the client return.
                message.LogicalCallContext.SetData(nameClientPtrSearchPrefs, ptrSearchPrefs.ToInt64());
                AdsSearchPrefInfo[] searchPrefs = DirectorySearchMarshaler.MarshalSearchPreferencesFromUnmanaged(
                    ptrSearchPrefs, numSearchPrefs);
                if (searchPrefs != null)
                {
                    message.LogicalCallContext.SetData(nameSearchPrefs, searchPrefs);
                }
                return message;
            }

            public override IMethodCallMessage ProcessServerCallMethodMessage(IMethodCallMessage message)
            {
                message = base.ProcessServerCallMethodMessage(message);

                AdsSearchPrefInfo[] searchPrefs = (AdsSearchPrefInfo[])message.LogicalCallContext.GetData(nameSearchPrefs);
                // Stays zero when the client sent no preferences, and the server return step then
                // has nothing to read or free.
                nint ptrSearchPrefs = IntPtr.Zero;
                if (searchPrefs != null)
                {
                    ptrSearchPrefs = DirectorySearchMarshaler.MarshalSearchPreferencesToUnmanaged(searchPrefs);
                }

                message.Args[0] = ptrSearchPrefs;
                message.LogicalCallContext.SetData(nameServerPtrSearchPrefs, ptrSearchPrefs.ToInt64());
                // The count comes from the marshaled array length, not Args[1], so it matches the
                // server-side allocation.
                message.LogicalCallContext.SetData(nameNumberSearchPrefs, searchPrefs == null ? 0 : searchPrefs.Length);

                return message;
            }

            public override IMethodReturnMessage ProcessServerReturnMethodMessage(IMethodReturnMessage message)
            {
                message = base.ProcessServerReturnMethodMessage(message);

                object objPtr = message.LogicalCallContext.GetData(nameServerPtrSearchPrefs);
                if (objPtr == null)
                {
                    return message;
                }

                long l = (long)objPtr;
                IntPtr ptrSP = new IntPtr(l);

                object objNumSP = message.LogicalCallContext.GetData(nameNumberSearchPrefs);
                if (objNumSP == null)
                {
                    return message;
                }

                int numSP = (int)objNumSP;

                // A zero pointer means nothing was allocated on the server, so there is nothing to
                // read back or free.
                if (ptrSP == IntPtr.Zero)
                {
                    return message;
                }

                try
                {
                    AdsSearchPrefInfo[] pis = DirectorySearchMarshaler.MarshalSearchPreferencesFromUnmanaged(
                        ptrSP, numSP);

                    message.LogicalCallContext.SetData(nameSearchPrefs, pis);
                }
                finally
                {
                    // The server copy is freed even if reading it back throws.
                    DirectorySearchMarshaler.FreeSearchPreferences(ptrSP, numSP);
                }

                return message;
            }

            public override IMethodReturnMessage ProcessClientReturnMethodMessage(IMethodReturnMessage message)
            {
                message = base.ProcessClientReturnMethodMessage(message);

                object objPtr = message.LogicalCallContext.GetData(nameClientPtrSearchPrefs);
                if (objPtr == null)
                {
                    return message;
                }

                long l = (long)objPtr;
                IntPtr ptrSP = new IntPtr(l);
                if (ptrSP == IntPtr.Zero)
                {
                    return message;
                }

                AdsSearchPrefInfo[] pis = (AdsSearchPrefInfo[])message.LogicalCallContext.GetData(nameSearchPrefs);
                if (pis == null)
                {
                    return message;
                }

                // Writes the statuses reported by the server into the caller's array at its
                // original address.
                DirectorySearchMarshaler.UpdateSearchPreferencesStatus(pis, ptrSP);

                return message;
            }
        }

        /// <summary>
        /// GetColumn fills a column structure through the pointer in Args[2]; the server fills its
        /// own buffer, ships the contents, and the client writes them into the caller's buffer.
        /// </summary>
        private class GetColumnProcessor : MethodMessageProcessor
        {
            private const string nameClientPtrSearchColumn = "clientPtrSearchColumn";
            private const string nameServerPtrSearchColumn = "serverPtrSearchColumn";
            private const string nameSearchColumn = "searchColumn";

            public override IMethodCallMessage ProcessClientCallMethodMessage(IMethodCallMessage message)
            {
                message = base.ProcessClientCallMethodMessage(message);
                nint ptrColumn = (nint)message.Args[2];
                message.LogicalCallContext.SetData(nameClientPtrSearchColumn, ptrColumn);
                return message;
            }

            public override IMethodCallMessage ProcessServerCallMethodMessage(IMethodCallMessage message)
            {
                message = base.ProcessServerCallMethodMessage(message);
                // The server supplies an empty column buffer of its own in place of the client's
                // address.
                nint ptrColumn = DirectorySearchMarshaler.AllocateMemoryForEmptyAdsSearchColumn();
                message.Args[2] = ptrColumn;
                message.LogicalCallContext.SetData(nameServerPtrSearchColumn, ptrColumn);
                return message;
            }

            public override IMethodReturnMessage ProcessServerReturnMethodMessage(IMethodReturnMessage message)
            {
                message = base.ProcessServerReturnMethodMessage(message);

                object objPtr = message.LogicalCallContext.GetData(nameServerPtrSearchColumn);
                if (objPtr == null)
                {
                    return message;
                }

                nint ptrColumn = (nint)objPtr;
                if (ptrColumn == IntPtr.Zero)
                {
                    return message;
                }

                try
                {
                    AdsSearchColumn searchColumn = DirectorySearchMarshaler.MarshalSearchColumnFromUnmanaged(ptrColumn);
                    message.LogicalCallContext.SetData(nameSearchColumn, searchColumn);
                }
                finally
                {
                    // The server buffer is freed even if marshaling the column throws.
                    DirectorySearchMarshaler.FreeAdsColumn(ptrColumn);
                }
                return message;
            }

            public override IMethodReturnMessage ProcessClientReturnMethodMessage(IMethodReturnMessage message)
            {
                message = base.ProcessClientReturnMethodMessage(message);
                object objPtr = message.LogicalCallContext.GetData(nameClientPtrSearchColumn);
                if (objPtr == null)
                {
                    return message;
                }

                nint ptrColumn = (nint)objPtr;
                if (ptrColumn == IntPtr.Zero)
                {
                    return message;
                }

                AdsSearchColumn searchColumn = (AdsSearchColumn)message.LogicalCallContext.GetData(nameSearchColumn);
                if (searchColumn == null)
                {
                    return message;
                }
                // Fills the caller's column at the address it passed to GetColumn.
                DirectorySearchMarshaler.WriteAdsColumnToUnmanaged(searchColumn, ptrColumn);

                return message;
            }
        }

        /// <summary>
        /// FreeColumn runs entirely on the client: the column fields it frees were written there by
        /// GetColumn's client return step.
        /// </summary>
        private class FreeColumnProcessor : MethodMessageProcessor
        {
            public override IMethodCallMessage ProcessClientCallMethodMessage(IMethodCallMessage message)
            {
                message = base.ProcessClientCallMethodMessage(message);
                DirectorySearchMarshaler.FreeAdsColumnFields((nint)message.Args[0]);
                return message;
            }

            /// <summary>
            /// The server's column memory was already freed in GetColumn's return step, so nothing
            /// is left to free there.
            /// </summary>
            public override IMethodCallMessage ProcessServerCallMethodMessage(IMethodCallMessage message)
            {
                message = base.ProcessServerCallMethodMessage(message);
                message.Args[0] = IntPtr.Zero; // nullify on server.
                return message;
            }
        }

        private enum FormatterType
        {
            Unknown = 0,

            Binary = 1,

            Soap = 2,
        }

        /// <summary>
        /// The version key is a message property; the other names are logical call context keys
        /// that client and server must share.
        /// </summary>
        private const string messagePropertiesKeyPrefix = "ADM.";
        private const string clientVersionKey = messagePropertiesKeyPrefix + "ClientVersion";
        private const string adsiErrorName = "AdsiError";
        private const string currentCultureName = "CurrentCulture";
        private const string currentUICultureName = "CurrentUICulture";

        /// <summary>
        /// Set through the Next properties before CreateSink runs.
        /// </summary>
        private IClientChannelSinkProvider nextClientProvider;
        private IServerChannelSinkProvider nextServerProvider;
    }
}
