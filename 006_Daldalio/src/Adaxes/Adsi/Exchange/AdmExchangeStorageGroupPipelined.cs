using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// COM object representing pipelined version of the <see cref="AdmExchangeStorageGroup"/> class.
    /// </summary>
    [ComVisible(true)]
    public class AdmExchangeStorageGroupPipelined : AdmContainerPipelined, IAdmExchangeStorageGroup
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AdmExchangeStorageGroupPipelined"/> class
        /// for the specified <see cref="AdmExchangeStorageGroup"/> object.
        /// </summary>
        /// <param name="nonPipelinedObject">Non-pipelined container.</param>
        public AdmExchangeStorageGroupPipelined(AdmExchangeStorageGroup nonPipelinedObject) : base(nonPipelinedObject) { }

        #region IAdmExchangeStorageGroup Members

        /// <see cref="IAdmExchangeStorageGroup.GroupName"/>
        public string GroupName
        {
            // Same helper as the non-pipelined storage group, passing the wrapper.
            get { return AdmExchangeHelper.GetObjectName(this); }
        }

        /// <see cref="IAdmExchangeStorageGroup.GetMailboxStorageDatabases"/>
        public IAdmObjects GetMailboxStorageDatabases()
        {
            // Mailbox databases within this group, found through the pipelined wrapper.
            return AdmExchangeHelper.GetMailboxStorageDatabases(this);
        }

        /// <see cref="IAdmExchangeStorageGroup.GetPublicStorageDatabases"/>
        public IAdmObjects GetPublicStorageDatabases()
        {
            // Public databases within this group, found through the pipelined wrapper.
            return AdmExchangeHelper.GetPublicStorageDatabases(this);
        }

        #endregion
    }
}
