using System;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Logging
{
    /// <summary>
    /// Stores information about log record operation target.
    /// </summary>
    public class LogRecordTargetObject
    {
        /// <summary>
        /// The GUID is a value type and always present, unlike the initiator's, which may be null.
        /// </summary>
        private readonly Guid objectGuid;
        private readonly string name;
        private readonly string objectType;

        /// <summary>
        /// Creates new instance of <see cref="LogRecordTargetObject"/>.
        /// </summary>
        public LogRecordTargetObject(Guid objectGuid, string name, string objectType)
        {
            // Name and type are stored without validation and may be null.
            this.objectGuid = objectGuid;
            this.name = name;
            this.objectType = objectType;
        }

        /// <summary>
        /// Returns object unique safe identifier. It is the same as 
        /// passed on object creation.
        /// </summary>
        public Guid ObjectGuid
        {
            get { return objectGuid; }
        }

        /// <summary>
        /// Returns object name. It is the same as 
        /// passed on object creation. May be null.
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Returns directory object type. It is the same as 
        /// passed on object creation. May be null.
        /// </summary>
        public string ObjectType
        {
            get { return objectType; }
        }
    }
}
