using System.Security.Principal;

using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi.Scripting
{
    /// <summary>
    /// Structure that contains information about the user who initiates script execution.
    /// </summary>
    public class ExecuteScriptInitiatorInfo
    {
        private readonly string username;

        private readonly SecurityIdentifier userSid;

        private readonly IADs userAdsObject;

        private readonly string host;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExecuteScriptInitiatorInfo"/> class.
        /// </summary>
        /// <param name="clientContext">The client context.</param>
        public ExecuteScriptInitiatorInfo(// ReSharper disable once InconsistentNaming
                                          Daldalio.Adaxes.ClientContext clientContext)
        {
            if (clientContext == null)
            {
                throw new System.ArgumentNullException("clientContext");
            }

            // Values are copied when constructed, so this object stays fixed even if the client
            // context changes later.
            username = clientContext.Username;
            // The access token must not be null; a null token throws here.
            userSid = clientContext.AccessToken.UserSid.SecurityIdentifier;
            // The user object is fetched once at construction and kept, so later changes to the
            // token are not reflected.
            userAdsObject = clientContext.AccessToken.GetUser();
            host = clientContext.Hostname;
        }

        /// <summary>
        /// Gets the username in formats DOMAIN\username or username@domain.fqdn.
        /// </summary>
        public string Username
        {
            get { return this.username; }
        }

        /// <summary>
        /// Gets the SID of the user.
        /// </summary>
        public SecurityIdentifier UserSid
        {
            get { return this.userSid; }
        }

        /// <summary>
        /// Gets an ADs object representing the user.
        /// </summary>
        public IADs UserAdsObject
        {
            get { return this.userAdsObject; }
        }

        /// <summary>
        /// Gets the hostname of the client.
        /// </summary>
        public string Host
        {
            get { return this.host; }
        }
    }
}
