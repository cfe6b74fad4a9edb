using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// COM object representing pipelined version of the <see cref="AdmExchangeStorageDatabase"/> class.
    /// </summary>
    [ComVisible(true)]
    public class AdmExchangeStorageDatabasePipelined : AdmContainerPipelined, IAdmExchangeStorageDatabase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AdmExchangeStorageDatabasePipelined"/> class
        /// for the specified <see cref="AdmExchangeStorageDatabase"/> object.
        /// </summary>
        /// <param name="nonPipelinedObject">Non-pipelined container.</param>
        public AdmExchangeStorageDatabasePipelined(AdmExchangeStorageDatabase nonPipelinedObject) : base(nonPipelinedObject) { }

        #region IAdmExchangeStorageDatabase Members

        /// <see cref="IAdmExchangeStorageDatabase.DatabaseName"/>
        public string DatabaseName
        {
            // Same helper as the non-pipelined database, passing the pipelined wrapper.
            get { return AdmExchangeHelper.GetObjectName(this); }
        }

        /// <see cref="IAdmExchangeStorageDatabase.GetOwningExchangeServer"/>
        public IAdmExchangeServer GetOwningExchangeServer()
        {
            // Resolved through the wrapper, so the owning server lookup follows the pipelined
            // path.
            return AdmExchangeHelper.GetOwningExchangeServer(this);
        }

        /// <see cref="IAdmExchangeStorageDatabase.CalcNumberOfMailboxes"/>
        public int CalcNumberOfMailboxes()
        {
            // Counted through the wrapper on every call.
            return AdmExchangeHelper.CalcNumberOfMailboxes(this);
        }

        #endregion
    }
}
