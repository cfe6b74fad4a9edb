/*
 * Carries the values used to mail-enable an object. ExchangeMailEnableParameters holds the alias,
 * mail address, address type and administrative group path. ExchangeMailEnableModel adds the alias
 * and address templates and passes the other four values to the base constructor.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
	public class ExchangeMailEnableModel : ExchangeMailEnableParameters
	{
		private string aliasTemplate;
		private string mailAddressTemplate;

		/// <summary>
		/// No argument is checked, so any of the six values may be null.
		/// </summary>
		public ExchangeMailEnableModel(string alias, string aliasTemplate, string mailAddress, string mailAddressTemplate, 
			string mailAddressType, string administrativeGroupPath)	: base(alias, mailAddress, mailAddressType, administrativeGroupPath)
		{
			this.aliasTemplate = aliasTemplate;
			this.mailAddressTemplate = mailAddressTemplate;
		}

		public string AliasTemplate
		{
			get
			{
				return aliasTemplate;
			}
		}

		public string MailAddressTemplate
		{
			get
			{
				return mailAddressTemplate;
			}
		}
	}

	/// <summary>
	/// Immutable once constructed, because every property has only a getter.
	/// </summary>
	public class ExchangeMailEnableParameters
	{
		private string alias;
		private string mailAddress;
		private string mailAddressType;
		private string administrativeGroupPath;

		public ExchangeMailEnableParameters(string alias, string mailAddress, string mailAddressType, string administrativeGroupPath)
		{
			this.alias = alias;
			this.mailAddress = mailAddress;
			this.mailAddressType = mailAddressType;
			this.administrativeGroupPath = administrativeGroupPath;
		}

		public string Alias
		{
			get
			{
				return alias;
			}
		}

		public string MailAddress
		{
			get
			{
				return mailAddress;
			}
		}

		public string MailAddressType
		{
			get
			{
				return mailAddressType;
			}
		}

		public string AdministrativeGroupPath
		{
			get
			{
				return administrativeGroupPath;
			}
		}
	}
}
