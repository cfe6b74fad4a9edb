/*
 * Extends a PowerShell drive with a path format setting, a per-drive cache of server information
 * and translation from canonical names to DNs. The two drive interfaces are implemented explicitly
 * and forward to the public or internal members. Server information is cached by name without
 * regard to case. Once a non-null result is found for a server, later lookups reuse it.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Provider
{
    public class DriveInfo : PSDriveInfo, IAdmDriveInfo, Core.IDriveInfo
    {
        private PathFormat pathFormat;
        /// <summary>
        /// "DC1" and "dc1" share one entry. Only non-null results are stored.
        /// </summary>
        private readonly Dictionary<string, ServerInfo> serverInfoCache =
            new Dictionary<string, ServerInfo>(StringComparer.OrdinalIgnoreCase);

        public DriveInfo(PSDriveInfo driveInfo)
            : base(driveInfo)
        {
        }

        PSCredential Core.IDriveInfo.Credential
        {
            get { return this.Credential; }
        }

        string Core.IDriveInfo.Name
        {
            get { return this.Name; }
        }

        string Core.IDriveInfo.Root
        {
            get { return this.Root; }
        }

        PathFormat IAdmDriveInfo.PathFormat
        {
            get { return this.PathFormat; }
        }

        public string TranslateCanonicalNameToDN(string canonicalName, string server)
        {
            return TranslateCanonicalNameToDN(canonicalName, server, this.Credential);
        }

        ServerInfo IAdmDriveInfo.GetServerInfo(string server)
        {
            return this.GetServerInfo(server);
        }

        public PathFormat PathFormat
        {
            get { return this.pathFormat; }
            set { this.pathFormat = value; }
        }

        internal ServerInfo GetServerInfo(string server)
        {
            // A null or empty server name throws before any lookup.
            ExceptionHelper.ThrowIfNullOrEmpty(server, "server");
            ServerInfo info;
            if (this.serverInfoCache.TryGetValue(server, out info))
            {
                return info;
            }

            // A null result is not cached, so the next call for the same server fetches again.
            info = ServerInfoFetcher.Fetch(server);

            if (info != null)
            {
                this.serverInfoCache[server] = info;
            }

            return info;
        }

        /// <summary>
        /// Returns null for empty input and for any failure of the translator.
        /// </summary>
        internal static string TranslateCanonicalNameToDN(string canonicalName, string server,
            PSCredential credential)
        {
            if (string.IsNullOrEmpty(canonicalName))
            {
                return null;
            }

            // A name without '/' is treated as a bare domain. For "sales.example.com", each label
            // becomes a dc RDN added as a parent, so "sales" stays the leaf and "com" ends up as
            // the top.
            if (canonicalName.IndexOf("/", StringComparison.Ordinal) < 0)
            {
                string[] cnParts = canonicalName.Split(new char[] { '.' });
                DN generatedDN = new DN();
                for (int i = 0; i < cnParts.Length; i++)
                {
                    Rdn rdn = new Rdn("dc", cnParts[i]);
                    generatedDN.AddParent(rdn);
                }

                return generatedDN.ToString();
            }

            try
            {
                ObjectNameTranslator translator;

                // The credential is used only when it carries a user name; otherwise the
                // translator gets null.
                if (credential != null && !string.IsNullOrEmpty(credential.UserName))
                {
                    translator = new ObjectNameTranslator(server, credential.GetNetworkCredential());
                }
                else
                {
                    translator = new ObjectNameTranslator(server, null);
                }

                // Canonical names that contain a path are translated by the directory into RFC
                // 1779 DN form.
                return translator.Translate(canonicalName,
                    ObjectNameType.Canonical, ObjectNameType.Rfc1779);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
