/*
 * Builds a legacyExchangeDN for a recipient and makes sure no other directory object already uses
 * it. The value is the legacyExchangeDN of the Exchange server's administrative group, then a
 * fixed "/cn=Recipients/cn=" segment, then a common name. GenerateLegacyDN takes the prefix from
 * GetAdminGroupLegacyDN and the common name from the object's own name or a random one. It then
 * checks each candidate with IsLegacyDNUnique. If the administrative group can't be read, or no
 * free value is found within the retry limit, the failure is logged and the result is null.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Adsi.Exchange;

/// <summary>
/// Provides method that builds a legacyDN for use on a new recipient.
/// </summary>
/// <remarks>
/// More information about legacyDNs can be found in <see href="http://msdn.microsoft.com/en-us/library/ms677624.aspx">[MS-OXOMSG]: legacyExchangeDN Structure</see>.
/// </remarks>
internal static class LegacyExchangeDNBuilder
{
    /// <summary>
    /// Event ids passed to Logger.Log for the three logged failure paths: the admin group lookup,
    /// the read of its legacyExchangeDN, and running out of retries.
    /// </summary>
    private const int AdminGroupNotFoundEventId = 1318;
    private const int AdminGroupLegacyDNNotReadEventId = 1319;
    private const int UniqueLegacyDNNotFoundEventId = 1320;

    /// <summary>
    /// Generates Legacy Exchange Distinguished Name for the specified user object.
    /// </summary>
    /// <param name="user">Object that must be a user or a user that is
    /// backed behind a contact or any other object.</param>
    /// <param name="server">Exchange Server to which user's mailbox belongs to/is going to be created on.</param>
    /// <returns>Generated legacyDN or <see langword="null" />, if it couldn't have been generated.</returns>
    public static string? GenerateLegacyDN(IAdmObject user, IAdmExchangeServer server)
    {
        ExceptionHelper.ThrowIfNull(user, nameof(user));
        ExceptionHelper.ThrowIfNull(server, nameof(server));

        // A null or empty prefix ends generation with null. It can come from a logged failure or
        // from an empty attribute value.
        string? adminGroupLegacyDN = GetAdminGroupLegacyDN(server);
        if (string.IsNullOrEmpty(adminGroupLegacyDN))
        {
            return null;
        }

        string recipientRDNPrefix = adminGroupLegacyDN + "/cn=Recipients/cn=";

        string legacyDNCommonName = new DN(((IADs)user).Name)
            .Leaf
            .Value;

        // If the object's own name is not a valid legacy common name, a random name built from the
        // object class is used. Every retry then draws a new random name instead of adding a
        // suffix to the source name.
        bool isSourceNameUsable = LegacyDNParser.IsValidLegacyCommonName(legacyDNCommonName);
        string intermediateLegacyDNCommonName = isSourceNameUsable ?
            legacyDNCommonName : BuildRandomLegacyDNCommonName(user);

        // The search skips the recipient itself by its GUID. It is rooted at the default naming
        // context of the object's managed domain and goes through the server named in the object's
        // path.
        Guid userGuid = user.ObjectInfo.ObjectGuid;
        ManagedDomain domain = ManagedDomainServices.GetManagedDomain(
            AdsiHelper.GetObjectDomain(user.ObjectInfo.Path));

        AdsPath basePath = new(
            "Adaxes",
            user.ObjectInfo.Path.Server,
            domain.DefaultNamingContext);

        // Each pass tries one candidate, and after 1000 clashes the method logs and gives up.
        // Example: with prefix "/o=Org/ou=AG" and usable name "alpha", the first candidate is
        // "/o=Org/ou=AG/cn=Recipients/cn=alpha". After a clash the next one is "alpha" plus 8
        // fresh hex digits. The suffix always goes on the original name, so candidates don't grow
        // longer.
        const int maxIterations = 1000;
        for (int i = 0; i < maxIterations; i++)
        {
            string generatedLegacyDN = recipientRDNPrefix + intermediateLegacyDNCommonName;

            if (IsLegacyDNUnique(generatedLegacyDN, userGuid, basePath))
            {
                return generatedLegacyDN;
            }

            intermediateLegacyDNCommonName = isSourceNameUsable ?
                legacyDNCommonName + GenerateRandomString(8) : BuildRandomLegacyDNCommonName(user);
        }

        Logger.Log(UniqueLegacyDNNotFoundEventId);
        return null;
    }

    /// <summary>
    /// Finds the server's administrative group and reads its legacyExchangeDN. Either failure is
    /// logged with the affected object's name and becomes null.
    /// </summary>
    private static string? GetAdminGroupLegacyDN(IAdmExchangeServer server)
    {
        if (server is null)
        {
            throw new ArgumentNullException(nameof(server));
        }

        IAdmObject adsiServer = (IAdmObject)server;
        IAdmExchangeAdministrativeGroup exchangeAdminGroup;
        try
        {
            exchangeAdminGroup = AdmExchangeHelper.GetExchangeAdminGroupOfServer(adsiServer.AsNonPipelined());
        }
        catch (Exception e)
        {
            Logger.Log(
                AdminGroupNotFoundEventId,
                ObjectNameHelper.GetObjectNameForErrorMessage((IADs)server),
                new LogMessageOptions { Exception = e });
            return null;
        }

        IAdmObject adsiAdminGroup = (IAdmObject)exchangeAdminGroup;
        // The group is looked up through a non-pipelined view of the server. Its attribute is then
        // read in the same pipelining mode as the server object passed in.
        IAdmObject getFrom = adsiServer.Pipelined ?
            adsiAdminGroup.AsPipelined() : adsiAdminGroup.AsNonPipelined();

        try
        {
            return (string?)((IADs)getFrom).Get("legacyExchangeDN");
        }
        catch (Exception e)
        {
            Logger.Log(
                AdminGroupLegacyDNNotReadEventId,
                ObjectNameHelper.GetObjectNameForErrorMessage((IADs)exchangeAdminGroup),
                new LogMessageOptions { Exception = e });
        }

        return null;
    }

    private static string BuildRandomLegacyDNCommonName(IAdmObject user)
    {
        return ((IADs)user).Class.ToLowerInvariant() + GenerateRandomString(8);
    }

    /// <summary>
    /// Takes the first len characters of a new GUID's 32-digit hex form. The "N" format has no
    /// hyphens. For example, 8 gives 8 digits, while 0 or 40 give all 32.
    /// </summary>
    private static string GenerateRandomString(int len)
    {
        if ((len > 0) && (len <= 32))
        {
            return Guid.NewGuid().ToString("N").Substring(0, len);
        }

        return Guid.NewGuid().ToString("N");
    }

    /// <summary>
    /// Looks under basePath for an object other than the recipient whose legacyExchangeDN equals
    /// the candidate. One hit settles the answer, so the size limit is 1 and no properties are
    /// loaded.
    /// </summary>
    private static bool IsLegacyDNUnique(string legacyDN, Guid recipientGuid, AdsPath basePath)
    {
        DirectorySearcherBuilder builder = DirectorySearcherBuilder.Default(basePath)
            .SizeLimit(1)
            .DoNotLoadProperties();

        // LegacyDN, as well as the path (except distinguished name value) sort case-insensitively
        // so should be fine to compare.
        Dictionary<string, CompoundCriteriaItem> criteriaDictionary = new()
        {
            {
                "*",
                new CompoundCriteriaItem
                {
                    LogicalOperator = LogicalOperator.And,
                    Items =
                    {
                        new SimpleCriteriaItem
                        {
                            // Both conditions are joined with And: the legacyDN must match and the
                            // objectGuid must differ. This way the recipient's own current value
                            // never counts as a clash.
                            Property = "legacyExchangeDN",
                            Operator = "eq",
                            Values = { legacyDN },
                        },
                        new SimpleCriteriaItem
                        {
                            Property = "objectGuid",
                            Operator = "ne",
                            Values = { recipientGuid },
                        },
                    },
                }
            },
        };
        Directory.Criteria.Criteria criteria = new(criteriaDictionary);

        using IEnumerator<AdmSearchResult> enumerator = builder
            .Criteria(criteria)
            .Build()
            .GetEnumerator();

        // If at least one found -> legacyDN is not unique.
        return !enumerator.MoveNext();
    }
}
