using System;
using System.Globalization;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
	/// <summary>
	/// Creates a new resource mailbox object in a container. No target object exists yet, so the
	/// organization is found from the parent path.
	/// </summary>
	internal class CreateResourceMailboxOperation : ExchangeOperation
	{
		readonly string name;
		readonly AdsPath parentPath;
		readonly ResourceMailboxType mailboxType;

		readonly ExchangeOrganization exchangeOrganization;
		readonly string database;

		/// <summary>
		/// Stays null until a caller sets it after the object is created.
		/// </summary>
		string? createdObjectId;

		/// <summary>
		/// Initializes a new instance of CreateResourceMailboxOperation class.
		/// </summary>
		/// <param name="name">Display name of the mailbox.</param>
		/// <param name="parentPath">Path to container for new resource mailbox.</param>
		/// <param name="mailboxType">Type of the Exchange resource mailbox.</param>
		/// <param name="database">Database for resource mailbox.</param>
		public CreateResourceMailboxOperation(string name, AdsPath parentPath, ResourceMailboxType mailboxType, string database = null)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

			this.name = name;
			this.parentPath = parentPath;
			this.mailboxType = mailboxType;

			// The organization is resolved at construction, so a container in a domain that is not
			// operating or has no Exchange fails early.
			exchangeOrganization = GetExchangeOrganization(parentPath);
			this.database = database;
		}

		/// <summary>
		/// Gets name of the object which will be created.
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
		}

		/// <summary>
		/// Gets the path to the container of the object which will be created.
		/// </summary>
		public AdsPath ParentPath
		{
			get
			{
				return parentPath;
			}
		}

		/// <summary>
		/// Gets resource mailbox type.
		/// </summary>
		public ResourceMailboxType MailboxType
		{
			get
			{
				return mailboxType;
			}
		}

		/// <summary>
		/// Exchange organization
		/// </summary>
		public override ExchangeOrganization ExchangeOrganization
		{
			get
			{
				return exchangeOrganization;
			}
		}
		 
		/// <summary>
		/// Database is optional. By default is null, but that is the actual database
		/// when resource mailbox is provisioned via Adaxes.
		/// </summary>
		public string Database
		{
			get
			{
				return database;
			}
		}

		/// <summary>
		/// Id of the object to be created.
		/// </summary>
		public string? CreatedObjectId
		{
			get
			{
				return createdObjectId;
			}
			set
			{
				createdObjectId = value;
			}
		}

		private static ExchangeOrganization GetExchangeOrganization(AdsPath path)
		{
			// A path outside every managed domain gives null and the same not-operational error as
			// a stopped domain. The error names the server part of the path.
			ManagedDomain? managedDomain = ManagedDomainServices.GetManagedDomainFor(path, false);
			if (managedDomain == null || !managedDomain.Status.IsOperating)
			{
				string errorMessage = string.Format(
					CultureInfo.CurrentCulture,
					Strings.ErrorDomainIsNotOperationalTemplate,
					path.Server);
				int hr = ComHresult.FromWin32(0x00002035);
				throw new DirectoryComException(errorMessage, hr);
			}

			OnPremiseExchangeOrganization? exchangeOrganization;
			if (!ExchangeConfigurationCache.Instance.ExchangeConfiguration.Queries
					.TryGetOnPremiseOrganization(managedDomain.ForestName, out exchangeOrganization))
			{
				throw CreateExchangeNotAvailableInDomain(managedDomain);
			}

			return exchangeOrganization;
		}
	}
}
