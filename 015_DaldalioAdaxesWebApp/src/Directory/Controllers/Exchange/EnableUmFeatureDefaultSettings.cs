/*
 * Holds a SIP address and an extension number for enabling unified messaging; both are set once in
 * the constructor and exposed through read-only properties.
 */
namespace Daldalio.Adaxes.Web.App.Directory.Controllers.Exchange
{
	/// <summary>
	/// Unified messaging (UM) feature enable "service" parameters.
	/// </summary>
	public class EnableUmFeatureDefaultSettings
	{
		private readonly string sipAddress;
		private readonly string extNumber;

		public EnableUmFeatureDefaultSettings(string sipAddress, string extNumber)
		{
			this.sipAddress = sipAddress;
			this.extNumber = extNumber;
		}

		public string SipAddress
		{
			get { return sipAddress; }
		}

		public string ExtNumber
		{
			get { return extNumber; }
		}
	}
}
