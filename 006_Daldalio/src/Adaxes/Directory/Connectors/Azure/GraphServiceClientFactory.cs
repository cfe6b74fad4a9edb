/*
 * Builds Microsoft Graph beta clients for a domain's national cloud and caches one client per
 * domain name. GraphServiceClientFactory owns a single HttpClient with tracing, retry and redirect
 * handlers, and every client it creates shares that HttpClient. GraphServiceClientProvider turns a
 * domain's connection info into a client-secret credential and passes it to the factory. The
 * provider's cache is emptied for a domain when ResetForDomain is called or when an Azure AD
 * domain is registered again. The provider's Dispose releases the shared HttpClient when the
 * service shuts down.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using Azure.Core;
using Microsoft.Graph;
using Microsoft.Graph.Beta;
using Microsoft.Kiota.Abstractions.Authentication;
using Microsoft.Kiota.Http.HttpClientLibrary.Middleware;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
    /// <summary>
    /// Creates Graph clients that all send their requests through one HttpClient, which lives until
    /// Dispose is called.
    /// </summary>
    internal sealed class GraphServiceClientFactory : IDisposable
    {
        private readonly HttpClient httpClient;
        private const string azureADClientApiVersion = "beta";

        public GraphServiceClientFactory(Func<ITracer> tracerProvider)
        {
            // The tracer provider is called only once, here, so changing the trace setting later
            // does not add or remove tracing for this factory.
            httpClient = CreateHttpClient(tracerProvider);
        }

        public void Dispose()
        {
            httpClient.Dispose();
        }

        /// <summary>
        /// The token scope is the cloud's Graph URL plus ".default", with exactly one slash between
        /// them: a URL without a trailing slash gets "/.default", and a URL with one gets
        /// ".default".
        /// </summary>
        public GraphServiceClient Create(TokenCredential credential, M365NationalCloudInfo nationalCloud)
        {
            var apiBaseUrl = GetApiBaseUrl(nationalCloud);

            var msGraphScope = nationalCloud.GraphApiUrl;
            if (!msGraphScope.EndsWith("/", StringComparison.Ordinal))
            {
                msGraphScope += "/.default";
            }
			else
			{
                msGraphScope += ".default";
			}

            return new GraphServiceClient(httpClient, credential, new[] { msGraphScope }, apiBaseUrl);
        }

        public GraphServiceClient Create(IAuthenticationProvider authProvider, M365NationalCloudInfo nationalCloud)
        {
            var apiBaseUrl = GetApiBaseUrl(nationalCloud);

            return new GraphServiceClient(httpClient, authProvider, apiBaseUrl);
        }

        /// <summary>
        /// Adds the "beta" version segment to the Graph URL and keeps exactly one slash, using the
        /// same rule as the scope: "X" and "X/" both become "X/beta".
        /// </summary>
        private static string GetApiBaseUrl(M365NationalCloudInfo nationalCloud)
        {
            var apiBaseUrl = nationalCloud.GraphApiUrl;
            if (!apiBaseUrl.EndsWith("/", StringComparison.Ordinal))
            {
                apiBaseUrl += "/" + azureADClientApiVersion;
            }
			else
			{
                apiBaseUrl += azureADClientApiVersion;
            }
            return apiBaseUrl;
        }

        private static HttpClient CreateHttpClient(Func<ITracer> tracerProvider)
        {
            // The handlers are passed in this order: the trace handler, which is added only when
            // the provider returns a tracer, then retry, then redirect.
            var middlewares = new List<DelegatingHandler>();
            var tracer = tracerProvider.Invoke();
            if (tracer != null)
            {
                middlewares.Add(new AzureADRequestTraceHandler(tracer));
            }
            middlewares.Add(new RetryHandler());
            middlewares.Add(new RedirectHandler());

            return GraphClientFactory.Create(middlewares);
        }
    }

    /// <summary>
    /// Hands out Graph clients for managed Azure AD domains, either newly built or taken from a
    /// per-domain cache that is guarded by a lock on the dictionary itself.
    /// </summary>
    internal sealed class GraphServiceClientProvider : IGraphServiceClientProvider, IDisposable
    {
        private static GraphServiceClientProvider instance;

        public static GraphServiceClientProvider Instance
        {
            get
            {
                // Double-checked initialization: most calls read the field without taking the
                // lock, and the check is repeated inside the lock so that only one instance is
                // ever created.
                if (instance == null)
                {
                    lock (instanceSyncRoot)
                    {
                        if (instance == null)
                        {
                            var configurationSettings =
                                ManagedDomainConfigurationSettings.Instance.AzureAD;

                            var newInstance = new GraphServiceClientProvider(configurationSettings);

                            // The barrier makes the fully built instance visible to other threads
                            // before its reference is published, because those threads read the
                            // field without the lock.
                            Thread.MemoryBarrier();

                            instance = newInstance;
                            // The shared HttpClient is released, and the event handler removed,
                            // when the service shuts down.
                            Initializer.ServiceShutDown +=
                                (sender, args) => newInstance.Dispose();
                        }
                    }
                }

                return instance;
            }
        }

        private readonly GraphServiceClientFactory clientFactory;
        /// <summary>
        /// Maps a domain name to its cached client. Keys are compared case-insensitively, so
        /// "Contoso" and "contoso" share one entry.
        /// </summary>
        private readonly Dictionary<string, GraphServiceClient> createdClients;

        public GraphServiceClientProvider(AzureADConfigurationSettings configurationSettings)
        {
            createdClients = new Dictionary<string, GraphServiceClient>(StringComparer.OrdinalIgnoreCase);

            // The trace setting is read when the factory builds its HttpClient, which happens
            // once, inside this constructor.
            clientFactory = new GraphServiceClientFactory(() =>
            {
                if (!configurationSettings.Trace.Enabled)
                    return null;

                return AzureADTracerFactory.GetInstance();
            });

            ManagedDomainServices.Registration += ManagedDomainServicesOnRegistration;
        }

        public GraphServiceClient CreateNew(AzureADDomainConnectionInfo connectionInfo)
        {
            _ = connectionInfo.AzureDomainCredential;

            return CreateClientCore(connectionInfo);
        }

        public GraphServiceClient CreateNewForDomain(string domainName)
        {
            var connectionInfo = GetDomainConnectionInfo(domainName);

            return CreateClientCore(connectionInfo);
        }

        public GraphServiceClient CreateNewForDomain(ManagedDomain domain)
        {
            // The cast throws InvalidCastException if the domain's connection info is not Azure AD
            // connection info.
            return this.CreateClientCore((AzureADDomainConnectionInfo)domain.GetConnectionInfo(true));
        }

        public GraphServiceClient GetForDomain(string domainName)
        {
            GraphServiceClient result;
            lock (createdClients)
            {
                if (createdClients.TryGetValue(domainName, out GraphServiceClient cachedResult))
                {
                    return cachedResult;
                }
            }

            // The client is built outside the lock, so a slow build for one domain does not block
            // lookups for other domains.
            result = CreateNewForDomain(domainName);

            lock (createdClients)
            {
                // If another thread cached a client for this domain during the build, its client
                // is returned and the one just built is dropped, so the cache keeps a single
                // client per domain.
                if (createdClients.TryGetValue(domainName, out GraphServiceClient cachedResult))
                {
                    // corner case - value created by other thread while releasing a lock
                    return cachedResult;
                }

                createdClients.Add(domainName, result);
            }

            return result;
        }

        public void ResetForDomain(string domainName)
        {
            lock (createdClients)
            {
                createdClients.Remove(domainName);
            }
        }

        private static AzureADDomainConnectionInfo GetDomainConnectionInfo(string domainName)
        {
            var domain = ManagedDomainServices.GetManagedDomain(domainName);

            return (AzureADDomainConnectionInfo)domain.GetConnectionInfo(true);
        }

        private GraphServiceClient CreateClientCore(AzureADDomainConnectionInfo connectionInfo)
        {
            var azureADMService = connectionInfo.AzureDomainCredential;

            var nationalCloudInfo = new M365NationalCloudInfo(connectionInfo.NationalCloud);

            var tenantId = azureADMService.TenantId;
            var appId = azureADMService.ApplicationId;
            var secret = azureADMService.Secret;
            // Tokens are requested from the national cloud's own authority host, which matches the
            // Graph URL used by the factory.
            var credential = new global::Azure.Identity.ClientSecretCredential(
                tenantId,
                appId,
                secret,
                new global::Azure.Identity.ClientSecretCredentialOptions
                {
                    AuthorityHost = new Uri(nationalCloudInfo.AuthUrl)
                }
            );

            return clientFactory.Create(credential, nationalCloudInfo);
        }

        /// <summary>
        /// When an Azure AD domain is registered, its cached client is removed, so the next
        /// GetForDomain call builds a new client from the current connection info.
        /// </summary>
        private void ManagedDomainServicesOnRegistration(object sender,
            ManagedDomainRegistrationEventArgs e)
        {
            if (e.ManagedDomain.DirectoryType != DirectoryType.AzureAD)
                return;

            lock (createdClients)
            {
                createdClients.Remove(e.ManagedDomain.Name);
            }
        }

        private static readonly object instanceSyncRoot = new();

        /// <summary>
        /// Disposing the factory releases the HttpClient that all clients it created depend on.
        /// </summary>
        public void Dispose()
        {
            clientFactory.Dispose();
            
            ManagedDomainServices.Registration -= ManagedDomainServicesOnRegistration;
        }
    }
}
