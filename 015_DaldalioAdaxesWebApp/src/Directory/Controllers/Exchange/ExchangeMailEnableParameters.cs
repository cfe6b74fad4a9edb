namespace Daldalio.Adaxes.Web.App.Directory.Controllers.Exchange
{
	/// <summary>
	/// Exchange mail enable parameters.
	/// </summary>
	public class ExchangeMailEnableParameters
	{
		/// <summary>
		/// Immutable once built; EmailAddressesController fills these with values that are already
		/// escaped or resolved.
		/// </summary>
		private readonly string alias;
		private readonly string mailAddress;
		private readonly string mailAddressType;
		private readonly string administrativeGroupPath;

		/// <summary>
		/// Creates a new instance of <see cref="ExchangeMailEnableParameters"/> with specified parameters.
		/// </summary>
		public ExchangeMailEnableParameters(
			string alias, string mailAddress, string mailAddressType,
			string administrativeGroupPath)
		{
			// No checks: any argument may be null, and a null mailAddress is passed on as is.
			this.alias = alias;
			this.mailAddress = mailAddress;
			this.mailAddressType = mailAddressType;
			this.administrativeGroupPath = administrativeGroupPath;
		}

		/// <summary>
		/// Gets an e-mail alias to set on enabling.
		/// </summary>
		public string Alias
		{
			get { return alias; }
		}

		/// <summary>
		/// Gets an e-mail address to set on enabling.
		/// </summary>
		public string MailAddress
		{
			get { return mailAddress; }
		}

		/// <summary>
		/// Gets an e-mail address type to set on enabling.
		/// </summary>
		public string MailAddressType
		{
			get { return mailAddressType; }
		}

		/// <summary>
		/// Gets an administrative group path to set on enabling.
		/// </summary>
		public string AdministrativeGroupPath
		{
			get { return administrativeGroupPath; }
		}
	}
}
