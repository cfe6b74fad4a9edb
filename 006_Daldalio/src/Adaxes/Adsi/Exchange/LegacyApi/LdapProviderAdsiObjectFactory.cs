using System.Net;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop;
using Interop = Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Adsi.Exchange.LegacyApi
{
    /// <summary>
    /// Wraps native ActiveDS functions to bind to existing Active Directory objects.
    /// </summary>
    internal class LdapProviderAdsiObjectFactory : ILdapProviderAdsiObjectFactory
    {
        /// <summary>
        /// A single shared instance; the factory keeps no per-call state.
        /// </summary>
        private static LdapProviderAdsiObjectFactory instance = new LdapProviderAdsiObjectFactory();

        /// <summary>
        /// Gets an <see cref="LdapProviderAdsiObjectFactory"/> instance.
        /// </summary>
        public static LdapProviderAdsiObjectFactory Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Retrieves an Active DS COM object specified by its path.
        /// </summary>
        /// <param name="objectPath">An <see cref="AdsPath"/> specifying an Active DS object.</param>
        /// <param name="credential">A <see cref="NetworkCredential"/> that is used to bind to an object.</param>
        public Interop.Adsi.IADs BindToObject(AdsPath objectPath, NetworkCredential credential)
        {
            // Rebuilds the path under the LDAP provider while keeping the original server and
            // object path, whatever provider the input path used.
            var ldapAdsPath = new AdsPath("LDAP", objectPath.Server, objectPath.Path);

            string userName = null;
            string password = null;
            // With no credential, null user name and password are passed, so the bind runs under
            // the current security context.
            if (credential != null)
            {
                userName = NetworkCredentialHelper.ExtractUserName(credential);
                password = credential.Password;
            }

            // A flag of one (ADS_SECURE_AUTHENTICATION) requests a secure bind. The caller owns the returned COM
            // object and releases it through ReleaseObject.
            return UnsafeNativeMethods.AdsOpenObject(ldapAdsPath.ToString(), userName,
                password, 1);
        }
        
        /// <summary>
        /// Destroys the COM instance of the Active DS object.
        /// </summary>
        /// <param name="adsObject">An Active DS object COM instance obtained by calling the <see cref="BindToObject"/> method</param>
        public void ReleaseObject(object adsObject)
        {
            Marshal.ReleaseComObject(adsObject);
        }
    }
}
