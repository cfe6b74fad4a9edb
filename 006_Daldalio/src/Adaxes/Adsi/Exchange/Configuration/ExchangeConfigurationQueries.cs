/*
 * Indexes Exchange organizations for lookup: on-premise ones by forest name and Exchange Online
 * ones by tenant ID. A lookup by directory object first resolves the forest from the server in the
 * object's path. Database and administrative group lookups turn an ADS path into a DN, binding to
 * the object unless the path is already DN-based. They then scan the on-premise organizations and
 * raise a "no such object" COM error when none match. The Get methods throw when nothing is found,
 * and the TryGet methods return false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using NativeMethods = Daldalio.Adaxes.Interop.Win32Error;

#nullable enable

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration;

internal class ExchangeConfigurationQueries
{
    public ExchangeConfigurationQueries(ReadOnlyCollection<ExchangeOrganization> organizations)
    {
        // Forest names compare case-insensitively, so "CORP.example.com" and "corp.example.com"
        // reach the same organization.
        onPremiseOrganizations = new Dictionary<string, OnPremiseExchangeOrganization>(StringComparer.OrdinalIgnoreCase);
        m365Organizations = new Dictionary<Guid, ExchangeOnlineOrganization>();
        foreach (ExchangeOrganization organization in organizations)
        {
            // Every organization whose location is not OnPremise is cast to and stored as an
            // Exchange Online organization.
            if (organization.Location == ExchangeLocation.OnPremise)
            {
                OnPremiseExchangeOrganization onPremOrg = (OnPremiseExchangeOrganization)organization;
                // On a duplicate forest name the first organization is kept and later ones are
                // ignored, and the tenant ID check below does the same.
                if (!onPremiseOrganizations.ContainsKey(onPremOrg.ForestName))
                {
                    onPremiseOrganizations.Add(onPremOrg.ForestName, onPremOrg);
                }
            }
            else
            {
                ExchangeOnlineOrganization onlineOrg = (ExchangeOnlineOrganization)organization;
                if (!m365Organizations.ContainsKey(onlineOrg.TenantId))
                {
                    m365Organizations.Add(onlineOrg.TenantId, onlineOrg);
                }
            }
        }
    }

    public OnPremiseExchangeOrganization GetOnPremiseOrganization(string forestName)
    {
        // A missing forest raises UnwillingToPerformException with a message that names the
        // forest.
        if (!onPremiseOrganizations.TryGetValue(forestName, out OnPremiseExchangeOrganization? exchangeOrganization))
        {
            throw new UnwillingToPerformException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorExchangeNotInstalledInForestTemplate, forestName));
        }
        return exchangeOrganization;
    }

    public OnPremiseExchangeOrganization GetOnPremiseOrganization(IAdmObject admObject)
    {
        // The forest comes from the server in the object's path, not from the object's DN.
        string forestName = GetObjectForest(admObject);
        return GetOnPremiseOrganization(forestName);
    }

    public bool TryGetOnPremiseOrganization(string forestName, out OnPremiseExchangeOrganization? exchangeOrganization)
    {
        return onPremiseOrganizations.TryGetValue(forestName, out exchangeOrganization);
    }

    public bool TryGetOnPremiseOrganization(IAdmObject admObject, out OnPremiseExchangeOrganization? exchangeOrganization)
    {
        string forestName = GetObjectForest(admObject);
        return TryGetOnPremiseOrganization(forestName, out exchangeOrganization);
    }

    public bool TryGetM365Organization(M365Tenant m365Tenant, out ExchangeOnlineOrganization? organization)
    {
        return m365Organizations.TryGetValue(m365Tenant.Id, out organization);
    }

    public bool TryGetM365Organization(Guid m365TenantId, out ExchangeOnlineOrganization? organization)
    {
        return m365Organizations.TryGetValue(m365TenantId, out organization);
    }

    public ExchangeMailboxDatabase GetDatabase(AdsPath databasePath)
    {
        DN databaseDN;
        try
        {
            // Resolving the path may bind to the directory, and a COM failure there is rewrapped
            // below with the database name.
            databaseDN = GetDNFromPath(databasePath);
        }
        catch (COMException exception)
        {
            string objectName = ObjectNameHelper.GetObjectNameForErrorMessage(databasePath);
            StringBuilder message = new();
            message.AppendFormat(CultureInfo.CurrentCulture, AdsiStrings.ErrorGetExchangeStorageDatabaseTemplate, objectName);
            message.Append(" ");
            message.Append(exception.Message);
            // The message is the localized prefix naming the database, a space, then the original
            // message, and the original error code is kept.
            throw new DirectoryComException(message.ToString(), exception.ErrorCode);
        }
        return GetDatabase(databaseDN);
    }

    public ExchangeMailboxDatabase GetDatabase(DN databaseDN)
    {
        try
        {
            // Organizations are searched in dictionary order and the first one that knows the DN
            // wins.
            foreach (var pair in onPremiseOrganizations)
            {
                if (pair.Value.TryGetDatabase(databaseDN, out ExchangeMailboxDatabase? database))
                {
                    return database;
                }
            }
            // This throw is inside the try, so the not-found case is also rewrapped below with the
            // database name in the message.
            throw new ComExceptionBuilder(ComHresult.FromWin32(NativeMethods.ERROR_DS_NO_SUCH_OBJECT), null).CreateException();
        }
        catch (COMException exception)
        {
            // A path with no server is built here only to name the database in the error message.
            AdsPath path = new(null, databaseDN.ToString());
            string objectName = ObjectNameHelper.GetObjectNameForErrorMessage(path);
            StringBuilder message = new();
            message.AppendFormat(CultureInfo.CurrentCulture, AdsiStrings.ErrorGetExchangeStorageDatabaseTemplate, objectName);
            message.Append(" ");
            message.Append(exception.Message);
            throw new DirectoryComException(message.ToString(), exception.ErrorCode);
        }
    }

    /// <summary>
    /// Unlike GetDatabase, this method doesn't rewrap failures, so callers get the raw COM
    /// exception from binding or from the not-found case.
    /// </summary>
    public ExchangeAdministrativeGroup GetAdministrativeGroup(AdsPath adminGroupPath)
    {
        DN adminGroupDN = GetDNFromPath(adminGroupPath);
        foreach (var pair in onPremiseOrganizations)
        {
            foreach (ExchangeAdministrativeGroup adminGroup in pair.Value.AdministrativeGroups)
            {
                if (adminGroupDN.Equals(adminGroup.DN))
                {
                    return adminGroup;
                }
            }
        }
        throw new ComExceptionBuilder(ComHresult.FromWin32(NativeMethods.ERROR_DS_NO_SUCH_OBJECT), null).CreateException();
    }

    /// <summary>
    /// The server name is taken from the object's path and mapped to its forest through
    /// ServerInfoFactory.
    /// </summary>
    private static string GetObjectForest(IAdmObject admObject)
    {
        var serverInfo = ServerInfoFactory.GetServerInfo(admObject.ObjectInfo.Path.Server);
        return serverInfo.ForestName;
    }

    private static DN GetDNFromPath(AdsPath adsPath)
    {
        // A DN-based path is read directly; any other path type needs a bind to the object to
        // learn its DN.
        if (adsPath.PathType == AdsPathType.DN)
        {
            return new DN(adsPath.DN);
        }
        IAdmObject adsiObj = AdmObjectBinder.BindToObject(adsPath, null, false, null);
        return adsiObj.ObjectInfo.DN;
    }

    private readonly Dictionary<string, OnPremiseExchangeOrganization> onPremiseOrganizations;
    private readonly Dictionary<Guid, ExchangeOnlineOrganization> m365Organizations;
}
