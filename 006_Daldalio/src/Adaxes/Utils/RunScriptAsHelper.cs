using System;
using System.Net;
using Daldalio.Adaxes.Utils.Security;


namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// This class is an implementation detail, consumers of the Adaxes server library should not use this class.
    /// </summary>
    /// <exclude />
    internal static class RunScriptAsHelper
    {
        /// <summary>
        /// Gets as string username for specified credentials stored in the data storage.
        /// </summary>
        public static string GetRunAsUsername(Guid dataStorageGuid)
        {
            // Guid.Empty means nothing has been stored, so the result is an empty name.
            if (dataStorageGuid == Guid.Empty)
            {
                return string.Empty;
            }

            var credentialManager = RunScriptAsCredentialManager.Instance;
            var cred = ((CredentialManager<Guid>)credentialManager).GetCredential(dataStorageGuid);
            if (cred == null)
            {
                return string.Empty;
            }

            return GetRunAsUsername(cred);
        }

        /// <summary>
        /// Gets as string username for specified credentials.
        /// </summary>
        public static string GetRunAsUsername(NetworkCredential cred)
        {
            if (cred == null)
            {
                throw new ArgumentNullException("cred");
            }

            if (string.IsNullOrEmpty(cred.Domain))
            {
                return cred.UserName;
            }

            if (cred.Domain.IndexOf('.') > 0)
            {
                return PrincipalCracker.ToKerberosStyleName(cred.UserName, cred.Domain);
            }

            return cred.Domain + @"\" + cred.UserName;
        }

        /// <summary>
        /// Check if the specified credentials can be used for the "run script as" feature.
        /// </summary>
        public static void CanRunAs(string principalArg, string passwordArg)
        {
            // These methods will throw exceptions in case of some errors
            new AdmUsernameOps().VerifyCredentials(principalArg, passwordArg);
        }

        /// <summary>
        /// Sets new credentials for script to run as.
        /// </summary>
        public static Guid SetRunAs(Guid dataStorageGuid, string principalArg, string passwordArg)
        {
            // An empty principal together with an empty password means the stored credential is
            // cleared.
            if (string.IsNullOrEmpty(principalArg)
                && string.IsNullOrEmpty(passwordArg))
            {
                return SetRunAs(dataStorageGuid, null);
            }
#pragma warning disable CA2000 // Dispose objects before losing scope
            return SetRunAs(dataStorageGuid, PrincipalCracker.ToNetworkCredential(principalArg, passwordArg));
#pragma warning restore CA2000 // Dispose objects before losing scope
        }

        /// <summary>
        /// Sets new credentials for script to run as.
        /// </summary>
        public static Guid SetRunAs(Guid dataStorageGuid, NetworkCredential cred)
        {
            // A non-null credential is stored, using a new id when none was given. A null
            // credential removes any existing entry and keeps the id.
            var credentialManager = RunScriptAsCredentialManager.Instance;

            if (cred != null)
            {
                if (dataStorageGuid == Guid.Empty)
                {
                    dataStorageGuid = Guid.NewGuid();
                }

                ((CredentialManager<Guid>)credentialManager).SetCredential(dataStorageGuid, cred);
                return dataStorageGuid;
            }

            if (dataStorageGuid != Guid.Empty)
            {
                // remove
                credentialManager.RemoveCredential(dataStorageGuid);
            }

            return dataStorageGuid;
        }

        /// <summary>
        /// Receives data from the specified local storage and puts it to the specified destination.
        /// </summary>
        public static Guid CopyDataFromLocalStorageId(
            Guid dataStorageGuid, string storageId)
        {
            // storageId must be a Guid string, or the constructor throws.
            var localStorageGuid = new Guid(storageId);
            var cred = ((CredentialManager<Guid>)RunScriptAsCredentialManager.Instance).GetCredential(localStorageGuid);

            if (cred == null)
            {
                // The source entry is empty, so the destination is cleared to match it.
                if (dataStorageGuid != localStorageGuid)
                {
                    SetRunAs(dataStorageGuid, null);

                    // now nothing
                    return dataStorageGuid;
                }

                // well done
                return Guid.Empty;
            }

            // Writing an entry onto itself would not give a separate copy, so the credential is
            // stored under a new id instead.
            if (localStorageGuid == dataStorageGuid)
            {
                // There is no sense in copying existing entry to itself.
                // Create from scratch with Guid.Empty as an id.
                return SetRunAs(Guid.Empty, cred);
            }
            return SetRunAs(dataStorageGuid, cred);
        }
    }
}
