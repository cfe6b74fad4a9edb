/*
 * Exposes a user's primary group as that group's distinguished name, and turns a group identity
 * into a primaryGroupID filter. Reading builds the group SID from the domain part of the user's
 * objectSid plus the primaryGroupID RID, then fetches that group through the connection. Searching
 * resolves the given identity to a group, keeps only the RID after the last '-' of its SID and
 * compares primaryGroupID with it. Modifications are ignored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Principal;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.PowerShellModule.Directory.Filter;
using Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
using Daldalio.Adaxes.PowerShellModule.Resources;
using Daldalio.Adaxes.PowerShellModule.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    internal class PrimaryGroupPropertyValueProcessor : PropertyValueProcessor
    {
        protected override void AddDirectoryAttributes(List<string> directoryAttributes)
        {
            directoryAttributes.Add("primaryGroupID");
            directoryAttributes.Add("objectSid");
        }

        /// <summary>
        /// Empty, so changes to this property are not written to the directory object by this
        /// processor.
        /// </summary>
        public override void AddModificationToAdsObject(
            ADEntity entity,
            Daldalio.Adaxes.Interop.Adsi.IADs adsObject,
            AdsConnection connection)
        {
        }

        public override ADProperty BuildADProperty(
            AdmSearchResult searchResult,
            AdsConnection connection)
        {
            // Both attributes are required; if either is missing the property is null and no group
            // fetch is made.
            if (!searchResult.Properties.Contains("objectSid"))
            {
                return null;
            }
            SecurityIdentifier userSid = new SecurityIdentifier((byte[])searchResult.Properties["objectSid"].Value, 0);

            if (!searchResult.Properties.Contains("primaryGroupID"))
            {
                return null;
            }
            // AccountDomainSid drops the user's own RID, so user S-1-5-21-1-2-3-1105 with
            // primaryGroupID 513 yields group SID S-1-5-21-1-2-3-513. That SID is turned into an
            // object path to fetch the group.
            int primaryGroupRid = (int)searchResult.Properties["primaryGroupID"].Value;

            // calculate sid
            SecurityIdentifier sidGroup = new SecurityIdentifier(userSid.AccountDomainSid + "-" + primaryGroupRid.ToString(NumberFormatInfo.InvariantInfo));

            // fetch group
            ADObject group = (ADObject) connection.FetchDirectoryEntity(AdsiUtils.ConvertSidToObjectPath(sidGroup), null, ADEntityTypeDescriptor.ADObjectTypeDescriptor);

            return new ADProperty(PropertyDescriptor.PropertyName, group.AdsPath.DN);
        }

        public override SearchFilterNode BuildSearchFilter(
            SearchFilterOperator searchFilterOperator,
            object value,
            AdsConnection connection)
        {
            switch (searchFilterOperator)
            {
                case SearchFilterOperator.Eq:
                case SearchFilterOperator.Ne:
                    {
                        // The resolved group's SID, for example S-1-5-21-1-2-3-513, is cut after
                        // its last '-' to "513". The domain part is dropped, so the filter
                        // compares primaryGroupID with the RID alone and keeps the caller's Eq or
                        // Ne.
                        string sidString = ConvertSearchValueToSid(value, connection).ToString();
                        int lastIndexOf = sidString.LastIndexOf("-", StringComparison.Ordinal);
                        string wellKnownSidString = sidString.Substring(lastIndexOf + 1, sidString.Length - lastIndexOf - 1);

                        return new BinarySearchFilterNode(
                            new PropertySearchFilterNode("primaryGroupID"),
                            searchFilterOperator,
                            new TextSearchFilterNode(wellKnownSidString, false), true);

                    }
            }

            throw new NotSupportedException(
                string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorOperatorNotSupportedPropertyTemplate,
                    SearchFilterNode.ConvertOperatorToString(searchFilterOperator),
                    PropertyDescriptor.PropertyName,
                    SearchFilterNode.ConvertOperatorsToString(
                        new [] {
                            SearchFilterOperator.Eq,
                            SearchFilterOperator.Ne,
                        })));
        }

        /// <summary>
        /// Strings pass unchanged and other convertible values are formatted with the current
        /// culture, so 513 becomes "513". Anything else falls back to ToString.
        /// </summary>
        protected override object ConvertFromArbitraryValueCore(object arbitraryValue)
        {
            string stringValue = arbitraryValue as string;
            if (stringValue != null)
            {
                return stringValue;
            }

            IConvertible convertibleValue = arbitraryValue as IConvertible;
            if (convertibleValue != null)
            {
                return convertibleValue.ToString(CultureInfo.CurrentCulture);
            }

            return arbitraryValue.ToString();
        }

        /// <summary>
        /// The identity is resolved with the ADGroup type descriptor, and only the resolved group's
        /// Sid is used.
        /// </summary>
        private static SecurityIdentifier ConvertSearchValueToSid(object searchValue, AdsConnection connection)
        {
            ADGroup adGroup = (ADGroup) IdentityResolver.ResolveIdentity(new IdentityResolvingContext(connection, searchValue, ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADGroup))));

            return adGroup.Sid;
        }
    }
}
