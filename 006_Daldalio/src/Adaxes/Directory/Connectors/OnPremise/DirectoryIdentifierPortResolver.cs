using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise;

/// <summary>
/// Chooses the LDAP port for a server: plain 389, SSL 636, global catalog 3268 or secure global
/// catalog 3269, driven by the SSL settings of managed domains.
/// </summary>
public static class DirectoryIdentifierPortResolver
{
    public static NtdsDirectoryIdentifier Resolve(string server)
    {
        return Resolve(new NtdsDirectoryIdentifier(server));
    }

    public static NtdsDirectoryIdentifier Resolve(LdapDirectoryIdentifier identifier)
    {
        // An identifier that is already an NtdsDirectoryIdentifier is reused; any other is wrapped
        // so the port flags are available.
        return Resolve(identifier as NtdsDirectoryIdentifier ?? new NtdsDirectoryIdentifier(identifier));
    }

    public static NtdsDirectoryIdentifier Resolve(NtdsDirectoryIdentifier identifier)
    {
        return ResolveDirectoryIdentifier(identifier);
    }

    internal static NtdsDirectoryIdentifier Resolve(OnPremiseManagedDomain managedDomain)
    {
        if (managedDomain.Settings.SslUsage == SslUsage.Always)
        {
            // 636 is the LDAP over SSL port; without SslUsage.Always the default port of the
            // identifier is kept.
            return new(managedDomain.Name, 636);
        }

        return new(managedDomain.Name);
    }


    private static NtdsDirectoryIdentifier ResolveDirectoryIdentifier(
        NtdsDirectoryIdentifier identifier
    )
    {
        // 2. Если сервер, к которому происходит подключение является контроллером бекенда,
        //    то всегда используем переданный DirectoryIdentifier
        if (StringComparer.OrdinalIgnoreCase.Equals(identifier.Server, BackendInfo.Instance.Server))
        {
            // The backend controller is never rewritten, so its own connection settings always
            // win.
            return identifier;
        }

        // 3. Если в Directory указан явно порт или подключение по порту GC и использовать его не надо,
        //    то используем явно указанный в Directory порт либо переданный DirectoryIdentifier
        if (!identifier.HasNoPort)
        {
            // An explicit port is kept unless it is the plain global catalog port, which may still
            // need upgrading to 3269.
            if (!identifier.HasGlobalCatalogPort || identifier.HasSecurePort)
            {
                return identifier;
            }
        }

        // 4. Default protocol ports are used.
        if (identifier.HasGlobalCatalogPort)
        {
            // 4.1. Id 4.1 GC ports are used try to find AD forest through connections to GC,
            //      find AD forest and return ssl if need ssl for AD
            Configuration.ManagedForest managedForest = GetManagedForest(identifier);

            if (managedForest != null)
            {
                if (NeedUseSsl(managedForest))
                {
                    // 3269 is the secure global catalog port, used when any domain in the forest
                    // requires SSL.
                    return new NtdsDirectoryIdentifier(
                        identifier.ServerWithoutPort,
                        3269
                    );
                }
                return identifier;
            }
        }
        else
        {
            // 4.2 If we can obtain ManagedDomain of logged server then use Ssl from it
            SslUsage sslUsage = GetSslUsageFromDomain(identifier);

            // Undefined means no managed domain was found, so the code falls through to the
            // RootDSE lookup below.
            if (sslUsage != SslUsage.Undefined)
            {
                if (sslUsage == SslUsage.Always)
                {
                    return new NtdsDirectoryIdentifier(
                        identifier.ServerWithoutPort,
                        636
                    );
                }

                return identifier;
            }
        }

        // 5. Last attempt, try to fetch default naming context of contacted domain from RootDse
        //    to find managed domain, return ssl if used
        return DirectoryIdentifierPortSelector.SelectPort(identifier);
    }

    private static Configuration.ManagedForest GetManagedForest(
        NtdsDirectoryIdentifier identifier
    )
    {
        // Before domain services are initialized no forest can be looked up, so the identifier is
        // kept as is.
        if (!ManagedDomainServices.IsInitialized)
        {
            // domain services not initialized yet, cannot determine ssl usage
            // use identifier as is
            return null;
        }

        // check in domain cache
        DomainInfo domainInfo = GetDomainInfoFromCache(identifier.ServerWithoutPort);

        if (domainInfo != null)
        {
            // found info in domain cache
            if (!domainInfo.IsActiveDirectory)
            {
                // domain is not AD
                // cannot determine forest
                return null;
            }

            // try to find forest
            Configuration.ManagedForest managedForest = GetManagedForestSafe(domainInfo.ForestName);

            // A cached entry is only a hint; if its forest is not managed, the server name itself
            // is still tried.
            if (managedForest != null)
            {
                // cache can be old, but maybe forest was added to managed in this case
                return managedForest;
            }
        }

        // try to find forest by server
        Configuration.ManagedForest managedForestByServer = GetManagedForestSafe(
            identifier.ServerWithoutPort
        );

        if (managedForestByServer != null)
        {
            return managedForestByServer;
        }

        // Reads RootDSE over the network, so the result is cached below to avoid repeating the
        // request for the same server.
        domainInfo = new DomainInfo(
            NtdsRootDse.GetRootDse(DirectoryIdentifierPortSelector.SelectPort(identifier))
        );

        if (!domainInfo.IsActiveDirectory)
        {
            // domain is not AD
            // cannot determine forest
            return null;
        }

        // The forest root name equals the server name that just failed the lookup, so a second
        // lookup would give the same null.
        if (StringComparer.OrdinalIgnoreCase.Equals(domainInfo.ForestName, identifier.ServerWithoutPort))
        {
            // target domain is forest root, but we already tried to
            // find the forest by server name
            return null;
        }

        // Cached only after the AD and forest-root checks, so non-AD servers are looked up again
        // each time.
        AddDomainInfoToCache(identifier.ServerWithoutPort, domainInfo);

        return GetManagedForestSafe(domainInfo.ForestName);
    }

