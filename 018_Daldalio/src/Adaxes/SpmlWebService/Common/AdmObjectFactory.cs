using System.Net;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using IAdmNamespace = Daldalio.Adaxes.Interop.Adsi.IAdmNamespace;

namespace Daldalio.Adaxes.SpmlWebService.Common;

/// <summary>
/// Builds one process-wide namespace object and opens directory objects through the management
/// service or a native directory provider.
/// </summary>
public static class AdmObjectFactory
{
    private static IAdmNamespace? adaxesNamespace;

    public static IAdmNamespace AdaxesNamespace
    {
        get
        {
            // Created on first access and reused by every later call.
            adaxesNamespace ??= new AdmNamespace();
            return adaxesNamespace;
        }
    }

    /// <summary>
    /// A null credential connects with no explicit user name or password. Otherwise the user name
    /// comes from ExtractUserName.
    /// </summary>
    public static IAdmService GetNearestService(NetworkCredential? credential)
    {
        return credential == null
            ? AdaxesNamespace.GetNearestService(null, null, null)
            : AdaxesNamespace.GetNearestService(null, NetworkCredentialHelper.ExtractUserName(credential), credential.Password);
    }

    /// <summary>
    /// Returns a particular object through the Adaxes or ADSI service.
    /// </summary>
    /// <typeparam name="T">Object interface type.</typeparam>
    /// <param name="path">Object path.</param>
    /// <param name="credential">Credentials.</param>
    /// <param name="flags">Authentication and connection flags.</param>
    /// <exception cref="ArgumentNullException"><paramref name="path"/> is null.</exception>
    /// <exception cref="COMException">COM interop errors occurred.</exception>
    /// <returns>Object of type T.</returns>
    public static T GetObject<T>(AdsPath path, NetworkCredential? credential, ADS_AUTHENTICATION_ENUM flags)
    {
        if (path == null)
        {
            throw new ArgumentNullException(nameof(path));
        }

        // Paths in the "Adaxes" namespace go through the management service. Every other namespace
        // is opened through its native provider, so an "LDAP" path is bound via "LDAP:".
        if (path.Namespace == "Adaxes")
        {
            if (credential == null)
            {
                var service = AdaxesNamespace.GetNearestService(null, null, null);
                return (T)service.OpenObject(path.ToString(), null, null, (int)flags);
            }
            else
            {
                string userName = NetworkCredentialHelper.ExtractUserName(credential);
                var service = AdaxesNamespace.GetNearestService(null, userName, credential.Password);
                return (T)service.OpenObject(path.ToString(), userName, credential.Password, (int)flags);
            }
        }
        else
        {
            // The provider root is a COM object separate from the object it opens.
            var provider = (IADsOpenDSObject)UnsafeNativeMethods.AdsGetObject(path.Namespace + ":");
            try
            {
                if (credential == null)
                {
                    return (T)provider.OpenDSObject(path.ToString(), null, null, (int)flags);
                }
                else
                {
                    string userName = NetworkCredentialHelper.ExtractUserName(credential);
                    return (T)provider.OpenDSObject(path.ToString(), userName, credential.Password, (int)flags);
                }
            }
            finally
            {
                // Runs even when OpenDSObject throws. Only the provider is released; the returned
                // object belongs to the caller.
                Marshal.ReleaseComObject(provider);
            }
        }
    }

    /// <summary>
    /// Returns a particular object through the Adaxes or ADSI service.
    /// </summary>
    /// <typeparam name="T">Object interface type.</typeparam>
    /// <param name="path">Object path.</param>
    /// <param name="credential">Credentials.</param>
    /// <param name="flags">Authentication and connection flags.</param>
    /// <exception cref="ArgumentNullException"><paramref name="path"/> is null.</exception>
    /// <exception cref="ArgumentException"><paramref name="path"/> is not a well-formed object path.</exception>
    /// <exception cref="COMException">COM interop errors occurred.</exception>
    /// <returns>Object of type T.</returns>
    public static T GetObject<T>(string path, NetworkCredential? credential, ADS_AUTHENTICATION_ENUM flags)
    {
        // Checked here so a null string gives ArgumentNullException for path rather than an error
        // from the AdsPath constructor.
        if (path == null)
        {
            throw new ArgumentNullException(nameof(path));
        }

        // A malformed string fails in the AdsPath constructor with ArgumentException.
        return GetObject<T>(new AdsPath(path), credential, flags);
    }
}
