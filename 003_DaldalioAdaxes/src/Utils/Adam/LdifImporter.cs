using System;
using System.Globalization;
using System.Net;
using System.Threading;

namespace Daldalio.Adaxes.Utils.Adam
{
    /// <summary>
    /// Imports an LDIF file into an AD LDS instance with ldifde.exe (<see cref="LdifdeWrapper"/>
    /// in import mode), applying the DN substitution that undoes the one of the export.
    /// </summary>
    public sealed class LdifImporter
    {
        private readonly string server;
        private readonly NetworkCredential credential;
        private readonly LdifImportReplacement replacement;

        /// <param name="server">The instance as "host:port" (<see cref="AdamInstanceInfo.Server"/>).</param>
        /// <param name="credential">The credential to import with; null for the service's own.</param>
        /// <param name="replacement">The DN substitution; null for none.</param>
        public LdifImporter(string server, NetworkCredential credential, LdifImportReplacement replacement)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(server, "server");

            this.server = server;
            this.credential = credential;
            this.replacement = replacement;
        }

        /// <summary>
        /// Imports the file. Throws <see cref="LdifdeException"/> when ldifde.exe reports an
        /// error; cancellation is observed before the tool starts, since a running import is not
        /// stopped halfway.
        /// </summary>
        public void Import(string ldifFilePath, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(ldifFilePath, "ldifFilePath");
            cancellationToken.ThrowIfCancellationRequested();

            var wrapper = new LdifdeWrapper(CreateInstanceInfo(this.server))
            {
                IsImportMode = true,
                LdifFilePath = ldifFilePath,
                Credential = this.credential,
                // The tool's log and error files go to the service's temporary folder, not to the
                // current directory.
                LogFileLocation = AdaxesEnvironment.GetTempApplicationDataDirectory(true),
            };

            if (this.replacement != null)
            {
                wrapper.SubstitutionFrom = this.replacement.From;
                wrapper.SubstitutionTo = this.replacement.To;
            }

            wrapper.Run();
        }

        private static AdamInstanceInfo CreateInstanceInfo(string server)
        {
            // The port follows the last colon; without one the LDAP port is meant.
            int colon = server.LastIndexOf(':');
            if (colon > 0 && int.TryParse(server.Substring(colon + 1), NumberStyles.None, CultureInfo.InvariantCulture, out int port))
            {
                return new AdamInstanceInfo(server.Substring(0, colon), port);
            }

            return new AdamInstanceInfo(server, 389);
        }
    }
}
