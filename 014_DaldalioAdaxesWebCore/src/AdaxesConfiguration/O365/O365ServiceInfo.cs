/*
 * Immutable holder for one Office 365 service: its internal name, display name, whether it is
 * enabled and whether it can be auto-assigned, all set once in the constructor and exposed
 * read-only.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.O365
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

		public string ServiceName => this.serviceName;

		public string ServiceDisplayName => this.serviceDisplayName;

		public bool Enabled => this.enabled;

		public bool IsAutoAssignable => this.isAutoAssignable;
	}
}
