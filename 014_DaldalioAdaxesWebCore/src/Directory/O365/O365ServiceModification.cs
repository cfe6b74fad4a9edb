/*
 * Holds a service name and a flag for whether it is assigned, both set only through the
 * constructor and exposed read-only.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.O365
{
    public class O365ServiceModification
    {
        private string serviceName;
        private bool assigned;

        /// <summary>
        /// Both values are stored as given, with no checks, so a null name is kept as null.
        /// </summary>
        public O365ServiceModification(string serviceName, bool assigned)
        {
            this.serviceName = serviceName;
            this.assigned = assigned;
        }

        public string ServiceName
        {
            get
            {
                return serviceName;
            }
        }

        public bool Assigned
        {
            get
            {
                return assigned;
            }
        }
    }
}
