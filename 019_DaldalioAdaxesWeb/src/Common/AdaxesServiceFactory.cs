/*
 * Hands out connections to the Adaxes service for web requests through one shared factory
 * instance, and remembers in the session which service host a user connected to. The three public
 * and internal GetNearestService overloads all pass to a single abstract method, filling in no
 * credential or no cache bypass. The private implementation first works out credentials: an
 * explicit credential wins over the signed-in user's credential. It then either finds the nearest
 * service or reconnects by the host name stored in the session. Each connection is tried first
 * without credentials and then again with the user's credentials.
 */
using System;
using System.Diagnostics;
using System.Net;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common
{
    public abstract class AdaxesServiceFactory
    {
        /// <summary>
        /// Created once during type initialisation, so Instance never returns null and needs no
        /// locking.
        /// </summary>
        private static AdaxesServiceFactory instance = new AdaxesServiceFactoryImpl();

        /// <summary>
        /// Protected so that only nested subclasses can be created; callers go through Instance.
        /// </summary>
        protected AdaxesServiceFactory()
        {
        }

        public static AdaxesServiceFactory Instance
        {
            get { return instance; }
        }

        public IAdmService GetNearestService(IHttpContext httpContext)
        {
            return GetNearestService(httpContext, null, false);
        }

        public IAdmService GetNearestService(IHttpContext httpContext, NetworkCredential credential)
        {
            return GetNearestService(httpContext, credential, false);
        }

        internal IAdmService GetNearestService(IHttpContext httpContext, bool skipCache)
        {
            return GetNearestService(httpContext, null, skipCache);
        }

        internal abstract IAdmService GetNearestService(
            IHttpContext httpContext, NetworkCredential credential, bool skipCache);

        /// <summary>
        /// Drops the session-cached service host so that the next cached GetNearestService call
        /// finds the nearest service again.
        /// </summary>
        public abstract void ResetCache(IHttpContext context);

        #region AdaxesServiceFactoryImpl class

        private class AdaxesServiceFactoryImpl : AdaxesServiceFactory
        {
            /// <summary>
            /// Session key under which the DNS host name of the first service reached is stored for
            /// the rest of the session.
            /// </summary>
            private const string nearestServiceNameSessionKey = "AdaxesServiceFactoryImpl.NearestServiceName";

            internal override IAdmService GetNearestService(
                    IHttpContext httpContext, NetworkCredential credential, bool skipCache)
            {
                if (httpContext == null)
                {
                    throw new ArgumentNullException("httpContext");
                }

                // Both values stay null when there is neither an explicit credential nor an
                // authenticated user with a credential, so GetService can only try the
                // credential-less connection.
                string username = null, password = null;
                if (credential != null)
                {
                    username = NetworkCredentialHelper.ExtractUserName(credential);
                    password = credential.Password;
                }
                else if (httpContext.CurrentUser.IsAuthenticated
                    && httpContext.CurrentUser.Credential != null)
                {
                    username = NetworkCredentialHelper.ExtractUserName(httpContext.CurrentUser.Credential);
                    password = httpContext.CurrentUser.Credential.Password;
                }

                // With no session there is nowhere to remember the host, so every call finds the
                // nearest service again and nothing is stored.
                if (skipCache || httpContext.Session == null)
                {
                    return GetService(null, username, password);
                }

                IAdmService result;
                string serviceName = (string)httpContext.Session[nearestServiceNameSessionKey];
                if (serviceName != null)
                {
                    result = GetService(serviceName, username, password);
                }
                else
                {
                    result = GetService(null, username, password);
                    // Only the host name is cached, not the service object, so later requests open
                    // a fresh connection to the same host by name.
                    serviceName = result.DnsHostName;
                    httpContext.Session[nearestServiceNameSessionKey] = serviceName;
                    Trace.TraceInformation("Connected to the Adaxes service on {0}", serviceName);
                }
                return result;
            }

            public override void ResetCache(IHttpContext context)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }

                context.Session.Remove(nearestServiceNameSessionKey);
            }

            /// <summary>
            /// Connects without credentials first; on any exception it retries once with the user's
            /// credentials if a user name is known, otherwise the original exception is rethrown.
            /// An exception from the retry propagates as is.
            /// </summary>
            private static IAdmService GetService(string serviceName, string username, string password)
            {
                try
                {
                    return GetServiceCore(serviceName, null, null);
                }
                catch (Exception)
                {
                    // If connecting without explicit credentials fails, retry with the user's credentials.
                    if (!string.IsNullOrEmpty(username))
                    {
                        return GetServiceCore(serviceName, username, password);
                    }
                    throw;
                }
            }

            /// <summary>
            /// A null or empty service name means "find the nearest service"; any other name
            /// connects to that specific host.
            /// </summary>
            private static IAdmService GetServiceCore(string serviceName, string username, string password)
            {
                if (string.IsNullOrEmpty(serviceName))
                {
                    return AdmObjectFactory.AdaxesNamespace.GetNearestService(null, username, password);
                }
                return AdmObjectFactory.AdaxesNamespace.GetService(serviceName, username, password);
            }
        }

        #endregion
    }
}
