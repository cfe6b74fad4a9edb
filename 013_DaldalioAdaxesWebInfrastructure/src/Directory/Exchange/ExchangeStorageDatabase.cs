/*
 * Wraps an Exchange mailbox database directory object and builds a MailboxDatabaseDto carrying its
 * GUID, database name, DN, owning server display name and mailbox count.
 */
namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Exchange
{
	using System;
	using Daldalio.Adaxes.Interop.Adsi.Exchange;
	using Daldalio.Adaxes.Web.Core.Common;
	using Daldalio.Adaxes.Web.Core.Directory.Exchange;
	using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
	using Daldalio.Adaxes.Web.Core.Utils.DI;
	using Daldalio.Adaxes.Web.Infrastructure.Common;


	[ServiceRegistration(typeof(IExchangeStorageDatabase))]
	public class ExchangeStorageDatabase : DirectoryObject<IAdmExchangeStorageDatabase>, IExchangeStorageDatabase
	{
		public ExchangeStorageDatabase(Interop.Adsi.IAdmTop adaptee, AdmTopAdapterContext context)
			: base(adaptee, context)
		{
		}


		public MailboxDatabaseDto ToDatabaseDto()
		{
			return new MailboxDatabaseDto(GetObjectGuid(), Adaptee.DatabaseName)
			{
				DN = GetObjectDN(),
				ServerDisplayName = this.BuildServerFullDisplayName(),
				MailboxCount = Adaptee.CalcNumberOfMailboxes()
			};
		}

		/// <summary>
		/// Any exception while resolving the owning server or its name yields null, so the DTO is
		/// still built, with a null ServerDisplayName.
		/// </summary>
		private string BuildServerFullDisplayName()
		{
			try {
				return Adaptee.GetOwningExchangeServer().BuildFullDisplayName();
			} catch (Exception) {
				return null;
			}
		}
	}
}
