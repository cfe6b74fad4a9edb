using System.Security.Principal;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// The account name resolver of the service (set by the Initializer): a name of an account in
    /// a managed domain is looked up in that domain through the service's own connection, so it
    /// resolves even where the service's Windows account cannot translate it; any other name is
    /// translated by Windows as in <see cref="BaseAccountNameResolver"/>.
    /// </summary>
    internal sealed class AccountNameResolver : BaseAccountNameResolver
    {
        private const string ObjectSidProperty = "objectSid";

        /// <summary>
        /// Determines whether <paramref name="name"/> names a well-known or builtin account (for
        /// example Everyone, NT AUTHORITY\SYSTEM or BUILTIN\Administrators), that is, an account
        /// whose SID Windows translates the name to and that belongs to no domain.
        /// </summary>
        /// <param name="name">The account name.</param>
        /// <param name="sid">The SID of the account, or null if the name is not such an account.</param>
        public static bool IsWellKnownOrBuiltinAccount(string name, out Sid sid)
        {
            sid = null;
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            SecurityIdentifier securityIdentifier;
            try
            {
                securityIdentifier = (SecurityIdentifier)new NTAccount(name).Translate(typeof(SecurityIdentifier));
            }
            catch (IdentityNotMappedException)
            {
                return false;
            }
            catch (SystemException)
            {
                // The translation is not available here (or failed): the name is not known as
                // such an account.
                return false;
            }

            // Domain accounts (S-1-5-21-...) are account SIDs; well-known and builtin ones are not.
            if (securityIdentifier.IsAccountSid())
            {
                return false;
            }

            sid = new Sid(securityIdentifier);
            return true;
        }

        /// <summary>
        /// Resolves given <paramref name="accountName"/> to SID.
        /// </summary>
        public override Sid LookupAccountSid(string accountName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(accountName, "accountName");

            ResolvedUsername username;
            try
            {
                username = ResolvedUsername.Resolve(accountName);
            }
            catch (InvalidUsernameException)
            {
                // Not a DOMAIN\name or UPN style name (for example a well-known account name):
                // only Windows can translate it.
                return base.LookupAccountSid(accountName);
            }

            // GetProperties gives null when the name belongs to no managed domain or the account
            // is not found there.
            AdmSearchResult searchResult = username.GetProperties(ObjectSidProperty);
            if (searchResult == null)
            {
                return base.LookupAccountSid(accountName);
            }

            if (!searchResult.ContainsProperty(ObjectSidProperty))
            {
                throw new IdentityNotMappedException(accountName);
            }

            return new Sid((byte[])searchResult.Properties[ObjectSidProperty].Value);
        }
    }
}
