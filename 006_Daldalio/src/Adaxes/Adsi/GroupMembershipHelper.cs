using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Exceptions;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// This class provides <b>Member</b> and <b>MemberOf</b> methods of ADO
    /// without using native methods
    /// </summary>
    internal static class GroupMembershipHelper
    {
        /// <summary>
        /// Capacity of group parents collection, equal to average count
        /// of user groups
        /// </summary>
        private const int defaultParentGroupsCapacity = 100;

        /// <summary>
        /// Capacity of gruoup members collection, equal to average number
        /// of members in an big distribution group
        /// </summary>
        private const int defaultMembersCapacity = 500;

        /// <summary>
        /// Namespace of the service provider.
        /// </summary>
        private const string ProviderName = "Adaxes";

        /// <summary>
        /// Well-known GUID of the foreign security principals container.
        /// </summary>
        private const string ForeignSecurityPrincipalsContainerGuid = "22b70c67d56e4efb91e9300fca3dc1aa";

        /// <summary>
        /// HRESULT returned when the property is not found in the cache.
        /// </summary>
        private const int PropertyNotFound = unchecked((int)0x8000500D);

        /// <summary>
        /// Win32 directory error codes, turned into HRESULTs through ComHresult.FromWin32 wherever
        /// they are compared.
        /// </summary>
        private const int ErrorDsNoSuchObject = 8240;

        private const int ErrorDsServerDown = 8250;

        private const int ErrorDsUnavailable = 8207;

        /// <summary>
        /// Finds primary group and all groups that include
        /// current object as member.
        /// </summary>
        /// <param name="obj">
        /// The object for which <c>MemberOf</c> method was called.
        /// </param>
        /// <returns>
        /// Dictionary where key = parent group objectGuid,
        /// value = parent group objectSid.
        /// </returns>
        public static IDictionary<byte[], byte[]> GetParentGroupGuids(
            AdmObject obj,
            bool directOnly)
        {
            Dictionary<byte[], byte[]> parentGroups =
                new Dictionary<byte[], byte[]>(
                    defaultParentGroupsCapacity,
                    ByteArrayComparer.Default);

            // An object on the store server has no managed-domain groups. Its parents come only
            // from its memberOf values in the store.
            bool isNamespaceBackend = StringComparer.OrdinalIgnoreCase.Equals(
                obj.ObjectInfo.Path.Server,
                BackendInfo.Current.Server);

            // Both attributes are loaded in one call, before the reads below. A missing one then
            // shows up as PropertyNotFound and not as a round trip.
            obj.GetInfoEx(
                new string[]
                {
                    "primaryGroupID",
                    "objectSid"
                },
                0);
            uint? primaryGroupId = null;
            Sid userSid = null;
            try
            {
                // The value comes back as a signed int. Casting through int to uint keeps the bit
                // pattern, so the relative ID is never negative.
                primaryGroupId = (uint)(int)obj.Get("primaryGroupID");
                userSid = new Sid((byte[])obj.Get("objectSid"), 0);
            }
            catch (COMException ex)
            {
                // An account type without primaryGroupID or objectSid has no primary group. Any
                // other COM error is passed on.
                if (ex.ErrorCode != PropertyNotFound)
                    throw;
            }

            if (primaryGroupId.HasValue && userSid != null)
            {
                // A primary group SID is the account's domain SID followed by the relative ID. For
                // example, domain S-1-5-21-1-2-3 with ID 513 gives S-1-5-21-1-2-3-513.
                Sid groupSid = new Sid(userSid.AccountDomainSid.ToString() +
                    '-' + primaryGroupId.Value.ToString(NumberFormatInfo.InvariantInfo));

                // Binding by SID on the same server finds the group without knowing its DN.
                var groupEntry = GetGroupEntry(new AdsPath(obj.ObjectInfo.Path.Namespace,
                    obj.ObjectInfo.Path.Server, groupSid));

                byte[] groupGuid = null;
                if (groupEntry != null &&
                    groupEntry.Properties.Contains("objectGuid"))
                {
                    groupGuid = (byte[])groupEntry.Properties["objectGuid"].Values[0];
                }
                // The GUID check guards the add, since Dictionary.Add throws on a duplicate key.
                if (groupGuid != null &&
                    !parentGroups.ContainsKey(groupGuid))
                {
                    byte[] groupSidBytes = new byte[groupSid.BinaryLength];
                    groupSid.GetBinaryForm(groupSidBytes, 0);

                    parentGroups.Add(groupGuid, groupSidBytes);

                    // Parents of the primary group are gathered only for nested results. For
                    // objects in the service's own store this step is skipped, because managed
                    // domains are not searched for them.
                    if (!directOnly && !isNamespaceBackend)
                    {
                        GetParentGroupsInManagedDomains(groupEntry, parentGroups, directOnly);
                    }
                }
            }

            // The object is read again as a search entry. The managed-domain walk needs its DN,
            // server and SID in that form.
            var entry = GetGroupEntry(obj.ObjectInfo.Path);
            if (entry == null)
            {
                throw new NoSuchObjectExceptionBuilder(obj.ObjectInfo.Path).
                    CreateException();
            }

            if (!isNamespaceBackend)
            {
                // Managed domains are searched before the store. The store lookup then reuses the
                // parent SIDs gathered here.
                GetParentGroupsInManagedDomains(entry, parentGroups, directOnly);
                GetParentGroupsInBackend(userSid, parentGroups, directOnly);
            }
            else
            {
                try
                {
                    // In the store, the object's own memberOf gives its first-level parents.
                    // Without the attribute the object simply has no parents there.
                    GetParentGroupsInBackend(
                        AdsiConvert.ToArray<string>(obj.GetEx("memberOf")),
                        directOnly,
                        parentGroups);
                }
                catch (COMException ex)
                {
                    if (ex.ErrorCode != PropertyNotFound)
                        throw;
                }
            }

            return parentGroups;
        }

        /// <summary>
        /// Members are retrieved from <c>member</c> attribute and from
        /// objects with <c>primaryGroupId</c> equeal to current group's
        /// <c>primaryGtoupToken</c>
        /// </summary>
        /// <param name="group">Adsi group object</param>
        /// <param name="directOnly">
        /// Specifies whether members returned recursively
        /// </param>
        /// <param name="returnAdsPath">
        /// Specifies whether return AdsPath or keep is as <c>null</c>
        /// </param>
        /// <returns>
        /// Dictionary in the form member Guid -> AdsPath (possibly <c>null</c>)
        /// </returns>
        /// <remarks>
        /// This function provides same (almost) implementation as used in
        /// native GroupMembership interface. So it will work slow on big groups
        /// (i.e. more than 1000 members).
        /// Member attribute of organizational units, domains and domain-like
        /// objects returned much faster.
        /// </remarks>
        public static IDictionary<byte[], AdsPath> GetMemberGuids(IAdmObject group,
            bool directOnly, bool returnAdsPath)
        {
            var memberGuids = new Dictionary<byte[], AdsPath>(
                defaultMembersCapacity, ByteArrayComparer.Default);

            // The token is loaded into the cache ahead of time, so the primary-group search below
            // can read it.
            group.GetInfoEx(new[] {"primaryGroupToken"}, 0);

            GetMemberGuids(
                group, memberGuids, directOnly, returnAdsPath);

            // A group can reach itself through nesting. It is taken out so it is never listed as
            // its own member.
            byte[] groupGuid = group.ObjectInfo.ObjectGuid.ToByteArray();
            if (memberGuids.ContainsKey(groupGuid))
            {
                memberGuids.Remove(groupGuid);
            }

            return memberGuids;
        }

        /// <summary>
        /// Checks whether the IAdmObject object is member of the
        /// specified group.
        /// </summary>
        /// <param name="groupGuid">ObjectGuid of the group to be checked</param>
        /// <param name="onlyDirectMembers">
        /// Whether check should include sub-groups of groupGuid group
        /// </param>
        /// <param name="objToCheck">Adaxes object to be checked</param>
        /// <remarks>
        /// By default it will be faster to check all groups, regardless
        /// number of members
        /// </remarks>
        /// <returns>
        /// <c>True</c> if <c>objToCheck</c> is member of group with guid
        /// <c>groupGuid</c> (or member of any subgroup in case
        /// <c>onlyDirectMembers</c> is false)
        /// </returns>
        public static bool IsMember(
            byte[] groupGuid,
            bool onlyDirectMembers,
            IAdmObject objToCheck)
        {
            if (groupGuid == null)
            {
                throw new ArgumentNullException("groupGuid");
            }
            if (objToCheck == null)
            {
                throw new ArgumentNullException("objToCheck");
            }

            // The non-pipelined object is used, so the membership list is computed locally and not
            // routed back through the pipeline.
            var nonPipelined = objToCheck.AsNonPipelined();

            Array groupGuids;
            try
            {
                if (onlyDirectMembers)
                    groupGuids = (Array)nonPipelined.DirectMemberOf;
                else
                    groupGuids = (Array)nonPipelined.MemberOf;
            }
            catch (COMException ex)
            {
                // An object without membership data, or one that no longer exists, counts as not a
                // member and does not raise an error.
                if (ex.ErrorCode == PropertyNotFound ||
                    ex.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject))
                    return false;
                throw;
            }

            for (int i = 0; i < groupGuids.Length; i++)
            {
                var groupGuidItem = (byte[])groupGuids.GetValue(i);
                // GUIDs are compared by their bytes. Two separate arrays holding the same GUID
                // therefore match.
                if (ByteArrayComparer.Default.Compare(groupGuidItem, groupGuid) == 0)
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Finds objects which are members of specified group
        /// </summary>
        /// <param name="group">The group for which method <c>Member</c> was called</param>
        /// <param name="onlyDirectMembers">Whether search should not include subgroups of the group</param>
        /// <returns>Dictionary where key = member guid, value = 'ADsPath'</returns>
        public static IDictionary<byte[], AdsPath> GetMembers(IAdmObject group, bool onlyDirectMembers)
        {
            if (group == null)
                throw new ArgumentNullException("group");

            var nativeImpl = AdsiHelper.GetPipelined<IAdmObject>(group, false);
            try
            {
                return GroupMembershipHelper.GetMemberGuids(nativeImpl, onlyDirectMembers, true);
            }
            catch (COMException ex)
            {
                // A group that is gone or has no member data gives an empty result and does not
                // raise an error.
                if (ex.ErrorCode == PropertyNotFound ||
                    ex.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject))
                    return new Dictionary<byte[], AdsPath>();
                throw;
            }
        }

        /// <summary>
        /// Filters input objects leaving only direct or all members of the
        /// specified group.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="onlyDirectMembers">if set to <c>false</c> will also
        /// search objects added as members of subgroups.</param>
        /// <param name="dns">The Distinguished Names of objects to be
        /// scanned for membership.</param>
        /// <returns>Collection of Distinguished Names of objects that are
        /// proved to be members of group.</returns>
        public static ICollection<string> FilterByMembership(
            IAdmObject group, bool onlyDirectMembers, ICollection<string> dns)
        {
            if (group == null)
                throw new ArgumentNullException("group");
            if (dns == null)
                throw new ArgumentNullException("dns");

            var groupImpl = group.AsNonPipelined();

            // objects that we are looking for possible membership
            var objects = new Dictionary<string, bool>(dns.Count, StringComparer.OrdinalIgnoreCase);
            // iterating through given list (ignoring the group itself when present)
            foreach (var objectDN in dns)
            {
                // do not add group itself
                if (!StringComparer.OrdinalIgnoreCase.Equals(group.ObjectInfo.Path.DN, objectDN))
                    objects.Add(objectDN, false);
            }

            // actual objects that are proved to be members
            MarkMembers(groupImpl, onlyDirectMembers, objects,
                new Dictionary<Guid, bool>());

            var result = new List<string>();
            foreach (var pair in objects)
            {
                if (pair.Value)
                    result.Add(pair.Key);
            }

            return result;
        }

        /// <summary>
        /// Ensures that group of specified type may have members
        /// in given domain.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="domainName">Name of the domain to be checked.</param>
        public static bool CanHaveMembersInDomain(IAdmObject group,
            string domainName)
        {
            // A missing groupType reads as 0, which puts no limit on the domain.
            var groupType =
                (ADS_GROUP_TYPE_ENUM)AdsiHelper.GetAttributeValue<int>(
                    group, "groupType", 0);

            // Domain local groups may take members from any domain, so no check is needed.
            if (groupType == 0 ||
                (groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP) != 0)
            {
                // no limitations
                return true;
            }

            var objectDomainName =
                AdsiHelper.GetObjectDomain(group.ObjectInfo.DN);

            // universal is available at forest level
            if ((groupType &
                 ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP) != 0)
            {
                ManagedDomain managedDomain;
                try
                {
                    managedDomain =
                        ManagedDomainServices.GetManagedDomain(objectDomainName);
                    // A universal group is checked only while its domain is operating. An unknown
                    // or inactive domain gives false.
                    if (!managedDomain.Status.IsOperating)
                        return false;
                }
                catch (InvalidDomainException)
                {
                    return false;
                }

                // A universal group accepts members from every domain in its forest. The name is
                // compared without regard to case.
                foreach (var otherDomainName in
                    ManagedDomainServices.GetManagedForest(managedDomain.ForestName).AllDomainNames)
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(
                        domainName, otherDomainName))
                    {
                        return true;
                    }
                }
                return false;
            }
            else if ((groupType &
                ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP) != 0)
            {
                // global group
                return StringComparer.OrdinalIgnoreCase.Equals(
                    objectDomainName,
                    domainName);
            }

            // Any other type has no domain limit.
            return true;
        }

        /// <summary>
        /// Marks objects
        /// </summary>
        /// <param name="group">Group to check</param>
        /// <param name="objects">
        /// Dictionary with objects to check (key = object DN,
        /// value = whether object is proved to be a member of group)
        /// </param>
        /// <param name="processedGroups">
        /// Dictionary with already processed groups (key = object guid,
        /// value = tells nothing)
        /// </param>
        private static void MarkMembers(IAdmObject group,
            bool onlyDirectMembers,
            IDictionary<string, bool> objects,
            IDictionary<Guid, bool> processedGroups)
        {
            // Each group is handled once per call. Membership cycles stop here, and a group
            // reached by several paths is searched only once.
            if (processedGroups.ContainsKey(group.ObjectInfo.ObjectGuid))
                return;

            // The group is recorded before any search, so a cycle that leads back to it returns at
            // once.
            processedGroups.Add(group.ObjectInfo.ObjectGuid, false);

            try
            {
                // Objects that are not groups, such as organizational units, have no members to
                // mark.
                if (!StringComparer.OrdinalIgnoreCase.Equals(
                    group.Class, "group"))
                {
                    return;
                }
            }
            catch (COMException ex)
            {
                if (ex.ErrorCode == PropertyNotFound ||
                    ex.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject))
                    return;
                throw;
            }

            // Primary-group members go first. They are not listed in the member attribute, so the
            // attribute search below would miss them.
            MarkMembersByPrimaryGroupId(group, objects);
            MarkMembersByMemberAttribute(group, onlyDirectMembers, objects,
                processedGroups);
        }

        /// <summary>
        /// Marks objects that have value of primary group id attribute
        /// equal to token of given group.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="objects">The objects.</param>
        private static void MarkMembersByPrimaryGroupId(IAdmObject group,
            IDictionary<string, bool> objects)
        {
            // Only objects not yet proven are searched for. When all are marked, the server is
            // never queried.
            var unmarkedObjects = GetUnmarkedObjects(objects);

            if (unmarkedObjects.Count == 0)
                return;

            int groupToken;
            try
            {
                // A group without a token cannot be anyone's primary group, so this step is
                // skipped.
                groupToken = (int)group.Get("primaryGroupToken");
            }
            catch (COMException ex)
            {
                if (ex.ErrorCode == PropertyNotFound ||
                    ex.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject))
                    return;
                throw;
            }

            var searcher = new DirectorySearcher(null, false);
            searcher.SearchParameters.BaseObjectPath =
                new AdsPath(ProviderName,
                    group.ObjectInfo.Path.Server, string.Empty);

            var filter = new StringBuilder();
            // The token is appended with the current culture's formatting.
            filter.Append("(&(" + "primaryGroupID" + "=" + groupToken + ")");
            // The DN clause is limited to unmarked objects, so the result holds only the
            // candidates that still matter.
            filter.Append(FilterBuilder.CombineWithOr("distinguishedName", unmarkedObjects));
            filter.Append(")");
            searcher.SearchParameters.Filter = filter.ToString();
            searcher.SearchParameters.PageSize =
                AdsiHelper.GetServerMaxPageSize(group.ObjectInfo.Path.Server);
            // "1.1" asks for no attributes. Only the DN of each hit is needed.
            searcher.SearchParameters.PropertiesToLoad.Add("1.1");
            searcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
            searcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;

            foreach (var result in searcher)
            {
                var dn = result.AdsPath.DN;
                if (objects.ContainsKey(dn))
                {
                    objects[dn] = true;
                }
            }
        }

        /// <summary>
        /// Marks members by searching all objects that contain the distinguished
        /// name of the given group in the member attribute.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="onlyDirectMembers">if set to <c>false</c> will also
        /// search objects added as members of subgroups.</param>
        /// <param name="objects">The objects.</param>
        /// <param name="processedGroups">The processed groups.</param>
        private static void MarkMembersByMemberAttribute(IAdmObject group,
            bool onlyDirectMembers,
            IDictionary<string, bool> objects,
            IDictionary<Guid, bool> processedGroups)
        {
            // An earlier step may already have marked every object. In that case the member search
            // is skipped.
            var unmarkedObjects = GetUnmarkedObjects(objects);
            if (unmarkedObjects.Count == 0)
                return;

            var filter = new StringBuilder();

            // The filter keeps three kinds of member: foreign principals, groups (only for nested
            // checks) and the candidates themselves. Other members are never returned.
            filter.Append("(|");
            filter.Append("(" + "objectCategory" + "=" + "foreignSecurityPrincipal" + ")");
            if (!onlyDirectMembers)
                filter.Append("(" + "objectCategory" + "=" + "group" + ")");

            filter.Append(FilterBuilder.CombineWithOr("distinguishedName", unmarkedObjects));
            filter.Append(")");

            var searcher = new DirectorySearcher(null, false);
            // With an attribute-scoped query on "member", the base search returns the objects
            // listed in the group's member attribute and not the group itself.
            searcher.SearchParameters.AttributeScopeQuery = "member";
            searcher.SearchParameters.BaseObjectPath = group.ObjectInfo.Path;
            // The group serves as the error handler for this search. The cast fails for any group
            // object that does not implement the handler interface.
            searcher.SearchParameters.ErrorHandler = (IDirectoryRequestErrorHandler)group;
            searcher.SearchParameters.Filter = filter.ToString();
            searcher.SearchParameters.PageSize = AdsiHelper.GetServerMaxPageSize(group.ObjectInfo.Path.Server);
            searcher.SearchParameters.PropertiesToLoad.AddRange(new[]
            {
                "objectClass",
                "objectGuid",
                "objectSid"
            });
            searcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
            searcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_BASE;
            using (var iterator = searcher.ExecuteSearch())
            {
                try
                {
                    var foreignSecurityPrincipalSids = new List<Sid>();
                    var groups = new List<AdmSearchResult>();

                    // An asynchronous iterator can have no result ready yet before the search is
                    // done. The loop waits briefly instead of treating an empty moment as the end.
                    while (true)
                    {
                        if (iterator.MoveNext())
                        {
                            AdmSearchResult result = iterator.Current;
                            string dn = result.AdsPath.DN;

                            if (objects.ContainsKey(dn))
                            {
                                objects[dn] = true;
                            }

                            // determining object type
                            if (result.Properties.Contains("objectClass"))
                            {
                                var classes = result.Properties["objectClass"].Values;
                                bool isFsp = false;
                                bool isGroup = false;
                                // An object that is a foreign principal is treated only as one,
                                // even if it is also listed as a group, because the loop breaks at
                                // the first match.
                                for (int i = 0; i < classes.Count; i++)
                                {
                                    if (StringComparer.OrdinalIgnoreCase.Equals(
                                        (string)classes[i], "foreignSecurityPrincipal"))
                                    {
                                        isFsp = true;
                                        break;
                                    }
                                    if (!onlyDirectMembers &&
                                        StringComparer.OrdinalIgnoreCase.Equals(
                                        (string)classes[i], "group"))
                                    {
                                        isGroup = true;
                                        break;
                                    }
                                }

                                // Groups are only collected here. Recursion waits until the
                                // iterator is done, so no nested search runs while this one is
                                // still paging.
                                if (isGroup)
                                {
                                    groups.Add(result);
                                }
                                if (isFsp)
                                {
                                    if (result.Properties.Contains("objectSid") &&
                                        result.Properties["objectSid"].Values.Count > 0)
                                    {
                                        foreignSecurityPrincipalSids.Add(new Sid(
                                            (byte[])result.Properties["objectSid"].Values[0], 0));
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (iterator.IsSearchCompleted)
                            {
                                break;
                            }
                            // wait for server to process rest of pages
                            Thread.Sleep(1);
                        }
                    }
                    // References are handled only once the iterator reports completion, because
                    // until then the list may be incomplete.
                    MarkMembersBySearchReferences(
                        iterator.SearchReferences,
                        onlyDirectMembers,
                        objects,
                        processedGroups);

                    if (onlyDirectMembers)
                    {
                        // foreign security principals which are direct members of
                        // the group
                        MarkDirectMembersByFspSids(foreignSecurityPrincipalSids, objects);
                    }
                    else
                    {
                        // foreign security principals may be direct members of the group
                        // or re nested into it through other groups
                        MarkAllMembersByFspSids(foreignSecurityPrincipalSids, objects, processedGroups);
                    }

                    // groups
                    for (int i = 0; i < groups.Count; i++)
                    {
                        MarkMembers(
                            AdmObjectBinder.BindToObject(
                                groups[i], null, false),
                            onlyDirectMembers,
                            objects,
                            processedGroups);
                    }
                }
                catch (COMException ex)
                {
                    // A group deleted during the search ends this branch without error. Marks
                    // already set are kept.
                    if (ex.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject))
                        return;
                    throw;
                }
            }
        }

        /// <summary>
        /// Marks members searching by Fsps sids (binary and hex formats
        /// at the same time to provide compatibility in different cases).
        /// </summary>
        /// <param name="sids">The Sids of searched foreign security
        /// principals.</param>
        /// <param name="objects">The objects.</param>
        private static void MarkDirectMembersByFspSids(IList<Sid> sids,
            IDictionary<string, bool> objects)
        {
            if (sids.Count == 0)
                return;

            var dns = new List<string>();
            var servers = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

            // Only unmarked objects are searched for, grouped by the server that holds their
            // replica.
            foreach (var pair in objects)
            {
                if (pair.Value)
                    continue;

                dns.Add(pair.Key);

                // An empty DN is kept in the DN list but gives no server to search.
                if (pair.Key.Length == 0)
                    continue;

                string server = AdsiHelper.GetObjectReplicaServerName(
                    new DN(pair.Key));
                if (server != null && !servers.ContainsKey(server))
                    servers.Add(server, false);
            }

            // With no candidate or no server to reach, nothing can be proven.
            if (dns.Count == 0 || servers.Count == 0)
                return;

            var filter = new StringBuilder();
            filter.Append("(&(|");
            for (int i = 0; i < sids.Count; i++)
            {
                var sid = new byte[sids[i].BinaryLength];
                sids[i].GetBinaryForm(sid, 0);
                // SIDs go into the filter as escaped hex bytes. Raw binary cannot appear in an
                // LDAP filter string.
                filter.Append("(" + "objectSid" + "=" +
                    Transform.ToRfc2254HexString(sid) + ")");
            }
            filter.Append(")");
            filter.Append(FilterBuilder.CombineWithOr("distinguishedName", dns));
            filter.Append(")");

            var searcher = new DirectorySearcher(null, false);
            searcher.SearchParameters.Filter = filter.ToString();
            searcher.SearchParameters.PropertiesToLoad.Add("1.1");
            searcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
            searcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;

            foreach (var item in servers)
            {
                searcher.SearchParameters.BaseObjectPath =
                    new AdsPath(ProviderName, item.Key, string.Empty);
                // The page size is set per server, since each server's maximum may differ.
                searcher.SearchParameters.PageSize = AdsiHelper.GetServerMaxPageSize(item.Key);

                foreach (var result in searcher)
                {
                    var dn = result.AdsPath.DN;
                    if (objects.ContainsKey(dn))
                    {
                        objects[dn] = true;
                    }
                }
            }
        }


        /// <summary>
        /// Gets groups which the specified foreign security principals are into
        /// (either directly or by indirect nesting).
        /// </summary>
        /// <param name="sids">The sids.</param>
        /// <param name="objects">The objects.</param>
        /// <param name="processedGroups">The processed groups.</param>
        private static void MarkAllMembersByFspSids(IList<Sid> sids,
            IDictionary<string, bool> objects,
            IDictionary<Guid, bool> processedGroups)
        {
            if (sids.Count == 0)
                return;
            if (!ContainUnmarkedObjects(objects))
                return;

            for (int i = 0; i < sids.Count; i++)
            {
                // Binding by SID reaches the outside account the principal stands for. That
                // account is then checked as a candidate.
                IAdmObject adsiObject;
                try
                {
                    adsiObject = AdmObjectBinder.BindToObject(sids[i], null, false, null);
                }
                catch (COMException ex)
                {
                    // An outside account that no longer exists is skipped.
                    if (ex.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject))
                        continue;
                    throw;
                }
                if (objects.ContainsKey(adsiObject.ObjectInfo.Path.DN))
                    objects[adsiObject.ObjectInfo.Path.DN] = true;

                try
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(adsiObject.Class, "group"))
                    {
                        // A foreign group is expanded in full, whatever the caller asked for. This
                        // branch is reached only for nested checks.
                        MarkMembers(adsiObject, false, objects, processedGroups);
                    }
                }
                catch (COMException ex)
                {
                    // A missing class counts as not a group. Any other error stops the call.
                    if (ex.ErrorCode != PropertyNotFound)
                        throw;
                }
            }
        }

        /// <summary>
        /// Marks members among references received in search result. Such
        /// searches happen on domains without member attribute like domain
        /// or orgniaztional unit.
        /// </summary>
        /// <param name="searchReferences">Collection of collections of search
        /// references - result of search</param>
        /// <param name="onlyDirectMembers">Whether group membership in other
        /// trusted domains should not be taken into account</param>
        /// <param name="objects">Dictionary of objects whose membership we
        /// are checking</param>
        /// <param name="processedGroups">Collection of already processed groups</param>
        private static void MarkMembersBySearchReferences(
            ICollection<ICollection<Uri>> searchReferences,
            bool onlyDirectMembers,
            IDictionary<string, bool> objects,
            IDictionary<Guid, bool> processedGroups)
        {
            if (searchReferences.Count == 0)
                return;
            if (!ContainUnmarkedObjects(objects))
                return;

            // AdsPaths which server names we need to check - dummy values
            var pathServers = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

            // creating a list of all search references
            var pathList = new List<ReadOnlyCollection<Uri>>(searchReferences.Count);
            foreach (ReadOnlyCollection<Uri> references in searchReferences)
            {
                foreach (var reference in references)
                {
                    // The referral URI path holds the escaped DN with a leading slash. See the
                    // conversion helper below.
                    var objectDn = ConvertLdapUriAbsolutePathToDN(reference.AbsolutePath);

                    if (objects.ContainsKey(objectDn))
                    {
                        objects[objectDn] = true;
                    }

                    // Servers are collected without regard to case, so each server is searched
                    // once.
                    if (!pathServers.ContainsKey(reference.Authority))
                        pathServers.Add(reference.Authority, false);
                }
                pathList.Add(references);
            }

            // For direct checks, matching the referenced DNs is enough. Nothing under them is
            // expanded.
            if (onlyDirectMembers)
                return; // don't try to search subgroups

            // iterating through servers
            foreach (var pair in pathServers)
            {
                ManagedDomain domain;
                // Only servers that are managed, operating domains are searched. Others are
                // skipped without error.
                if (!ManagedDomainServices.TryGetManagedDomain(pair.Key, out domain))
                    continue;
                if (!domain.Status.IsOperating)
                    continue;

                var filter = CreateFilterForSearchReferences(pathList, pair.Key);

                if (filter == null)
                    continue;

                var searcher = new DirectorySearcher(null, false);
                searcher.SearchParameters.BaseObjectPath =
                    new AdsPath(ProviderName, pair.Key, string.Empty);
                searcher.SearchParameters.Filter = filter;
                searcher.SearchParameters.PageSize = AdsiHelper.GetServerMaxPageSize(pair.Key);
                searcher.SearchParameters.PropertiesToLoad.AddRange(new[]
                {
                    "objectClass",
                    "objectGuid"
                });
                searcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
                searcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
                try
                {
                    var results = new List<AdmSearchResult>();
                    foreach (var result in searcher)
                    {
                        results.Add(result);
                    }

                    // References for this server are dropped after its search succeeds. Later
                    // servers then build filters only from the references still left.
                    RemoveProcessedSearchReferences(pathList, pair.Key);

                    for (int i = 0; i < results.Count; i++)
                    {
                        // A found group that is a candidate is marked as proven, and the
                        // members of every found group are then walked.
                        if (objects.ContainsKey(results[i].AdsPath.DN))
                            objects[results[i].AdsPath.DN] = true;

                        MarkMembers(
                            AdmObjectBinder.BindToObject(results[i], null, false),
                            onlyDirectMembers,
                            objects,
                            processedGroups);
                    }

                }
                catch (COMException ex)
                {
                    // An unreachable server is skipped, so other servers can still prove
                    // membership.
                    if (ex.ErrorCode != ComHresult.FromWin32(ErrorDsServerDown) &&
                        ex.ErrorCode != ComHresult.FromWin32(ErrorDsUnavailable))
                        throw;
                }
            }
        }

        /// <summary>
        /// Gets the dictionary of members (unmarked objects) in the given
        /// dictionary
        /// </summary>
        /// <param name="objects">Dictionary of members (key = member dn,
        /// value = whether member is proved to be a member of group)</param>
        /// <returns>Collection of distinguished names of not proved members</returns>
        private static IList<string> GetUnmarkedObjects(IDictionary<string, bool> objects)
        {
            var unmarkedObjects = new List<string>();
            foreach (var pair in objects)
            {
                if (!pair.Value)
                {
                    unmarkedObjects.Add(pair.Key);
                }
            }
            return unmarkedObjects;
        }

        /// <summary>
        /// Stops at the first unmarked entry. An empty dictionary gives false.
        /// </summary>
        private static bool ContainUnmarkedObjects(IDictionary<string, bool> objects)
        {
            foreach (var pair in objects)
            {
                if (!pair.Value)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds an OR of groups whose DNs come from references on this server, taking at most one
        /// DN from each reference list. Returns null when none match, so no empty filter is sent.
        /// </summary>
        private static string CreateFilterForSearchReferences(
            List<ReadOnlyCollection<Uri>> references, string server)
        {
            var filter = new StringBuilder();
            filter.Append("(&(" + "objectCategory" +
                "=" + "group" + ")");
            filter.Append("(|");
            bool added = false;
            for (int i = 0; i < references.Count; i++)
            {
                foreach (var uri in references[i])
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(uri.Authority, server))
                    {
                        var dn = ConvertLdapUriAbsolutePathToDN(uri.AbsolutePath);
                        filter.Append(FilterBuilder.Create("distinguishedName", dn));
                        added = true;
                        break;
                    }
                }
            }
            filter.Append("))");
            return added ? filter.ToString() : null;
        }

        private static void RemoveProcessedSearchReferences(
            List<ReadOnlyCollection<Uri>> references, string server)
        {
            for (int i = 0; i < references.Count; i++)
            {
                foreach (var uri in references[i])
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(uri.Authority, server))
                    {
                        // Entries are set to null during the loop and removed afterwards, because
                        // the list cannot be changed while it is being indexed.
                        references[i] = null;
                        break;
                    }
                }
            }

            references.RemoveAll(PredicateRemoveNullSearchReference);
        }

        private static bool PredicateRemoveNullSearchReference(
            ReadOnlyCollection<Uri> item)
        {
            return item == null;
        }

        /// <summary>
        /// Only converts and trims the path, not checking certain values. After
        /// conversion escape characters are replaced with their values.
        /// </summary>
        /// <param name="uriAbsolutePath">A URI absolute path (LDAP form).</param>
        /// <returns>A string in DN form.</returns>
        private static string ConvertLdapUriAbsolutePathToDN(string uriAbsolutePath)
        {
            // remove leading "/"
            return Uri.UnescapeDataString(uriAbsolutePath).Substring(1);
        }

        /// <summary>
        /// Gets all the groups containing specified object in any managed domain.
        /// </summary>
        /// <param name="groupGuids">The group guids.</param>
        private static void GetParentGroupsInManagedDomains(
            AdmSearchResult entry, IDictionary<byte[], byte[]> groupGuids,
            bool directOnly)
        {
            // Parents inside the forest and parents reached through foreign principals are
            // gathered into one list before any are added.
            List<AdmSearchResult> entryParentGroups = new List<AdmSearchResult>();

            string[] attributesToFetch = { "objectGuid", "objectSid" };

            GetParentGroupsInsideForest(entry, attributesToFetch, entryParentGroups);
            GetParentGroupsOutsideForest(entry, attributesToFetch, entryParentGroups);

            foreach (var entryParent in entryParentGroups)
            {
                // Each parent is assumed to carry objectGuid and objectSid. A missing value would
                // throw.
                byte[] groupGuid = (byte[])entryParent.Properties["objectGuid"].Values[0];
                byte[] groupSid = (byte[])entryParent.Properties["objectSid"].Values[0];

                // A GUID seen before is neither added nor expanded, which stops cycles across
                // domains.
                if (!groupGuids.ContainsKey(groupGuid))
                {
                    groupGuids.Add(groupGuid, groupSid);

                    if (!directOnly)
                    {
                        GroupMembershipHelper.GetParentGroupsInManagedDomains(entryParent, groupGuids, directOnly);
                    }
                }
            }
        }

        /// <summary>
        /// Returns groups that are nested into group having the entry in
        /// \\Member\ attribute.
        /// </summary>
        /// <param name="entry">The entry for which parent groups are fetched.</param>
        /// <param name="attributesToFetch">
        /// The attributes to be fetched for each parent group in the collection
        /// returned by this method. Usually they are 'objectGuid' and 'objectSid'.
        /// </param>
        /// <param name="groups">The collection to which gfoups are added.</param>
        /// <remarks>
        /// This method performs an inter-forest search.
        /// </remarks>
        private static void GetParentGroupsInsideForest(
            AdmSearchResult entry,
            string[] attributesToFetch,
            List<AdmSearchResult> groups)
        {
            var filter = new StringBuilder();
            filter.Append("(&"); // start of logical AND
            filter.Append(FilterBuilder.Create(
                "objectCategory", "group"));
            // The search looks for groups whose member attribute holds this entry's DN.
            filter.Append(FilterBuilder.Create(
                "member", entry.AdsPath.DN));
            filter.Append(")"); // end of logical AND

            var parentGroups = InterForestQueries.CurrentForestSearch(
                entry.AdsPath.Server,
                filter.ToString(), null, false, attributesToFetch);

            groups.AddRange(parentGroups);
        }

        /// <summary>
        /// Returns groups that are into groups mentioned in the given entry's
        /// \\memberOf\ attribute (FSP case when group A is member of group B
        /// which is into group C which is into something from another
        /// forest).
        /// </summary>
        /// <param name="entry">The entry for which parent groups are fetched.</param>
        /// <param name="attributesToFetch">The attributes to be fetched for each
        /// parent group in the collection returned by this method.
        /// Usually they are 'objectGuid' and 'objectSid'.</param>
        /// <param name="groups">The collection to which groups are added.</param>
        private static void GetParentGroupsOutsideForest(AdmSearchResult entry,
            string[] attributesToFetch, List<AdmSearchResult> groups)
        {
            // find fsp and get parents for its Sid
            // 1 get sid
            byte[] entrySid;
            // Without a SID there can be no foreign principal for this entry in another forest.
            if (entry.Properties.Contains("objectSid"))
            {
                entrySid = (byte[])entry.Properties["objectSid"].Values[0];
            }
            else
            {
                return;
            }

            // 2 search for fsps
            var fsps = InterForestQueries.FindObjectFsp(
                entry.AdsPath.Server,
                entrySid,
                new string[] { "objectClass", "objectGuid", "memberOf" });

            // A null result means no principal exists anywhere for this SID.
            if (fsps == null) // no fsp in parent domain
                return;

            // 3 for each fsp seek its parents
            foreach (var fsp in fsps)
            {
                string[] parentGroups = null;

                // if MemberOf property exists, get it from results
                if (fsp.Properties.Contains("memberOf"))
                {
                    var groupAttr = fsp.Properties["memberOf"];

                    parentGroups = new string[groupAttr.Values.Count];
                    for (int i = 0; i < groupAttr.Values.Count; i++)
                    {
                        parentGroups[i] = (string)groupAttr.Values[i];
                    }
                }
                else // get it manually
                {
                    var fspNative = AdmObjectBinder.BindToObject(fsp, null, false);

                    try
                    {
                        parentGroups = (AdsiConvert.ToArray<string>(fspNative.GetEx("memberOf")));
                    }
                    catch (COMException ex)
                    {
                        if (ex.ErrorCode != PropertyNotFound)
                            throw;
                    }
                }

                // A principal without parents adds nothing.
                if (parentGroups == null || parentGroups.Length == 0)
                    continue;

                var searcher = new DirectorySearcher(null, false);

                searcher.SearchParameters.BaseObjectPath = new AdsPath(
                    fsp.AdsPath.Namespace, fsp.AdsPath.Server, String.Empty);

                // Results are read once, so caching them would only cost memory.
                searcher.SearchParameters.CacheResults = false;

                var filter = new StringBuilder();
                filter.Append("(&(" + "objectCategory" +
                    "=" + "group" + ")");
                // Only the principal's own memberOf DNs are matched. Objects that are not groups
                // among them are filtered out.
                filter.Append(FilterBuilder.CombineWithOr(
                    "distinguishedName", parentGroups));
                filter.Append(")");
                searcher.SearchParameters.Filter = filter.ToString();

                searcher.SearchParameters.PropertiesToLoad.AddRange(attributesToFetch);
                searcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
                searcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
                searcher.SearchParameters.PageSize = AdsiHelper.GetServerMaxPageSize(fsp.AdsPath.Server);

                foreach (var group in searcher)
                {
                    groups.Add(group);
                }
            }
        }

        private static void GetParentGroupsInBackend(
            Sid userSid,
            Dictionary<byte[], byte[]> parentGroups,
            bool directOnly)
        {

            // No SID and either nothing collected or only direct parents wanted means there is
            // nothing to look up. Without a SID, nested lookups still run from the SIDs of parents
            // already found.
            if (userSid == null && (parentGroups.Count == 0 || directOnly))
                return; // user has not primary group and no other parents

            DirectorySearcher searcher = new DirectorySearcher(null, false);

            // The search is limited to one level under the well-known foreign security principals
            // container of the replicated partition. Principals that stand for outside accounts
            // are kept there.
            searcher.SearchParameters.BaseObjectPath = new AdsPath(
                    ProviderName,
                    BackendInfo.Current.Server,
                    new WellKnownGuid(
                        ForeignSecurityPrincipalsContainerGuid,
                        BackendInfo.Current.ReplicatedPartition.PartitionDN));

            searcher.SearchParameters.PageSize =
                AdsiHelper.GetServerMaxPageSize(BackendInfo.Current.Server);
            searcher.SearchParameters.PropertiesToLoad.Add("memberOf");
            searcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
            // One level is enough because the principals sit directly under that container.
            searcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;

            StringBuilder filter = new StringBuilder();
            filter.Append("(&(" + "objectCategory" +
                "=" + "foreignSecurityPrincipal" + ")");
            filter.Append("(|");

            if (userSid != null)
            {
                byte[] sidBytes = new byte[userSid.BinaryLength];
                userSid.GetBinaryForm(sidBytes, 0);
                filter.Append("(" + "objectSid" +
                    "=" + Transform.ToRfc2254HexString(sidBytes) + ")");
            }

            // For nested results, principals carrying the SID of any parent group already found
            // are matched too. A group from a managed domain can then pull in the store groups it
            // belongs to. Only parents gathered before this call take part.
            if (!directOnly)
            {
                foreach (var parent in parentGroups)
                {
                    byte[] sidBytes = parent.Value;
                    filter.Append("(" + "objectSid" +
                        "=" + Transform.ToRfc2254HexString(sidBytes) + ")");
                }
            }

            filter.Append("))");

            searcher.SearchParameters.Filter = filter.ToString();
            try
            {
                Dictionary<string, bool> groupDNs = new Dictionary<string, bool>(
                    StringComparer.OrdinalIgnoreCase);

                foreach (AdmSearchResult result in searcher)
                {
                    if (result.Properties.Contains("memberOf"))
                    {
                        var memberOfValues = result.Properties["memberOf"].Values;
                        for (int i = 0; i < memberOfValues.Count; i++)
                        {
                            string parentDN = (string)memberOfValues[i];
                            if (!groupDNs.ContainsKey(parentDN))
                            {
                                groupDNs.Add(parentDN, false);
                            }
                        }
                    }
                }

                // Membership of the matched principals only gives the first level of groups in the
                // service's own store. The overload below walks further up, following memberOf,
                // unless only direct parents are wanted.
                GetParentGroupsInBackend(groupDNs.Keys,
                    directOnly, parentGroups);
            }
            catch (COMException ex)
            {
                // A missing container or object means no parents in the store. It does not mean
                // the whole lookup failed.
                if (ex.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject))
                    return;
                throw;
            }
        }

        private static void GetParentGroupsInBackend(
            ICollection<string> groupDNs,
            bool directOnly,
            Dictionary<byte[], byte[]> result)
        {
            Dictionary<string, bool> nextGroupDNs = new Dictionary<string, bool>(
                    StringComparer.OrdinalIgnoreCase);

            // Each DN is read with a base-scope search. This yields its GUID, its SID and its own
            // memberOf for the next round.
            foreach (string groupDN in groupDNs)
            {
                try
                {
                    DirectorySearcher searcher = new DirectorySearcher(null, false);
                    searcher.SearchParameters.BaseObjectPath = new AdsPath(
                            ProviderName,
                            BackendInfo.Current.Server,
                            groupDN);
                    searcher.SearchParameters.Filter = "(objectClass=*)";
                    searcher.SearchParameters.PropertiesToLoad.AddRange(new[]
                    {
                        "objectGuid",
                        "objectSid",
                        "memberOf"
                    });
                    searcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
                    searcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_BASE;

                    using (var resultEnumerator = searcher.GetEnumerator())
                    {
                        // MoveNext is not checked. The code relies on a base search on an existing
                        // DN returning exactly one entry. A missing DN is expected to surface as
                        // the no-such-object error caught below.
                        resultEnumerator.MoveNext();
                        Byte[] guidBytes =
                            (Byte[])resultEnumerator.Current.Properties["objectGuid"].Values[0];
                        Byte[] sidBytes =
                            (Byte[])resultEnumerator.Current.Properties["objectSid"].Values[0];

                        // if not present in resulting dictionary
                        if (!result.ContainsKey(guidBytes))
                        {
                            result.Add(guidBytes, sidBytes);
                            if (resultEnumerator.Current.Properties.Contains("memberOf"))
                            {
                                var memberOfValues = resultEnumerator.Current.Properties["memberOf"].Values;
                                for (int i = 0; i < memberOfValues.Count; i++)
                                {
                                    string parentDN = (string)memberOfValues[i];
                                    if (!nextGroupDNs.ContainsKey(parentDN))
                                    {
                                        nextGroupDNs.Add(parentDN, false);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (COMException ex)
                {
                    // A parent DN that no longer exists is skipped, so the other parents are still
                    // processed.
                    if (ex.ErrorCode != ComHresult.FromWin32(ErrorDsNoSuchObject))
                        throw;
                }
            }
            // Recursion goes one level per call. For example, A in B in C takes two calls: the
            // first adds B and queues C, the second adds C.
            if (!directOnly && nextGroupDNs.Count > 0)
            {
                // Only DNs met for the first time in this round are passed on, so each round gets
                // smaller as groups repeat.
                GetParentGroupsInBackend(nextGroupDNs.Keys,
                    directOnly, result);
            }
        }

        /// <summary>
        /// Gets object GUIDs of all members of specified group in
        /// current domain.
        /// </summary>
        /// <param name="group">Group</param>
        /// <param name="memberGuids">
        /// Collection of GUIDs, where result will be added
        /// </param>
        /// <param name="directOnly">
        /// Get members recursively not include group as member itself
        /// </param>
        /// <param name="returnAdsPath">Include ADsPath or <c>null</c> as value</param>
        private static void GetMemberGuids(IAdmObject group,
            IDictionary<byte[], AdsPath> memberGuids, bool directOnly, bool returnAdsPath)
        {
            // fetch the members
            string[] members = AdsiHelper.GetRangeValue<string>(group, "member");

            // A group without members gives null here. Primary-group members are still added
            // below.
            if (members != null)
            {
                string[] attributesToFetch = { "objectGuid" };

                for (int i = 0; i < members.Length; i++)
                {
                    IAdmObject member = BindToMember(
                        new AdsPath(
                        group.ObjectInfo.Path.Namespace,
                        group.ObjectInfo.Path.Server,
                        members[i]),
                        attributesToFetch);

                    // A member that has disappeared is skipped, so one stale DN does not stop the
                    // listing.
                    if (member == null)
                    {
                        continue;
                    }

                    byte[] guid = member.ObjectInfo.ObjectGuid.ToByteArray();
                    // A GUID is added once. Nested groups are expanded only on first sight, which
                    // stops cycles.
                    if (!memberGuids.ContainsKey(guid))
                    {
                        memberGuids.Add(guid, 
                            returnAdsPath ? member.ObjectInfo.Path : null);
                        if (!directOnly)
                        {
                            GroupMembershipHelper.GetMemberGuids(member, memberGuids, directOnly,
                                returnAdsPath);
                        }
                    }
                }
            }

            Array classes;
            try
            {
                classes = (Array)group.GetEx("objectClass");
            }
            catch (COMException ex)
            {
                if (ex.ErrorCode != PropertyNotFound)
                    return;
                throw;
            }
            
            bool isGroup = false;
            for(int i = 0; i < classes.Length; i++)
            {
                if (String.Compare((string)classes.GetValue(i), 
                        "group", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    isGroup = true;
                    break;
                }
            }
            // Only groups have primary-group members. An organizational unit or domain stops after
            // its member attribute.
            if (!isGroup) return;

            uint groupToken;
            try
            {
                groupToken = (uint)(int)group.Get("primaryGroupToken");
            }
            catch (COMException ex)
            {
                if (ex.ErrorCode == PropertyNotFound)
                    return;
                throw;
            }

            var entryServer = ServerInfoFactory.GetOnPremiseServerInfo(group.ObjectInfo.Path.Server);

            // add members of primary group by searching entire domain and
            // comparing primaryGroupID and groupToken
            var searcher = new DirectorySearcher(null, false);

            // The token is written with the invariant culture, so the filter does not depend on
            // the server's locale.
            searcher.SearchParameters.Filter = "(" + "primaryGroupID" +
                "=" + groupToken.ToString(
                NumberFormatInfo.InvariantInfo) + ")";
            searcher.SearchParameters.PageSize = AdsiHelper.GetServerMaxPageSize(entryServer);
            searcher.SearchParameters.Asynchronous = false;
            searcher.SearchParameters.PropertiesToLoad.Add("objectGuid");
            searcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
            searcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
            // Every naming context except the schema is searched. Accounts whose primary group is
            // this one may sit in any of them.
            foreach (string namingContext in entryServer.RootDse.NamingContexts)
            {
                // The schema context is compared with a culture-aware, case-insensitive match.
                if (!String.Equals(namingContext, entryServer.RootDse.SchemaNamingContext,
                    StringComparison.CurrentCultureIgnoreCase))
                {
                    searcher.SearchParameters.BaseObjectPath = new AdsPath(
                        group.ObjectInfo.Path.Namespace,
                        group.ObjectInfo.Path.Server,
                        namingContext);

                    foreach (AdmSearchResult result in searcher)
                    {
                        bool hasProperties = result.Properties.Contains(
                            "objectGuid");
                        System.Collections.IList data;
                        if (hasProperties)
                        {
                            data = result.Properties["objectGuid"].Values;
                        }
                        else
                        {
                            data = null;
                        }
                        // An entry without objectGuid is skipped.
                        if (hasProperties && data.Count > 0)
                        {
                            byte[] memberGuid = (byte[])data[0];
                            if (!memberGuids.ContainsKey(memberGuid))
                            {
                                AdsPath path = null;
                                if(returnAdsPath)
                                {
                                    path = result.AdsPath;
                                }
                                memberGuids.Add(memberGuid, path);
                            }
                        }
                    }
                }
            }
        }

        private static AdmSearchResult GetGroupEntry(AdsPath adsPath)
        {
            string[] attributesToLoad = new string[]
            {
                "objectGuid",
                "objectSid"
            };

            try
            {
                var searcher = new DirectorySearcher(null, false);
                searcher.SearchParameters.BaseObjectPath = adsPath;
                searcher.SearchParameters.Filter = "(objectClass=*)";
                searcher.SearchParameters.PropertiesToLoad.AddRange(
                    attributesToLoad);
                // Referrals are followed here, unlike the other searches. A base lookup by SID or
                // DN can then reach an object held by another server.
                searcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_SUBORDINATE |
                    ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_EXTERNAL;

                searcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_BASE;
                using (var resultEnumerator = searcher.GetEnumerator())
                {
                    if (resultEnumerator.MoveNext())
                    {
                        return resultEnumerator.Current;
                    }
                }
            }
            catch (COMException ex)
            {
                // A missing object gives null. The caller decides whether that is an error.
                if (ex.ErrorCode != ComHresult.FromWin32(ErrorDsNoSuchObject))
                    throw;
            }
            return null;
        }

        /// <summary>
        /// Returns null when the member or the account it stands for no longer exists. Otherwise
        /// returns the object, or, for a foreign principal, the outside account bound by its SID.
        /// </summary>
        private static IAdmObject BindToMember(AdsPath adsPath,
            string[] requiredAttributes)
        {
            IAdmObject obj;

            try
            {
                // try to get object by adspath (which is nonsid in most cases)
                obj = AdmObjectBinder.BindToObject(adsPath, null, false, 
                    requiredAttributes);
            }
            catch (COMException ex)
            {
                // object does not exists
                if (ex.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject))
                    return null;
                throw;
            }

            // determine whether this entry holds foreignSecurityPrincipal
            // object class
            Array objectClasses;
            try
            {
                objectClasses = 
                    (Array)obj.GetEx("objectClass");
            }
            catch (COMException ex)
            {
                // A missing class list means the object cannot be identified as a foreign
                // principal, so it is returned as it is.
                if (ex.ErrorCode == PropertyNotFound)
                    return obj;
                throw;
            }

            bool isForeignSecurityPrincipal = false;
            foreach (string objectClass in objectClasses)
            {
                if (String.Compare(objectClass, 
                    "foreignSecurityPrincipal", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    isForeignSecurityPrincipal = true;
                    break;
                }
            }

            // if this is not a foreign security principal
            if (!isForeignSecurityPrincipal)
            {
                return obj;
            }

            // get objectSid attribute of foreign security principal
            Sid sid;
            try
            {
                sid = new Sid((byte[])obj.Get("objectSid"), 0);
            }
            catch (COMException ex)
            {
                // this may happen when fsp was added but deleted immidiatly
                if (ex.ErrorCode == PropertyNotFound)
                    return obj;
                throw;
            }

            // if SID is present, build object over SID
            if (sid != null)
            {
                try
                {
                    // The principal is replaced by the real account. Members are then keyed by the
                    // account's GUID and not the principal's.
                    obj = AdmObjectBinder.BindToObject(sid, null, false,
                        requiredAttributes);
                }
                catch (COMException ex)
                {
                    // object does not exists
                    if (ex.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject))
                        return null;
                    throw;
                }
            }
            return obj;
        }
    }
}
