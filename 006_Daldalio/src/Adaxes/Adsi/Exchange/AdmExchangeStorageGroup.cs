using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// COM object representing Exchange storage group.
    /// </summary>
    [DirectoryObjectType("msExchStorageGroup")]
    public class AdmExchangeStorageGroup : AdmContainer, IAdmExchangeStorageGroup
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AdmExchangeStorageGroup"/> class.
        /// </summary>
        public AdmExchangeStorageGroup() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdmExchangeStorageGroup"/> class
        /// with the specified <paramref name="objectInfo"/>, and the
        /// <see cref="AdmSearchResult"/> as prefetched properties.
        /// </summary>
        /// <param name="objectInfo">Object information.</param>
        /// <param name="entry">Prefetched properties.</param>
        public AdmExchangeStorageGroup(AdmObjectInfo objectInfo, AdmSearchResult entry) : base(objectInfo, entry) { }

        #region IAdmExchangeStorageGroup Members

        /// <see cref="IAdmExchangeStorageGroup.GroupName"/>
        public string GroupName
        {
            // Same name lookup as for servers and databases.
            get { return AdmExchangeHelper.GetObjectName(this); }
        }

        /// <see cref="IAdmExchangeStorageGroup.GetMailboxStorageDatabases"/>
        public IAdmObjects GetMailboxStorageDatabases()
        {
            // Returns only the mailbox databases in this storage group; public databases come from
            // the separate method.
            return AdmExchangeHelper.GetMailboxStorageDatabases(this);
        }

        /// <see cref="IAdmExchangeStorageGroup.GetPublicStorageDatabases"/>
        public IAdmObjects GetPublicStorageDatabases()
        {
            return AdmExchangeHelper.GetPublicStorageDatabases(this);
        }

        #endregion

        #region AdmObject Members

        /// <summary>
        /// Shared type information linking storage groups to their pipelined wrapper and COM
        /// interface.
        /// </summary>
        private static readonly AdmObjectTypeInfo objectTypeInfo =
            new AdmObjectTypeInfo(typeof (AdmExchangeStorageGroupPipelined),
                typeof (IAdmExchangeStorageGroup));

        /// See <see cref="AdmObject.ObjectTypeInfo"/>
        public override AdmObjectTypeInfo ObjectTypeInfo
        {
            get { return objectTypeInfo; }
        }

        /// See <see cref="AdmObject.CreatePipelinedObject"/>.
        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            // The wrapper gets this instance.
            return new AdmExchangeStorageGroupPipelined(this);
        }

        #endregion
    }
}
