/*
 * Relates the objectGuid of objects in the backend directory to the GUID stored in their
 * "adm-ObjectID" attribute. CalculateValue rewrites objectGuid in search results from
 * adm-ObjectID. BuildEqualSearchFilter produces a filter that matches a value against either
 * attribute. ToNativeObjectGuid uses that filter against the backend's replicated partition to
 * turn a GUID into the matched object's own objectGuid. Objects whose class is in the ignore set
 * keep their native objectGuid in all three paths.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Text;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Ldap;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise {
    internal static class ObjectGuidBackendHandler {
        /// <summary>
        /// The attributes a search should load so that CalculateValue has the values it reads.
        /// </summary>
        private static readonly string[] propertiesRequiredForCalculate = {
            "objectGuid",
            "objectClass",
            "adm-ObjectID"
        };
        /// <summary>
        /// Object classes whose objectGuid is never replaced by adm-ObjectID, compared without
        /// regard to case.
        /// </summary>
        private static readonly HashSet<string> objectClassesToIgnore = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            "adm-AzureOrganizationalUnit",
            "adm-AzureDomainDns",
            "adm-AzureDeletedObjectContainer",
            "adm-AzureSyncedGroup",
            "adm-AzureSyncedUser",
            "adm-PinnedReport"
        };

        public static string[] PropertiesRequiredForCalculate => propertiesRequiredForCalculate;

        /// <summary>
        /// Does nothing when adm-ObjectID is absent or the result's object type is ignored.
        /// Otherwise, the existing objectGuid property is removed first so that the result ends
        /// with a single objectGuid property holding the adm-ObjectID bytes as an octet string.
        /// </summary>
        public static void CalculateValue(AdmSearchResult searchResult) {
            byte[] objectIdBytes = searchResult.GetValue<byte[]>("adm-ObjectID");
            if (objectIdBytes == null) {
                return;
            }
            string objectClass = searchResult.ObjectType;
            if (objectClassesToIgnore.Contains(objectClass)) {
                return;
            }
            searchResult.Properties.Remove("objectGuid");
            searchResult.Properties.Add(new AdmSearchResultProperty(
                "objectGuid", ADSTYPEENUM.ADSTYPE_OCTET_STRING, new object[] { objectIdBytes }));
        }

        /// <summary>
        /// Values are appended unchanged, so they must already be escaped for an LDAP filter. For
        /// values v1 and v2 without negation, the filter is
        /// (|(objectGuid=v1)(objectGuid=v2)(&amp;(!(|type
        /// filters))(|(adm-ObjectID=v1)(adm-ObjectID=v2)))). The adm-ObjectID branch thus never
        /// matches an ignored class, and addNegation wraps the whole filter in (!...).
        /// </summary>
        public static void BuildEqualSearchFilter(ICollection<string> values, bool addNegation, StringBuilder result) {
            if (addNegation) {
                result.Append("(!");
            }
            result.Append("(|");
            foreach (var value in values) {
                result.Append($"(objectGuid={value})");
            }

            result.Append("(&");
            result.Append("(!(|");
            foreach (var objectClass in objectClassesToIgnore) {
                result.Append(FilterBuilder.CreateObjectTypeFilter(objectClass));
            }
            result.Append("))");

            result.Append("(|");
            foreach (var value in values) {
                result.Append($"(adm-ObjectID={value})");
            }
            result.Append(")");
            result.Append(")");

            result.Append(")");
            if (addNegation) {
                result.Append(")");
            }
        }

        /// <summary>
        /// Encodes the GUID bytes as an RFC 2254 hex escape and searches the whole replicated
        /// partition, using only the first entry found. The input GUID is returned unchanged when
        /// nothing matches, when the entry's last objectClass value is an ignored class, or when
        /// the entry has no objectGuid. A DirectoryException is rethrown as the error built for the
        /// backend server.
        /// </summary>
        public static Guid ToNativeObjectGuid(Guid objectGuid) {
            var objectIdStr = Transform.ToRfc2254HexString(objectGuid.ToByteArray());

            var filterBuilder = new StringBuilder();
            BuildEqualSearchFilter(new[] { objectIdStr }, false, filterBuilder);

            var searchRequest = new SearchRequest(
                BackendInfo.Instance.ReplicatedPartition.PartitionDN,
                filterBuilder.ToString(),
                SearchScope.Subtree,
                "objectClass", "objectGuid"
            );

            using var connection = LdapConnectionPool.Instance.GetConnection(
                BackendInfo.Instance.DirectoryIdentifier, 0, nameof(ObjectGuidBackendHandler));

            try {
                var searchResponse = (SearchResponse)connection.SendRequest(searchRequest);
                if (searchResponse.Entries.Count == 0) {
                    return objectGuid;
                }

                var result = searchResponse.Entries[0];
                var objectClasses = LdapSearchHelper.GetTextValues(result, "objectClass", false);

                if (!objectClasses.IsNullOrEmpty()) {
                    // Only the last value of objectClass is checked against the ignore set.
                    var finalObjectClass = objectClasses[objectClasses.Length - 1];
                    if (objectClassesToIgnore.Contains(finalObjectClass)) {
                        return objectGuid;
                    }
                }

                var objectGuidBytes = LdapSearchHelper.GetBinaryValue(result, "objectGuid", false);
                if (objectGuidBytes == null) {
                    return objectGuid;
                }

                // Reads the bytes in the same layout that Guid.ToByteArray produced for the search
                // value.
                return new Guid(objectGuidBytes);
            } catch (DirectoryException e) {
                var ee = new DirectoryErrorExceptionBuilder(e, BackendInfo.Instance.Server);
                throw ee.CreateException();
            }
        }
    }
}
