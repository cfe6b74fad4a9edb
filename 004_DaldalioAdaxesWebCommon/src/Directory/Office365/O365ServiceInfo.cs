/*
 * Immutable description of one service inside a license: internal name, display name, whether it
 * is enabled and whether it can be assigned automatically. AdmO365ContainerWrapper fills it from
 * each license's service assignments.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Office365
{
    public class O365ServiceInfo
    {
        private string serviceName;
        private string serviceDisplayName;
        private bool enabled;
        private bool isAutoAssignable;
        public O365ServiceInfo(string serviceName, string serviceDisplayName, bool enabled, bool isAutoAssignable)
        {
            this.serviceName = serviceName;
            this.serviceDisplayName = serviceDisplayName;
            this.enabled = enabled;
            this.isAutoAssignable = isAutoAssignable;
        }

        public string ServiceName { get { return this.serviceName; } }
        public string ServiceDisplayName { get { return this.serviceDisplayName; } }
        public bool Enabled { get { return this.enabled; } }
        public bool IsAutoAssignable { get { return this.isAutoAssignable; } }
    }
}
