// A stand-in for Microsoft.Web.Administration (IIS's managed configuration client; no registry serves it),
// written for this project with only the members that 005 calls. IIS is a host these machines lack and is
// not rebuilt: the server's configuration cannot be read here, so ServerManager fails as the real client
// fails where IIS's applicationHost.config is absent.

using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.Web.Administration
{
    public sealed class ServerManager : IDisposable
    {
        private const int ErrorFileNotFound = unchecked((int)0x80070002);

        private static readonly string ApplicationHostConfigPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.System), "inetsrv", "config", "applicationHost.config");

        public SiteCollection Sites
        {
            get { throw ConfigurationUnreadable(); }
        }

        public ApplicationPoolCollection ApplicationPools
        {
            get { throw ConfigurationUnreadable(); }
        }

        public Configuration GetApplicationHostConfiguration()
        {
            throw ConfigurationUnreadable();
        }

        public void CommitChanges()
        {
            throw ConfigurationUnreadable();
        }

        public void Dispose()
        {
        }

        private static COMException ConfigurationUnreadable()
        {
            return new COMException(
                "Filename: " + ApplicationHostConfigPath + Environment.NewLine + "Error: Cannot read configuration file",
                ErrorFileNotFound);
        }
    }
}
