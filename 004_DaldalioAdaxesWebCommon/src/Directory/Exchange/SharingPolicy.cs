/*
 * Sharing policy model: Domains is one string read from msExchSharingPolicyDomains, and
 * DefaultPolicy comes from custom Boolean attribute 1, as it does for ActiveSync policies.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
	public class SharingPolicy : ExchangeConfigurationObject
	{
		private string domains;
		private bool sharingEnabled;
		private bool defaultPolicy;
		
		public string Domains
		{
			get
			{
				return domains;
			}
			set
			{
				domains = value;
			}
		}

		public bool SharingEnabled
		{
			get
			{
				return sharingEnabled;
			}
			set
			{
				sharingEnabled = value;
			}
		}

		public bool DefaultPolicy
		{
			get
			{
				return defaultPolicy;
			}
			set
			{
				defaultPolicy = value;
			}
		}
	}
}