    private static Configuration.ManagedForest GetManagedForestSafe(string forestName)
    {
        return ManagedDomainServices.TryGetManagedForest(forestName, out Configuration.ManagedForest managedForest)
            ? managedForest
            : null;
    }

    private static SslUsage GetSslUsageFromDomain(NtdsDirectoryIdentifier identifier)
    {
        // check in domain cache
        DomainInfo domainInfo = GetDomainInfoFromCache(identifier.ServerWithoutPort);

        if (domainInfo != null)
        {
            return GetSslUsageFromDomain(domainInfo.DomainName);
        }

        // identifier string can contain domain name
        // try to get ssl usage from domain
        SslUsage sslUsage = GetSslUsageFromDomain(identifier.ServerWithoutPort);

        if (sslUsage != SslUsage.Undefined)
        {
            return sslUsage;
        }

        domainInfo = new DomainInfo(
            NtdsRootDse.GetRootDse(DirectoryIdentifierPortSelector.SelectPort(identifier))
        );

        if (!domainInfo.IsActiveDirectory)
        {
            // domain is not AD
            // cannot determine ssl policy
            return SslUsage.Undefined;
        }

        // The server name is the domain name already tried, so asking again would still return
        // Undefined.
        if (StringComparer.OrdinalIgnoreCase.Equals(domainInfo.DomainName, identifier.ServerWithoutPort))
        {
            // identifier string is domain name, but we already try to
            // get ssl usage from domain. Return
            return SslUsage.Undefined;
        }

        // cache domain info
        AddDomainInfoToCache(identifier.ServerWithoutPort, domainInfo);

        return GetSslUsageFromDomain(domainInfo.DomainName);
    }

    private static SslUsage GetSslUsageFromDomain(string domainName)
    {
        if (!ManagedDomainServices.TryGetManagedDomain(domainName, out ManagedDomain managedDomain))
        {
            // domain not in managed, return default
            return SslUsage.Undefined;
        }

        // The cast assumes every managed domain found here is on-premises; any other kind throws
        // InvalidCastException.
        return ((OnPremiseManagedDomain)managedDomain).Settings.SslUsage;
    }

    private static bool NeedUseSsl(Configuration.ManagedForest forest)
    {
        // One domain with SslUsage.Always is enough to force SSL for the whole forest's global
        // catalog.
        for (int i = 0; i < forest.ManagedDomains.Count; i++)
        {
            Configuration.ManagedDomain managedDomain = forest.ManagedDomains[i];

            if (((OnPremiseManagedDomain)managedDomain).Settings.SslUsage == SslUsage.Always)
            {
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// Keys ignore case, matching how server names are compared elsewhere; entries are never
    /// removed or refreshed.
    /// </summary>
    private static readonly Dictionary<string, DomainInfo> dcToDomainNameCache =
        new(StringComparer.OrdinalIgnoreCase);

    private static DomainInfo GetDomainInfoFromCache(string serverName)
    {
        // The cache is static and shared by all threads, so every access takes this lock.
        lock (dcToDomainNameCache)
        {
            return dcToDomainNameCache.TryGetValue(serverName, out DomainInfo domainInfo)
                ? domainInfo
                : null;
        }
    }

    private static void AddDomainInfoToCache(string serverName, DomainInfo info)
    {
        lock (dcToDomainNameCache)
        {
            if (dcToDomainNameCache.ContainsKey(serverName))
            {
                // The first entry wins; a concurrent duplicate add is ignored rather than
                // throwing.
                return;
            }

            dcToDomainNameCache.Add(serverName, info);
        }
    }


    private class DomainInfo
    {
        private readonly NtdsServerKind serverKind;
        private readonly string domainName;
        private readonly string forestName;

        public DomainInfo(NtdsRootDse rootDse)
        {
            serverKind = rootDse.ServerKind;

            // For non-AD servers domainName and forestName stay null; read them only when
            // IsActiveDirectory is true.
            if (serverKind != NtdsServerKind.ActiveDirectory)
            {
                return;
            }

            domainName = rootDse.DomainName;
            forestName = Transform.ExtractDomainNameFromDN(new DN(rootDse.RootDomainNamingContext));
        }

        public bool IsActiveDirectory
        {
            get { return serverKind == NtdsServerKind.ActiveDirectory; }
        }

        public string DomainName
        {
            get { return domainName; }
        }

        public string ForestName
        {
            get { return forestName; }
        }
    }
}
