/*
 * Pairs the target directory object with mail-enable settings, which the constructor takes and a
 * single property exposes for reading and replacing.
 */
using System.ComponentModel.DataAnnotations;

using Daldalio.Adaxes.Web.Common.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Api.Exchange
{
	public class EstablishEmailAddressRequest : DirectoryObjectRequestBase
	{
		private ExchangeMailEnableModel mailEnableParameters;

		public EstablishEmailAddressRequest(DirectoryObjectKey directoryObject, ExchangeMailEnableModel mailEnableParameters)
			: base(directoryObject)
		{
			this.mailEnableParameters = mailEnableParameters;
		}

		/// <summary>
		/// The property name differs from its backing field; validation requires a value, though
		/// the constructor does not check for null.
		/// </summary>
		[Required]
		public ExchangeMailEnableModel MailboxEnableParameters
		{
			get => mailEnableParameters;
			set => mailEnableParameters = value;
		}
	}
}
