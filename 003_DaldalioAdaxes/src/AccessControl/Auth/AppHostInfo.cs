using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>
    /// Contains minimal information about application host.
    /// </summary>
    [System.Serializable]
    public class AppHostInfo
    {
        #region Public properties

        /// <summary>Gets the host's DNS name.</summary>
        public string DnsHostName { get; }

        /// <summary>Gets the account SID.</summary>
        public Sid AccountSid { get; }

        /// <summary>Gets the list of groups SIDs.</summary>
        public IReadOnlyList<Sid> AccountGroups { get; }

        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="AppHostInfo"/> class.</summary>
        /// <param name="dnsHostName">The host's DNS name.</param>
        /// <param name="accountSid">The account SID.</param>
        /// <param name="accountGroups">The account groups SID.</param>
        public AppHostInfo(string dnsHostName, Sid accountSid, IEnumerable<Sid> accountGroups)
        {
            // The host name is required, but the groups are not checked. A null accountGroups
            // fails inside ToArray.
            ExceptionHelper.ThrowIfNullOrEmpty(dnsHostName, nameof(dnsHostName));
            ExceptionHelper.ThrowIfNull(accountSid, nameof(accountSid));

            DnsHostName = dnsHostName;
            AccountSid = accountSid;
            // The groups are copied into an array, so later changes to the caller's sequence do
            // not show up here.
            AccountGroups = accountGroups.ToArray();
        }

        #endregion
    }
}
