using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Security.Permissions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Used by object browser it obtains references to Adaxes Directory objects.
    /// Must be accessed through the ADsGetObject method.
    /// </summary>
    internal static class AdmActivator
    {
        /// <summary>
        /// Reads and sets the default configuration set as a GUID string in braces, for example
        /// "{xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}".
        /// </summary>
        public static string DefaultConfigurationSet
        {
            get
            {
                try {
                    Guid id = AdmServiceFactory.ConfigurationSetId;
                    return id.ToString("B");
                } catch (System.InvalidOperationException) {
                    return null;
                }
            }
            set
            {
                if (value == null) {
                    throw new System.ArgumentNullException("value");
                }

                const int BadParameter = unchecked((int)0x80005008);
                Guid id;
                try {
                    // Any parse failure is rethrown as a COM bad-parameter error, with the
                    // original exception kept as the inner exception.
                    id = new Guid(value);
                } catch (System.Exception e) {
                    throw new DirectoryComException(
                        ExceptionHelper.FormatMessage(
                            AdsiStrings.ErrorStringIsNotGuidTemplate,
                            value),
                        BadParameter,
                        e);
                }
                AdmServiceFactory.ConfigurationSetId = id;
            }
        }

        /// <summary>
        /// Method is used by object browser.
        /// Returns a reference to the object identified by the given ADsPath.
        /// </summary>
        /// <param name="adsPath">The ADsPath of the object.</param>
        public static object CreateInstance(string adsPath)
        {
            return CreateInstance(null, adsPath, null, 0);
        }

        /// <summary>
        /// Obtains an instance of the object by the given ADsPath.
        /// If the path is a generic one, the namespace object is returned;
        /// otherwise the object is opened through the Adaxes service.
        /// </summary>
        /// <param name="admHost">The name of the Adaxes host.</param>
        /// <param name="adsPath">The ADsPath of the object.</param>
        /// <param name="credential">
        /// The credentials to use. If null then the current user is used.
        /// </param>
        /// <param name="authOptions">The authentication flags.</param>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        public static object CreateInstance(
            string admHost, string adsPath, NetworkCredential credential, int authOptions)
        {
            AdsPath aPath = new AdsPath(adsPath);

            // Generic paths name the namespace itself, so no service connection is opened for
            // them.
            if (AdsPathType.Generic == aPath.PathType) {
                // The object is the Adaxes namespace
                return new AdmNamespace(credential);
            }

            IAdaxesService admService;
            // When no host is given, the factory picks the service from the server part of the
            // path.
            if (string.IsNullOrEmpty(admHost)) {
                admService = AdmServiceFactory.GetService(aPath.Server, credential, authOptions);
            } else {
                admService = AdmServiceFactory.GetService(admHost, aPath.Server, credential, authOptions);
            }

            string userName = null;
            string password = null;
            if (credential != null) {
                // The user name and password are passed as separate strings; a null credential
                // sends nulls, which means the current user.
                userName = NetworkCredentialHelper.ExtractUserName(credential);
                password = credential.Password;
            }

            return admService.OpenObject(adsPath, userName, password, authOptions);
        }
    }
}
