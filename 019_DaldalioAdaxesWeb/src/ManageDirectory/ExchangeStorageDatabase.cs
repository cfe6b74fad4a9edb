namespace Daldalio.Adaxes.Web.ManageDirectory
{
    using System;
    using System.Globalization;
    using Daldalio.Adaxes.Interop.Adsi.Exchange;
    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.Utils;

    /// <summary>
    /// Contains an information about an exchange storage database.
    /// </summary>
    public class ExchangeStorageDatabase
    {
        /// <summary>
        /// COM object.
        /// </summary>
        private IAdmExchangeStorageDatabase admObject;

        /// <summary>
        /// Adaxes database name (unique).
        /// </summary>
        private string databaseName;

        /// <summary>
        /// Object GUID.
        /// </summary>
        private Guid objectGuid;

        /// <summary>
        /// Full name of this database.
        /// </summary>
        private string fullDisplayName;

        /// <summary>
        /// Number of mailboxes.
        /// </summary>
        private int mailboxCount;

        /// <summary>
        /// ADsPath object.
        /// </summary>
        private string path;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ExchangeStorageDatabase"/> class.
        /// </summary>
        /// <param name="storageDatabase">COM.</param>
        /// <param name="storageGroup">Storage group instance.</param>
        public ExchangeStorageDatabase(IAdmExchangeStorageDatabase storageDatabase, IAdmExchangeStorageGroup storageGroup)
        {
            if (null == storageDatabase)
            {
                throw new ArgumentNullException("storageDatabase");
            }

            admObject = storageDatabase;

            // The directory returns objectGuid as a byte array; a missing or malformed value makes
            // the Guid constructor throw, so construction fails rather than yielding an empty
            // GUID.
            var objectGuid = AdsiHelper.GetSinglePropertyValue<byte[]>(storageDatabase, "objectGuid");
            this.objectGuid = new Guid(objectGuid);
            
            path = storageDatabase.ADsPath;

            // A failure reading the database name is tolerated: databaseName stays null and the
            // display name falls back to the NA string below.
            try
            {
                databaseName = storageDatabase.DatabaseName;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
            }

            string displayName = databaseName ?? Daldalio.Adaxes.Web.Resources.Strings.NA;
            if (null != storageGroup)
            {
                string parentDisplayName;
                try
                {
                    parentDisplayName = storageGroup.GroupName;
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    parentDisplayName = Daldalio.Adaxes.Web.Resources.Strings.NA;
                }

                // With a storage group the label is "name (group)", for example a database DB1 in
                // group SG1 gives "DB1 (SG1)"; a failed group name read shows NA in the brackets.
                fullDisplayName = string.Format(CultureInfo.CurrentCulture, "{0} ({1})", displayName, parentDisplayName);
            }
            else
            {
                fullDisplayName = displayName;
            }

            // The mailbox count is computed once here; it is not refreshed afterwards, only
            // overwritten through the MailboxCount setter.
            mailboxCount = storageDatabase.CalcNumberOfMailboxes();
        }

        /// <summary>
        /// Gets the COM object of this database.
        /// </summary>
        public IAdmExchangeStorageDatabase AdmObject
        {
            get { return admObject; }
        }

        /// <summary>
        /// Gets ObjectGUID property.
        /// </summary>
        public Guid ObjectGuid
        {
            get { return objectGuid; }
        }

        /// <summary>
        /// Gets ADsPath for this database.
        /// </summary>
        public string Path
        {
            get { return path; }
        }

        /// <summary>
        /// Gets the name of the exchange database.
        /// </summary>
        public string DatabaseName
        {
            get { return databaseName; }
        }

        /// <summary>
        /// Gets the full display name of this database.
        /// </summary>
        public string FullDisplayName
        {
            get { return fullDisplayName; }
        }

        /// <summary>
        /// Gets or sets a number of mailboxes
        /// in this database.
        /// </summary>
        public int MailboxCount
        {
            get { return mailboxCount; }
            set { mailboxCount = value; }
        }
    }
}
