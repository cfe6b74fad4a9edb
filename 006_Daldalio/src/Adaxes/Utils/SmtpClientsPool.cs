/*
 * Keeps reusable MailKit SMTP clients that are already connected and authenticated, with one pool
 * entry per combination of host, port, sender and credentials. A caller rents a client for given
 * settings and returns it with the same settings so it lands in the same entry. Each entry checks
 * a stacked client with NOOP and connects a new one when none works. Cleanup drops idle entries
 * and probes the others' clients. Entra ID entries sign in with OAuth2 using a cached token.
 */
using Microsoft.Identity.Client;
using MimeKit;
using MimeKit.Text;
using MailKit.Net.Smtp;
using MailKit.Security;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Management;
using System.Collections.Concurrent;
using System.Net;

namespace Daldalio.Adaxes.Utils;

public class SmtpClientsPool : IDisposable
{
    /// <summary>
    /// Keyed by GetMailSettingsKey; an entry is created on the first rent for its key.
    /// </summary>
    private readonly ConcurrentDictionary<string, MailPoolEntry> pools = new();

    // Rent the client from the mail pool
    public SmtpClient Rent(MailSettings settings)
    {
        string key = GetMailSettingsKey(settings);
        // GetOrAdd may run CreateEntry more than once under contention but stores one entry.
        // Building an entry opens no connection, so a discarded entry holds nothing.
        return pools.GetOrAdd(key, _ => CreateEntry(settings)).Rent();
    }

    // Return the client back to the pool
    public void Return(MailSettings settings, SmtpClient client)
    {
        string key = GetMailSettingsKey(settings);

        if (pools.TryGetValue(key, out var entry))
        {
            entry.Return(client);
        }
        else
        {
            // the pool has been removed already.
            client.Disconnect(true);
            client.Dispose();
        }
    }

    // Remove and dispose unused mail pools
    public void Cleanup()
    {
        foreach (var pool in pools)
        {
            if (pool.Value.NeedBeRemoved())
            {
                ((ICollection<KeyValuePair<string, MailPoolEntry>>)pools).Remove(pool);
                pool.Value.Dispose();
            }
            else
            {
                pool.Value.CleanUpClosedConnections();
            }
        }
    }

    public void TryConnect(MailSettings mailSettings)
    {
        // The throwaway entry is never added to the pool, so the test connection leaves pooled
        // clients alone. Connection errors reach the caller.
        using var mailPoolEntry = new MailPoolEntry(mailSettings);
        mailPoolEntry.TryConnect();
    }

    public void Dispose()
    {
        foreach (var pool in pools)
        {
            pool.Value.Dispose();
        }
    }

    private MailPoolEntry CreateEntry(MailSettings settings)
    {
        IAdmSmtpAuth? auth = settings.SmtpAuth;
        MailPoolEntry newPool;

        if (auth?.AuthType == SmtpAuthType.EntraId)
        {
            newPool = new EntraIdMailPoolEntry(settings);
        }
        else
        {
            newPool = new MailPoolEntry(settings);
        }
        return newPool;
    }

    private static string GetMailSettingsKey(MailSettings settings)
    {
        // Secrets enter the key only as hash codes, so a changed password or client secret yields
        // a new key and entry. The old entry then ages out through Cleanup.
        if (settings.SmtpAuth is IAdmSmtpEntraIdAuth entraAuth)
        {
            return $"{settings.Host}|{settings.Port}|{settings.From}|{entraAuth.AuthType}|{entraAuth.TenantId}|{entraAuth.ClientId}|{entraAuth.ClientSecret.GetHashCode()}";
        }

        if (settings.SmtpAuth is IAdmSmtpBasicAuth basicAuth && basicAuth.UserName != null && basicAuth.Password != null)
        {
            return $"{settings.Host}|{settings.Port}|{settings.From}|{basicAuth.AuthType}|{basicAuth.UserName}|{basicAuth.Password.GetHashCode()}";
        }

        // Reached with no auth, or with basic auth lacking a user name or password; keyed on host,
        // port, sender and auth type only.
        return $"{settings.Host}|{settings.Port}|{settings.From}|{settings.SmtpAuth?.AuthType}";
    }

