namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
	/// <summary>
	/// Represents a container for the 'UM' feature properties that are related to the PIN resetting operation.
	/// </summary>
	public class ExchangeUMResetPinParams
	{
		/// <summary>
		/// Gets or sets a value specifying it PIN should be generated automatically for the mailbox.
		/// </summary>
		/// <value>
		/// <see langword="true"/> to generate PIN automatically; otherwise, <see langword="false"/>.
		/// </value>
		public bool GeneratePinAutomatically
		{
			get { return generatePinAutomatically; }
			set { generatePinAutomatically = value; }
		}

		/// <summary>
		/// Gets or sets a PIN value.
		/// </summary>
		/// <remarks>
		/// The default value is <see langword="null"/>, which means no PIN is specified.
		/// </remarks>
		public string Pin
		{
			get { return pin; }
			set { pin = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether PIN is considered expired.
		/// </summary>
		/// <value>
		/// <see langword="true"/> to PIN is considered to be expired; otherwise, <see langword="false"/>.
		/// </value>
		public bool PinExpired
		{
			get { return pinExpired; }
			set { pinExpired = value; }
		}

		private bool generatePinAutomatically;

		private string pin;

		private bool pinExpired;
	}
}
