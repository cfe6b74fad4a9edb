/*
 * Holds the run-as account for a script as a COM-visible object with two states. SetRunAs keeps a
 * pending username and password in memory. ApplyChanges stores them through RunScriptAsHelper,
 * keeps the returned storage GUID and clears the pending values. Until then, reads and copies use
 * the pending values; afterwards they go through the stored GUID.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    [ComVisible(true)]
    public class AdmRunScriptAs : AdmMarshalByRefObject, IAdmRunAs
    {
        public string RunAsUsername
        {
            get
            {
                // Before ApplyChanges the pending name is returned; otherwise the name is read
                // from storage by GUID.
                if (!this.updated)
                    return RunScriptAsHelper.GetRunAsUsername(this.LocalDataStorageGuid);
                return this.username;
            }
        }

        public string LocalDataStorageId
        {
            get
            {
                // Format "B" gives the GUID in braces with hyphens. The setter parses with new
                // Guid, which throws on null or malformed text.
                return this.LocalDataStorageGuid.ToString("B");
            }
            set
            {
                this.LocalDataStorageGuid = new Guid(value);
            }
        }

        public void CanRunAs(string principalArg, string passwordArg)
        {
            RunScriptAsHelper.CanRunAs(principalArg, passwordArg);
        }

        public void SetRunAs(string principalArg, string passwordArg)
        {
            this.username = principalArg;
            this.password = passwordArg;
            this.updated = true;
        }

        public void CopyDataFromLocalStorageId(string storageId)
        {
            this.LocalDataStorageGuid = RunScriptAsHelper.CopyDataFromLocalStorageId(this.LocalDataStorageGuid, storageId);
        }

        /// <summary>
        /// Pending values are copied directly only when the source is this class with unapplied
        /// changes; every other source is copied through its storage id.
        /// </summary>
        public void CopyFrom(IAdmRunAs srcArg)
        {
            if (srcArg == null)
                throw new ArgumentNullException(nameof(srcArg));
            if (srcArg is AdmRunScriptAs runAs && runAs.updated)
                this.SetRunAs(runAs.username, runAs.password);
            else
                this.CopyDataFromLocalStorageId(srcArg.LocalDataStorageId);
        }

        internal void ApplyChanges()
        {
            if (this.updated)
            {
                // The storage GUID may change here, so the returned one replaces the old value for
                // later reads.
                this.LocalDataStorageGuid = RunScriptAsHelper.SetRunAs(this.LocalDataStorageGuid, this.username, this.password);
                this.updated = false;
                this.username = string.Empty;
                this.password = string.Empty;
            }
        }

        /// <summary>
        /// Builds a credential from the pending values when there are any, otherwise from the
        /// credential manager by GUID. Returns null for a null object, pending name and password
        /// both empty, an empty GUID, a failed lookup, or a stored name and password that are both
        /// empty.
        /// </summary>
        internal static NetworkCredential GetNetworkCredential(AdmRunScriptAs runAs)
        {
            if (runAs == null)
                return null;

            if (runAs.updated)
            {
                if (string.IsNullOrEmpty(runAs.username) && string.IsNullOrEmpty(runAs.password))
                    return null;

                // The pending principal is split into user and domain and rebuilt in Kerberos
                // style before the credential is made.
                var pc = new PrincipalCracker(runAs.username);
                var name = PrincipalCracker.ToKerberosStyleName(pc.Username, pc.NormalizedDomainName);
                return PrincipalCracker.ToNetworkCredential2(name, runAs.password);
            }

            var guid = new Guid(runAs.LocalDataStorageId);
            if (guid == Guid.Empty)
                return null;

            NetworkCredential cr;
            if (RunScriptAsCredentialManager.Instance.TryGetCredential(guid, out cr))
            {
                var username = RunScriptAsHelper.GetRunAsUsername(cr);
                var password = cr.Password;
                if (!string.IsNullOrEmpty(username) || !string.IsNullOrEmpty(password))
                    return PrincipalCracker.ToNetworkCredential2(username, password);
            }
            return null;
        }

        private Guid LocalDataStorageGuid
        {
            get
            {
                return this.localDataStorageGuid;
            }
            set
            {
                this.localDataStorageGuid = value;
            }
        }

        private Guid localDataStorageGuid = Guid.Empty;
        private string username = string.Empty;
        private string password = string.Empty;
        private bool updated;
    }
}
