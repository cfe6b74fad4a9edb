/*
 * Holds the identity and last known location of a deleted directory object as read-only values:
 * the constructor copies each argument into a readonly field once, and each property only returns
 * its field, so an instance never changes after it is created.
 */
namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
    public class DeletedObject
    {
        private readonly System.Guid objectGuid;
        private readonly string objectType;
        private readonly string domainName;
        private readonly string lastKnownParent;
        private readonly string lastKnownRdn;
        private readonly string dn;
        private readonly bool isConfigObject;
        /// <summary>
        /// No argument is checked, so null or empty strings are stored as given and returned
        /// unchanged by the matching properties; the Guid is a value type and cannot be null.
        /// </summary>
        public DeletedObject(System.Guid objectGuid, string objectType, string domainName,
            string lastKnownParent, string lastKnownRdn, string dn, bool isConfigObject)
        {
            this.objectGuid = objectGuid;
            this.objectType = objectType;
            this.domainName = domainName;
            this.lastKnownParent = lastKnownParent;
            this.lastKnownRdn = lastKnownRdn;
            this.dn = dn;
            this.isConfigObject = isConfigObject;
        }

        public System.Guid ObjectGuid
        {
            get
            {
                return objectGuid;
            }
        }

        public string ObjectType
        {
            get
            {
                return objectType;
            }
        }

        public string DomainName
        {
            get
            {
                return domainName;
            }
        }

        public string LastKnownParent
        {
            get
            {
                return lastKnownParent;
            }
        }

        public string LastKnownRdn
        {
            get
            {
                return lastKnownRdn;
            }
        }

        public string Dn
        {
            get
            {
                return dn;
            }
        }

        /// <summary>
        /// Reports the flag passed to the constructor; nothing in this class derives it from Dn or
        /// DomainName.
        /// </summary>
        public bool IsConfigObject
        {
            get
            {
                return isConfigObject;
            }
        }
    }
}
