/*
 * Looks up business unit objects in the directory in two ways: by whether they contain a given
 * object, and by a GUID id. Both build a paged subtree search that never chases referrals and then
 * walk the results. The membership query binds each unit and asks it whether the target is a
 * member. The id query returns the first hit, or throws a directory COM error that carries the
 * no-such-object code.
 */
using Daldalio.Adaxes.Adsi.Search;

namespace Daldalio.Adaxes.BusinessUnits {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;

    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Backend;
    using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
    using Daldalio.Adaxes.Resources;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Adsi.Utils;
    using Daldalio.Adaxes.Adsi.Exceptions;

    internal static class BusinessUnitsQueries {
        /// <summary>
        /// Win32 code, turned into an HRESULT, for the error thrown when no unit matches an id.
        /// </summary>
        private const Int32 ErrorDsNoSuchObject = 8240;

        /// <summary>
        /// Returns the search result of every business unit whose IsMember check accepts the
        /// target, in ascending whenCreated order, and an empty list when none match. Every unit
        /// found is bound to an object, so the cost grows with the number of units.
        /// </summary>
        public static ICollection<AdmSearchResult> GetMemberOfBusinessUnits(IAdmObject targetObj) {
            var context = targetObj.ObjectInfo.ClientContext;
            var nonPipelinedObj = targetObj.AsNonPipelined();
            var searcher = new DirectorySearcher(context, false) {
                SearchParameters = {
                    BaseObjectPath = BackendInfo.Current.ReplicatedPartition.BusinessUnitsContainerPath,
                    Filter = String.Format(
                        CultureInfo.InvariantCulture,
                        "({0}={1})",
                        "objectCategory",
                        "adm-BusinessUnit"
                    ),
                    PageSize = AdsiHelper.GetServerMaxPageSize(BackendInfo.Current.Server),
                    ReferralChasing = Interop.Adsi.ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER,
                    SearchScope = Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_SUBTREE,
                    Sort = new AdmSortOption("whenCreated", AdmSortDirection.Ascending)
                },
            };
            var result = new List<AdmSearchResult>();
            foreach (AdmSearchResult item in searcher) {
                // A result that doesn't bind to IAdmBusinessUnit is skipped instead of failing the
                // whole query.
                var businessUnit = AdmObjectBinder.BindToObject(item, context, false) as IAdmBusinessUnit;
                // The non-pipelined form of the target is what each unit checks for membership.
                if (businessUnit != null && businessUnit.IsMember((Interop.Adsi.IAdmTop)nonPipelinedObj)) {
                    result.Add(item);
                }
            }
            return result;
        }

        public static AdmSearchResult FindBusinessUnitById(String unitId) {
            if (String.IsNullOrEmpty(unitId)) {
                throw new ArgumentException(Strings.ErrorCantFindBusinessUnitByEmptyId);
            }
            // A non-empty id that isn't a GUID string makes the Guid constructor throw
            // FormatException. The id is matched as raw bytes in ToByteArray order, which reverses
            // the first three groups: 00112233-4455-6677-8899-aabbccddeeff becomes 33 22 11 00 55
            // 44 77 66 88 99 aa bb cc dd ee ff before escaping.
            var id = new Guid(unitId);

            // Builds (&(objectCategory=adm-BusinessUnit)(adm-ObjectID=escaped bytes)).
            var filter = new StringBuilder();
            filter.Append(String.Concat("(&(", "objectCategory", "=", "adm-BusinessUnit", ")"));
            filter.Append(String.Concat("(", "adm-ObjectID", "=", Transform.ToRfc2254HexString(id.ToByteArray()), ")"));
            filter.Append(")");

            // This search starts from the well-known BusinessUnits container path, not from the
            // replicated partition path used by the membership query.
            var searcher = new DirectorySearcher((ClientContext)null, false) {
                SearchParameters = {
                    BaseObjectPath = BackendInfo.Current.GetWellKnownContainerPath("BusinessUnits"),
                    Filter = filter.ToString(),
                    PageSize = AdsiHelper.GetServerMaxPageSize(BackendInfo.Current.Server),
                    ReferralChasing = Interop.Adsi.ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER,
                    SearchScope = Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_SUBTREE,
                },
            };
            // Only objectGuid is requested for the returned result.
            searcher.SearchParameters.PropertiesToLoad.Add("objectGuid");

            // Only the first match is returned, and the rest of the search is not read.
            foreach (AdmSearchResult item in searcher) {
                return item;
            }

            var message = String.Format(
                CultureInfo.CurrentCulture,
                Strings.ErrorBusinessUnitWithIdNotFoundTemplate,
                unitId
            );
            throw new DirectoryComException(message, Interop.ComHresult.FromWin32(ErrorDsNoSuchObject));
        }
    }
}
