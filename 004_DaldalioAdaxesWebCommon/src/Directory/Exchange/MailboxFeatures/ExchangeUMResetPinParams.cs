/*
 * Holds the values for a PIN reset: whether to generate the PIN automatically, an explicit Pin
 * string, and the PinExpired flag. Nothing here checks them against each other.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Exchange.MailboxFeatures
{
	public class ExchangeUMResetPinParams
	{
		private bool generatePinAutomatically;
		private string pin;
		private bool pinExpired;

		public bool GeneratePinAutomatically
		{
			get { return this.generatePinAutomatically; }
			set { this.generatePinAutomatically = value; }
		}

		public string Pin
		{
			get { return this.pin; }
			set { this.pin = value; }
		}

		public bool PinExpired
		{
			get { return this.pinExpired; }
			set { this.pinExpired = value; }
		}
	}
}
