namespace Daldalio.Adaxes.Web.App.Directory.Controllers.Exchange
{
	/// <summary>
	/// Exchange mail enable parameters, described in template form.
	/// </summary>
	public class ExchangeMailEnableModel : ExchangeMailEnableParameters
	{
		/// <summary>
		/// Templates are stored next to the literal values from the base class; in
		/// EmailAddressesController a non-empty literal alias or address is used before its
		/// template.
		/// </summary>
		private readonly string aliasTemplate;
		private readonly string mailAddressTemplate;

		/// <summary>
		/// Creates a new instance of <see cref="ExchangeMailEnableModel"/> with specified parameters.
		/// </summary>
		public ExchangeMailEnableModel(
			string alias, string aliasTemplate, string mailAddress,
			string mailAddressTemplate, string mailAddressType,
			string administrativeGroupPath)
			: base(alias, mailAddress, mailAddressType, administrativeGroupPath)
		{
			// The templates are only stored here; nothing in this class resolves them.
			this.aliasTemplate = aliasTemplate;
			this.mailAddressTemplate = mailAddressTemplate;
		}

		/// <summary>
		/// Gets a template for generating a new mailbox's alias.
		/// </summary>
		public string AliasTemplate
		{
			get { return aliasTemplate; }
		}

		/// <summary>
		/// Gets a template for generating a new mailbox's main email address.
		/// </summary>
		public string MailAddressTemplate
		{
			get { return mailAddressTemplate; }
		}
	}
}