    /// <summary>
    /// Holds idle clients for one key as a stack, so the most recently returned client is rented
    /// first. Access to the stack and lastRent locks on the entry.
    /// </summary>
    private class MailPoolEntry : IDisposable
    {
        private const int maxClientsCount = 10;
        private readonly TimeSpan connectionCleanupInterval;
        private Stack<SmtpClient> clients = [];
        private DateTime lastRent;
        private readonly ICurrentDateTime currentDate;
        protected readonly MailSettings Settings;

        public MailPoolEntry(MailSettings settings, TimeSpan? connectionCleanupInterval = null, ICurrentDateTime currentDate = null)
        {
            Settings = settings;
            this.currentDate = currentDate ?? CurrentDateTime.Instance;
            this.connectionCleanupInterval = connectionCleanupInterval ?? TimeSpan.FromMinutes(5);
        }


        /// <summary>
        /// Pops under the lock but sends NOOP outside it, so a slow server does not block other
        /// renters. A failing client is disposed and the next one is tried. An empty stack leads to
        /// a new connection, also made outside the lock.
        /// </summary>
        internal SmtpClient Rent()
        {
            SmtpClient result = null;

            while (true)
            {
                lock (this)
                {
                    if (clients.Count == 0)
                        break;
                    result = clients.Pop();
                }

                try
                {
                    //user client for execute small task before return this one
                    result.NoOp();
                    lock (this)
                    {
                        lastRent = currentDate.GetNow();
                        return result;
                    }
                }
                catch
                {
                    result.Dispose();
                }
            }

            lock (this)
            {
                lastRent = currentDate.GetNow();
            }
            return CreateAndConnectClient();
        }

        internal void Return(SmtpClient client)
        {
            SmtpClient clientToDispose = null;

            lock (this)
            {
                // Caps idle clients at maxClientsCount. With 10 stacked, returning an 11th pops
                // and closes the most recently pushed one, then pushes the new one, leaving 10.
                if (clients.Count < maxClientsCount)
                {
                    clients.Push(client);
                }
                else
                {
                    clientToDispose = clients.Pop();
                    clients.Push(client);
                }
            }

            if (clientToDispose != null)
            {
                clientToDispose.Disconnect(true);
                clientToDispose.Dispose();
            }
        }

        internal void CleanUpClosedConnections()
        {
            List<SmtpClient> connections;

            // Drains the stack under the lock and probes each client with NOOP outside it, then
            // pushes the survivors back. Renters meanwhile just find the stack emptier.
            lock (this)
            {
                connections = new List<SmtpClient>(clients.Count);
                while (clients.Count > 0)
                {
                    connections.Add(clients.Pop());
                }
            }

            List<SmtpClient> goodClients = [];
            foreach (var client in connections)
            {
                try
                {
                    client.NoOp();
                    goodClients.Add(client);
                }
                catch
                {
                    client.Disconnect(true);
                    client.Dispose();
                }
            }

            lock (this)
            {
                foreach (var goodClient in goodClients)
                {
                    clients.Push(goodClient);
                }
            }
        }

        public void Dispose()
        {
            lock (this)
            {
                foreach (var client in clients)
                {
                    client.Disconnect(true);
                    client.Dispose();
                }
            }
        }

        internal void TryConnect()
        {
            using (var client = new SmtpClient())
                ConnectClient(client, Settings);
        }

        internal virtual bool NeedBeRemoved()
        {
            lock (this)
            {
                // Example: lastRent 10:00 plus the default 5 minute interval is 10:05, so at 10:06
                // the entry is due for removal.
                return lastRent + connectionCleanupInterval < currentDate.GetNow();
            }
        }

