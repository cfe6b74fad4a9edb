/*
 * Checks each incoming call in turn: the service must be available, the client context id present
 * and its host not banned, and the client version high enough. If a check fails, the sink returns
 * a result message carrying the exception, and the next sink is never called. For accepted calls,
 * the sink applies the client's time zone and cultures and lets an optional processor rewrite the
 * call and its result. It also attaches the last ADSI error and converts exceptions that cannot be
 * passed back. The finally block restores the cultures and clears the context id.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Microsoft.IdentityModel.Tokens;
using Daldalio.Adaxes;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Utils;
using Daldalio.Remoting;
using Daldalio.Remoting.Messaging;
using AdmAdsiInterop = Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Remoting
{
    /// <summary>
    /// Fetches ClientContextId from the input message, and assigns it to call context.
    /// Optionally replaces UI catures, saves replaced ones in the caller context, and replaces them on return.
    /// Handles exceptions.
    /// </summary>
    internal class AdmServerMessageSink : ServerMessageSink
    {
        /// <summary>
        /// Types that IsSerializable rejects even when they are marked serializable. The match is
        /// on the exact type, so subclasses are not covered.
        /// </summary>
        private static readonly HashSet<Type> nonSerializableExceptions = new HashSet<Type>
        {
            typeof(SqlException), 
            typeof(System.DirectoryServices.Protocols.LdapException),
            typeof(System.DirectoryServices.Protocols.DirectoryOperationException), 
            typeof(System.ComponentModel.Win32Exception),
            typeof(SecurityTokenSignatureKeyNotFoundException),
            typeof(JsonException),
            typeof(ConfigurationErrorsException)
        };

        /// <summary>
        /// Further rejected types, matched by full name with case ignored, so their assemblies need
        /// not be referenced.
        /// </summary>
        private static readonly HashSet<string> nonSerializableExceptionNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "Newtonsoft.Json.JsonReaderException",
            "System.Text.Json.JsonReaderException"
        };

        public override async Task<Message> ProcessMessage(Message message)
        {
            ExceptionHelper.ThrowIfNull(message, "message");

            try
            {
                EnsureServiceAvailable();
                EnsureClientContextIdValid(message);
                EnsureClientVersionCompatible(message);
            }
            catch (Exception e)
            {
                var exceptionReturnMessage = new MethodCallResultMessage
                {
                    Exception = e,
                };

                return exceptionReturnMessage;
            }

            SetTimeZone(message);
            // This is the first of two calls. It stores the server culture names in the message
            // and switches the thread to the client cultures; the call in finally swaps them back.
            ReplaceCurrentCultures(message);

            try
            {
                var methodMessage = message as MethodCallMessage;
                // Messages that are not method calls pass through without a processor, ADSI error
                // handling or exception conversion.
                if (methodMessage == null)
                {
                    return await NextSink.ProcessMessage(message).ConfigureAwait(false);
                }

                var processor = MethodMessageProcessor.GetMessageProcessor(methodMessage);
                if (processor != null)
                {
                    methodMessage = processor.ProcessServerCallMethodMessage(methodMessage);
                }

                var returnMessage = (MethodCallResultMessage) await NextSink.ProcessMessage(methodMessage).ConfigureAwait(false);
                AdsiError adsiError = AdsiError.GetLast();
                // A non-zero last ADSI error is copied into the result under AdmAdsiError and then
                // cleared.
                if (adsiError.ErrorCode != 0)
                {
                    AdsiError.ClearLast();
                    returnMessage.SetProperty("AdmAdsiError", adsiError);
                }

                if (returnMessage.Exception != null)
                {
                    returnMessage.Exception = EnsureCanPassThroughRemoting(returnMessage.Exception);
                }
                else
                {
                    // An exception returned as a value rather than thrown gets the same
                    // conversion.
                    var returned = returnMessage.ReturnValue as Exception;
                    if (returned != null)
                    {
                        returnMessage.ReturnValue = EnsureCanPassThroughRemoting(returned);
                    }
                }

                // The processor sees the result only after exceptions have been converted.
                if (processor != null)
                {
                    returnMessage = processor.ProcessServerReturnMethodMessage(methodMessage, returnMessage);
                }

                return returnMessage;
            }
            finally
            {
                ReplaceCurrentCultures(message);
                // Clears the id stored by EnsureClientContextIdValid for this call.
                ClientContextIdHolder.Set(null);
            }
        }

        private static void EnsureServiceAvailable()
        {
            AdmAdsiInterop.ADM_SERVICE_STATUS_ENUM status;

            string backgroundServiceName;
            status = ServiceStatusObservable.GetServiceStatus(out backgroundServiceName);

            // The status and the service name from the out parameter are both passed to the
            // exception.
            if (status != AdmAdsiInterop.ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_AVAILABLE)
            {
                var ex = new ServiceUnavailableException(backgroundServiceName, status);
                throw ex;
            }
        }

        private static void EnsureClientContextIdValid(Message message)
        {
            string clientContextIdString = message.GetProperty<string>("AdmClientContextId");

            // A missing or empty AdmClientContextId property rejects the call.
            if (string.IsNullOrEmpty(clientContextIdString))
            {
                throw new RemotingException(Resources.Strings.ErrorClientContextCookieIsNotSet);
            }

            ClientContextId clientContextId = ClientContextId.Parse(clientContextIdString);
            // A banned host is rejected before the id is stored for the call.
            BanManager.ThrowIfContextIsBanned(clientContextId);

            ClientContextIdHolder.Set(clientContextId);
        }

        private static void EnsureClientVersionCompatible(Message message)
        {
            Version clientVersion = null;
            bool isCompatibleWithServiceClientVersion = false;
            // A missing AdmVersion property leaves the flag false. Such clients are rejected just
            // like those below MinRequiredVersionInfo.Version.
            if (message.Properties.TryGetValue("AdmVersion", out var res))
            {
                clientVersion = (Version) res;
                isCompatibleWithServiceClientVersion = (clientVersion >= MinRequiredVersionInfo.Version);
            }

            if (!isCompatibleWithServiceClientVersion)
            {
                throw ServiceUnavailableException.CreateVersionIncompatibleException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Resources.Strings.ErrorAdsiProviderNotCompatibleWithService,
                        "2025.1"));
            }

            ClientVersionHolder.Set(clientVersion);
        }

        private static void SetTimeZone(Message message)
        {
            TimeZoneInfo timeZone = message.GetProperty<TimeZoneInfo>("AdmTimeZone");
            // Without an AdmTimeZone property the time zone is left unchanged.
            if (timeZone != null)
            {
                ClientTimeZoneMarshaller.SetClientTimeZone(timeZone);
            }
        }

        /// <summary>
        /// Replaces message culture information with current server culture.
        /// Saves replaced culture information with in the message.
        /// </summary>
        private static void ReplaceCurrentCultures(Message message)
        {
            // The message property is overwritten with the value being replaced, so a second call
            // restores the first state. Example: with client de-DE and server en-US, the first
            // call leaves en-US in the message and de-DE on the thread. The second call puts de-DE
            // back in the message and en-US back on the thread.
            string clientCultureName = message.GetProperty<string>("AdmCurrentCulture");
            if (!string.IsNullOrEmpty(clientCultureName))
            {
                string serverCultureName = Thread.CurrentThread.CurrentCulture.Name;
                message.SetProperty("AdmCurrentCulture",
                    serverCultureName);
                try
                {
                    // Any exception here is ignored. An unknown culture name leaves the thread
                    // culture unchanged, although the message already holds the server name.
                    Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo(clientCultureName);
                }
                catch (CultureNotFoundException)
                {
                }
                catch (Exception)
                {
                }
            }

            string clientUICultureName = message.GetProperty<string>("AdmCurrentUICulture");
            if (!string.IsNullOrEmpty(clientUICultureName))
            {
                string serverUICultureName = Thread.CurrentThread.CurrentUICulture.Name;
                message.SetProperty("AdmCurrentUICulture",
                    serverUICultureName);
                try
                {
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(clientUICultureName);
                }
                catch (CultureNotFoundException)
                {
                }
                catch (Exception)
                {
                }
            }
        }

        private Exception EnsureCanPassThroughRemoting(Exception e, int deepness = 0)
        {
            // Chains deeper than 16 are cut. The exception at depth 16 becomes null, so the one
            // above it loses its inner exception and is rebuilt.
            if (deepness >= 16)
                return null;

            Exception innerEx = null;
            if (e.InnerException != null)
                innerEx = EnsureCanPassThroughRemoting(e.InnerException, deepness + 1);

            Type exType = e.GetType();
            var currentAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            // The exception is returned unchanged only when its inner chain was kept as is, its
            // type passes IsSerializable and it is not defined in this assembly. Anything else is
            // cloned or converted below.
            if (!(innerEx != e.InnerException || !IsSerializable(exType) || exType.Assembly == currentAssembly))
                return e;

            var ace = e as ICloneableException;
            // Reached only for a serializable type from another assembly whose inner chain
            // changed. The exception rebuilds itself around the converted inner exception.
            if (ace != null && exType.Assembly != currentAssembly && IsSerializable(exType))
                return ace.Clone(innerEx);

            var comException = e as COMException;
            if (comException != null)
            {
                // ERROR_DS_UNWILLING_TO_PERFORM
                if (comException.HResult == ComHresult.FromWin32(8245))
                    return new UnwillingToPerformException(comException.Message, innerEx);

                // ERROR_DS_NO_SUCH_OBJECT
                if (comException.HResult == ComHresult.FromWin32(8240))
                    return new DirectoryObjectNotFoundException(comException.Message, innerEx);

                // Other COM errors keep their message and error code.
                return new DirectoryComException(e.Message, comException.ErrorCode, innerEx);
            }

            if (e is JsonException)
            {
                return new ServiceJsonException(e.Message, innerEx);
            }

            // E_FAIL
            return new DirectoryComException(e.Message, unchecked((int)0x80004005), innerEx);
        }

        private static bool IsSerializable(Type type)
        {
            // A type must be marked serializable and appear in neither list.
            if (!type.IsSerializable)
                return false;

            if (nonSerializableExceptions.Contains(type))
                return false;

            if (nonSerializableExceptionNames.Contains(type.FullName))
                return false;

            return true;
        }
    }
}
