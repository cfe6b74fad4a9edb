using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Logging
{
    /// <summary>
    /// Stores information about log record operation initiator.
    /// </summary>
    public class LogRecordOperationInitiator
    {
        /// <summary>
        /// Either identifier may be absent; the GUID is nullable, so check HasValue before use.
        /// </summary>
        private readonly Sid objectSid;
        private readonly System.Guid? objectGuid;
        private readonly string name;
        private readonly string objectType;
        private readonly string host;

        /// <summary>
        /// Creates new instance of <see cref="LogRecordOperationInitiator"/>.
        /// </summary>
        public LogRecordOperationInitiator(Sid objectSid, System.Guid? objectGuid, string name, string objectType,
            string host)
        {
            // Values are stored unchecked; null name, type or host pass through as given.
            this.objectSid = objectSid;
            this.objectGuid = objectGuid;
            this.name = name;
            this.objectType = objectType;
            this.host = host;
        }

        /// <summary>
        /// The unique safe identifier of the operation initiator object.
        /// </summary>
        public Sid ObjectSid
        {
            get { return objectSid; }
        }

        /// <summary>
        /// The unique safe identifier of the operation initiator object.
        /// </summary>
        public System.Guid? ObjectGuid
        {
            // Null when no GUID was supplied for the initiator.
            get { return objectGuid; }
        }

        /// <summary>
        /// The name of the operation initiator object, or empty string if object deleted.
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Type of the operation initiator object, directory path if object deleted.
        /// </summary>
        public string ObjectType
        {
            get { return objectType; }
        }

        /// <summary>
        /// DNS host name of the computer that has started the operation.
        /// </summary>
        public string Host
        {
            get { return host; }
        }
    }
}
