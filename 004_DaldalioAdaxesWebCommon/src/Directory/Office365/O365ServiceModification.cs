/*
 * Requested state for one service within a license: its name and whether it should be assigned,
 * both set once at construction.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Office365
{
    public class O365ServiceModification
    {
        private string serviceName;
        private bool assigned;
        public O365ServiceModification(string serviceName, bool assigned)
        {
            this.serviceName = serviceName;
            this.assigned = assigned;
        }

        public string ServiceName { get { return this.serviceName; } }
        public bool Assigned { get { return this.assigned; } }
    }
}