        protected virtual SmtpClient CreateAndConnectClient()
        {
            var client = new SmtpClient();
            client.LocalDomain = AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName;
            ConnectClient(client, Settings);

            NetworkCredential credentials = null;

            if (Settings.SmtpAuth != null)
            {
                // The cast throws for any other auth type; Entra ID settings go to the derived
                // entry instead.
                AdmSmtpBasicAuth auth = (AdmSmtpBasicAuth)Settings.SmtpAuth;

                // An empty user name means the client stays connected without authenticating.
                if (!string.IsNullOrEmpty(auth.UserName))
                {
                    credentials = new NetworkCredential(auth.UserName, auth.Password);
                }
            }

            if (credentials != null)
            {
                client.Authenticate(credentials);
            }

            return client;
        }

        protected void ConnectClient(SmtpClient client, MailSettings settings)
        {
            // With SSL set, implicit TLS is tried first and STARTTLS follows on a handshake
            // failure. Otherwise STARTTLS is used when offered, falling back to plain. Only
            // SslHandshakeException triggers the second attempt.
            if (settings.EnableSsl)
            {
                try
                {
                    ConnectClient(client, settings, SecureSocketOptions.SslOnConnect);
                }
                catch (SslHandshakeException)
                {
                    ConnectClient(client, settings, SecureSocketOptions.StartTls);
                }
            }
            else
            {
                try
                {
                    ConnectClient(client, settings, SecureSocketOptions.StartTlsWhenAvailable);
                }
                catch (SslHandshakeException)
                {
                    ConnectClient(client, settings, SecureSocketOptions.None);
                }
            }
        }

        private static void ConnectClient(SmtpClient client, MailSettings settings,
            SecureSocketOptions options)
        {
            // Each attempt is traced with its socket option. A handshake failure is traced and
            // rethrown so the caller can fall back, while other exceptions propagate without a
            // record.
            SmtpTraceRecord traceRecord = new($"connect ({options})", settings);

            try
            {
                client.Connect(settings.Host, settings.Port, options);
                traceRecord.SetSuccessResult();
                SmtpTracerFactory.GetInstance().WriteRecord(traceRecord);
            }
            catch (SslHandshakeException ex)
            {
                traceRecord.SetResult(ex, false);
                SmtpTracerFactory.GetInstance().WriteRecord(traceRecord);
                throw;
            }
        }
    }

    private class EntraIdMailPoolEntry : MailPoolEntry
    {
        /// <summary>
        /// The last token fetched; every client this entry connects reuses it until it expires.
        /// </summary>
        private AuthenticationResult? token;

        public EntraIdMailPoolEntry(MailSettings settings) : base(settings)
        {
        }

        private string GetCachedAccessToken(IAdmSmtpEntraIdAuth auth, bool getNew = false)
        {
            if (!getNew && token != null && token.ExpiresOn > DateTime.UtcNow)
                return token.AccessToken;

            token = GraphApiMailHelper.GetAuthTokenAsync(auth).ExecuteSync();
            return token.AccessToken;
        }

        protected override SmtpClient CreateAndConnectClient()
        {
            var client = new SmtpClient();
            ConnectClient(client, Settings);

            string accessToken = GetCachedAccessToken((IAdmSmtpEntraIdAuth)Settings.SmtpAuth!);
            // The OAuth2 SASL user is the bare address parsed from the From setting.
            var msgFrom = MailboxAddress.Parse(Settings.From);

            var auth = new MailKit.Security.SaslMechanismOAuth2(msgFrom.Address, accessToken);

            try
            {
                client.Authenticate(auth);
            }
            catch (MailKit.Security.AuthenticationException)
            {
                // A rejected token is refreshed once and retried; a second failure propagates to
                // the renter.
                accessToken = GetCachedAccessToken((IAdmSmtpEntraIdAuth)Settings.SmtpAuth!, true);
                auth = new MailKit.Security.SaslMechanismOAuth2(msgFrom.Address, accessToken);
                client.Authenticate(auth);
            }

            return client;
        }

        internal override bool NeedBeRemoved()
        {
            // An idle entry is kept while its token is still valid, and is removed only once it is
            // idle past the interval with no unexpired token.
            return base.NeedBeRemoved() && (token == null || token.ExpiresOn < DateTime.UtcNow);
        }
    }
}
