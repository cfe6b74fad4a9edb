/*
 * Decides whether directory objects fall within the results of a search defined by a base path,
 * criteria and scope, by running directory searches with referral chasing turned off. IsMember
 * checks one object by narrowing the criteria to its GUID, GetMembers lists every matching object
 * keyed by its objectGuid bytes, and FilterByMembership keeps those of the given DNs that the
 * search returns. A null base path switches the searcher to a virtual root. All three methods
 * treat the same set of COM error codes, and InvalidSearchBaseException, as an empty result
 * instead of an error; any other COM error is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Utils
{
    internal static class QueryResultMembershipHelper
    {
        public static bool IsMember(AdsPath baseObjectPath, Criteria criteria,
            ADS_SCOPEENUM scope, IAdmObject objToCheck)
        {
            criteria.ThrowIfNull(nameof(criteria));

            if (objToCheck == null)
            {
                throw new ArgumentNullException(nameof(objToCheck));
            }

            IAdmObject nonPipelinedObj = objToCheck.AsNonPipelined();
            // An object without a GUID cannot be matched by the GUID criterion, so it is reported
            // as not a member without any search.
            if (nonPipelinedObj.ObjectInfo.ObjectGuid == Guid.Empty)
            {
                return false;
            }

            // Size limit 1 and no loaded properties, because only the existence of a result
            // matters.
            DirectorySearcher searcher = new DirectorySearcherBuilder()
                .BaseObjectPath(baseObjectPath)
                .VirtualRoot(baseObjectPath == null)
                .Scope(scope)
                .ReferralChasing(ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER)
                .SizeLimit(1)
                .DoNotLoadProperties()
                .Criteria(criteria.And(Criteria.Create(nonPipelinedObj.ObjectInfo.ObjectGuid)))
                .Build();
            try
            {
                return searcher.GetFirstSearchResult() != null;
            }
            catch (COMException e)
            {
                // These codes are reported as "not a member" rather than as a failure; any other
                // COM error propagates.
                if (e.ErrorCode == ComHresult.FromWin32(8240) ||
                    e.ErrorCode == ComHresult.FromWin32(8254) ||
                    e.ErrorCode == ComHresult.FromWin32(8207) ||
                    e.ErrorCode == ComHresult.FromWin32(8250) ||
                    e.ErrorCode == unchecked((int)0x80005001))
                {
                    return false;
                }

                throw;
            }
            catch (InvalidSearchBaseException)
            {
                return false;
            }
        }

        public static IDictionary<byte[], AdsPath> GetMembers(
            AdsPath baseObjectPath, Criteria criteria, ADS_SCOPEENUM scope,
            CancellationToken cancellationToken)
        {
            // The keys are byte arrays, so the dictionary compares them by reference; a lookup
            // with another array holding the same GUID bytes finds nothing.
            Dictionary<byte[], AdsPath> guidToAdsPath = new Dictionary<byte[], AdsPath>();
            DirectorySearcher searcher = new DirectorySearcherBuilder()
                .VirtualRoot(baseObjectPath == null)
                .Scope(scope)
                .ReferralChasing(ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER)
                .PageSize(AdsiHelper.GetServerMaxPageSize(baseObjectPath))
                .PropertiesToLoad("objectGuid")
                .Criteria(criteria)
                .Build();
            try
            {
                // The base path is set here rather than in the builder. For a non-null path it is
                // the path of the bound object, so binding errors fall under the same catch blocks
                // below.
                if (baseObjectPath == null)
                {
                    searcher.SearchParameters.BaseObjectPath = null;
                }
                else
                {
                    IAdmObject baseObject = AdmObjectBinder.BindToObject(baseObjectPath, null, false, null);
                    searcher.SearchParameters.BaseObjectPath = baseObject.ObjectInfo.Path;
                }

                foreach (AdmSearchResult item in searcher)
                {
                    // Checked once per result; the resulting OperationCanceledException is not
                    // caught and reaches the caller.
                    cancellationToken.ThrowIfCancellationRequested();

                    var guids = item.Properties.Contains("objectGuid")
                        ? item.Properties["objectGuid"].Values
                        : null;
                    // Results without an objectGuid value are skipped, and only the first value is
                    // used as the key.
                    if (!guids.IsNullOrEmpty())
                    {
                        guidToAdsPath.Add((byte[])guids[0], item.AdsPath);
                    }
                }

                return guidToAdsPath;
            }
            catch (COMException e)
            {
                if (e.ErrorCode == ComHresult.FromWin32(8240)
                    || e.ErrorCode == ComHresult.FromWin32(8254)
                    || e.ErrorCode == ComHresult.FromWin32(8207)
                    || e.ErrorCode == ComHresult.FromWin32(8250)
                    || e.ErrorCode == unchecked((int)0x80005001))
                {
                    // Returns a new empty dictionary, so entries collected before the error are
                    // dropped.
                    return new Dictionary<byte[], AdsPath>(); // ...note empty dictionary
                }

                throw;
            }
            catch (InvalidSearchBaseException)
            {
                return new Dictionary<byte[], AdsPath>(); // ...note empty dictionary
            }
        }

        public static ICollection<string> FilterByMembership(AdsPath baseObjectPath,
            Criteria criteria, ADS_SCOPEENUM scope, ICollection<string> dns,
            IDirectoryObjectDNRecover dnRecover)
        {
            if (dns == null)
            {
                throw new ArgumentNullException(nameof(dns));
            }

            List<string> matchedDNs = new List<string>();

            // An empty DN list returns at once without a search.
            if (dns.Count == 0)
            {
                return matchedDNs;
            }

            // The caller's criteria are narrowed to the given DNs, and the DN recover object is
            // passed to the searcher along with them.
            DirectorySearcher searcher = new DirectorySearcherBuilder()
                .BaseObjectPath(baseObjectPath)
                .VirtualRoot(baseObjectPath == null)
                .Scope(scope)
                .ReferralChasing(ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER)
                .PageSize(AdsiHelper.GetServerMaxPageSize(baseObjectPath))
                .DNRecover(dnRecover)
                .DoNotLoadProperties()
                .Criteria(criteria.And(Criteria.CreateForDNs(dns, "*")))
                .Build();
            try
            {
                foreach (AdmSearchResult res in searcher)
                {
                    // The order follows the search results, not the input collection.
                    matchedDNs.Add(res.AdsPath.DN);
                }
            }
            catch (COMException e)
            {
                if (e.ErrorCode == ComHresult.FromWin32(8240) ||
                    e.ErrorCode == unchecked((int)0x80005001) ||
                    e.ErrorCode == ComHresult.FromWin32(8254) ||
                    e.ErrorCode == ComHresult.FromWin32(8207) ||
                    e.ErrorCode == ComHresult.FromWin32(8250))
                {
                    // Unlike GetMembers, the DNs matched before the error are kept and returned.
                    return matchedDNs;
                }

                throw;
            }
            catch (InvalidSearchBaseException)
            {
                return matchedDNs;
            }

            return matchedDNs;
        }
    }
}
