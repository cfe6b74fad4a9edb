/*
 * Builds boolean flag properties over userAccountControl. It also reads
 * msDS-User-Account-Control-Computed and ORs both into one mask value for the inherited flag
 * logic. When the computed attribute is absent, subclasses may supply those bits through
 * CustomCalculateValue. FetchDefaultNamingContext gives subclasses the naming context of the
 * object's own domain.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    /// <summary>
    /// Represents a handler for specific boolean property which is bound to the userAccountControl attribute.
    /// </summary>
    internal class UserAccountControlPropertyValueProcessor : BooleanFlagPropertyValueProcessor
    {
        /// <summary>
        /// Adds the computed attribute so it is requested alongside userAccountControl.
        /// </summary>
        protected override void AddDirectoryAttributes(List<string> directoryAttributes)
        {
            base.AddDirectoryAttributes(directoryAttributes);

            directoryAttributes.Add("msDS-User-Account-Control-Computed");
        }

        /// <summary>
        /// The enum mask is cast to int and bound to the userAccountControl attribute.
        /// </summary>
        public UserAccountControlPropertyValueProcessor(ADS_USER_FLAG_ENUM mask, bool inverted)
            : base((int)mask, inverted, "userAccountControl")
        {
        }

        /// <summary>
        /// Combines the two attributes with OR, so userAccountControl 0x200 and a computed value of
        /// 0x10 give 0x210. Each value is cast to int, and a missing attribute contributes 0.
        /// </summary>
        protected override int GetMaskValueFromSearchResult(AdmSearchResult searchResult, AdsConnection connection)
        {
            if (searchResult == null)
                throw new ArgumentNullException("searchResult");

            int tmpResult = 0;

            if (searchResult.Properties.Contains("userAccountControl"))
            {
                tmpResult |= (int)searchResult.Properties["userAccountControl"].Value;
            }

            if (searchResult.Properties.Contains("msDS-User-Account-Control-Computed"))
            {
                tmpResult |= (int)searchResult.Properties["msDS-User-Account-Control-Computed"].Value;
            }
            else
            {
                // Without the computed attribute, the subclass hook supplies the extra bits. Its
                // default of 0 leaves userAccountControl alone.
                tmpResult |= this.CustomCalculateValue(searchResult, connection);
            }

            return tmpResult;
        }

        protected virtual int CustomCalculateValue(AdmSearchResult searchResult, AdsConnection connection)
        {
            return 0;
        }

        /// <summary>
        /// Takes the domain from the object's DN. If it equals the connection's server, ignoring
        /// case, the current connection is reused; otherwise a connection to that domain is opened.
        /// </summary>
        protected static ADObject FetchDefaultNamingContext(AdmSearchResult searchResult, AdsConnection connection)
        {
            var tmpDomain = Transform.ExtractDomainNameFromDN(new DN(searchResult.AdsPath.DN));

            if (StringComparer.OrdinalIgnoreCase.Equals(tmpDomain, connection.Server))
                return connection.DefaultNamingContext;

            return connection.CreateConnectionToAnotherServer(tmpDomain).DefaultNamingContext;
        }
    }
}
