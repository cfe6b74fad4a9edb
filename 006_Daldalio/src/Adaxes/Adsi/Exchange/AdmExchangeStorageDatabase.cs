using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// COM object representing server storage database.
    /// </summary>
    [DirectoryObjectType("msExchPrivateMDB")]
    [DirectoryObjectType("msExchPublicMDB")]
    public class AdmExchangeStorageDatabase : AdmContainer, IAdmExchangeStorageDatabase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AdmExchangeStorageDatabase"/> class.
        /// </summary>
        public AdmExchangeStorageDatabase() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdmExchangeStorageDatabase"/> class
        /// with the specified <paramref name="objectInfo"/>, and the
        /// <see cref="AdmSearchResult"/> as prefetched properties.
        /// </summary>
        /// <param name="objectInfo">Object information.</param>
        /// <param name="entry">Prefetched properties.</param>
        public AdmExchangeStorageDatabase(AdmObjectInfo objectInfo, AdmSearchResult entry) : base(objectInfo, entry) { }

        #region IAdmExchangeStorageDatabase Members

        /// <see cref="IAdmExchangeStorageDatabase.DatabaseName"/>
        public string DatabaseName
        {
            // Uses the same name lookup as servers and storage groups, so naming rules stay
            // consistent for all Exchange objects.
            get { return AdmExchangeHelper.GetObjectName(this); }
        }

        /// <see cref="IAdmExchangeStorageDatabase.GetOwningExchangeServer"/>
        public IAdmExchangeServer GetOwningExchangeServer()
        {
            // The owner is resolved through the helper rather than a stored field, so the answer
            // reflects the directory when called.
            return AdmExchangeHelper.GetOwningExchangeServer(this);
        }

        /// <see cref="IAdmExchangeStorageDatabase.CalcNumberOfMailboxes"/>
        public int CalcNumberOfMailboxes()
        {
            // Counted on each call, not cached; the cost grows with the number of mailboxes in the
            // database.
            return AdmExchangeHelper.CalcNumberOfMailboxes(this);
        }

        #endregion

        #region AdmObject Members

        /// <summary>
        /// Shared by every instance, linking this type to its pipelined wrapper and to the
        /// interface exposed through COM.
        /// </summary>
        private static readonly AdmObjectTypeInfo objectTypeInfo =
            new AdmObjectTypeInfo(typeof (AdmExchangeStorageDatabasePipelined),
                typeof (IAdmExchangeStorageDatabase));

        /// See <see cref="AdmObject.ObjectTypeInfo"/>
        public override AdmObjectTypeInfo ObjectTypeInfo
        {
            get { return objectTypeInfo; }
        }

        /// See <see cref="AdmObject.CreatePipelinedObject"/>.
        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            // The wrapper gets this instance, and its members go back to the same helper calls.
            return new AdmExchangeStorageDatabasePipelined(this);
        }

        #endregion
    }
}
