using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// COM object representing pipelined version of the <see cref="AdmExchangeServer"/> class.
    /// </summary>
    [ComVisible(true)]
    public class AdmExchangeServerPipelined : AdmContainerPipelined, IAdmExchangeServer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AdmExchangeServerPipelined"/> class
        /// for the specified <see cref="AdmExchangeServer"/> object.
        /// </summary>
        /// <param name="nonPipelinedObject">Non-pipelined container.</param>
        public AdmExchangeServerPipelined(AdmExchangeServer nonPipelinedObject) : base(nonPipelinedObject) { }

        #region IAdmExchangeServer Members

        /// <see cref="IAdmExchangeServer.ServerName"/>
        public string ServerName
        {
            // All members delegate to AdmExchangeHelper with the pipelined object, so the
            // pipelined and non-pipelined forms share one implementation.
            get { return AdmExchangeHelper.GetObjectName(this); }
        }

        /// <see cref="IAdmExchangeServer.DirectoryServer"/>
        public string DirectoryServer
        {
            // The server FQDN is returned as the directory server.
            get { return AdmExchangeHelper.GetExchangeServerFqdnName(this); }
        }

        /// <see cref="IAdmExchangeServer.GetExchangeVersion"/>
        public IAdmVersion GetExchangeVersion()
        {
            return AdmExchangeHelper.GetServerExchangeVersion(this);
        }

        /// <see cref="IAdmExchangeServer.GetStorageGroups"/>
        public IAdmObjects GetStorageGroups()
        {
            // Storage groups are listed here, while the database lists below also include
            // databases outside groups on this server.
            return AdmExchangeHelper.GetStorageGroups(this);
        }

        /// <see cref="IAdmExchangeServer.GetMailboxStorageDatabases"/>
        public IAdmObjects GetMailboxStorageDatabases()
        {
            return AdmExchangeHelper.GetMailboxStorageDatabases(this);
        }

        /// <see cref="IAdmExchangeServer.GetPublicStorageDatabases"/>
        public IAdmObjects GetPublicStorageDatabases()
        {
            return AdmExchangeHelper.GetPublicStorageDatabases(this);
        }

        /// <see cref="IAdmExchangeServer.BuildFullDisplayName"/>
        public string BuildFullDisplayName()
        {
            // The display name is built by the shared helper so it matches the one shown for the
            // non-pipelined server.
            return AdmExchangeHelper.BuildExchangeServerFullDisplayName(this);
        }

        #endregion
    }
}
