using System;
using System.Globalization;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
	/// <summary>
	/// Operation that creates a linked mailbox for a user whose account lives in a different forest
	/// from the mailbox domain. All checks on the target user run in the recipient info provider
	/// handed to the base constructor.
	/// </summary>
	internal class CreateLinkedMailboxExchangeOperation : TargetObjectExchangeOperation
	{
		private readonly string name;
		private readonly string userLogonName;
		private readonly string alias;
		private readonly ExchangeMailboxDatabase? storageDatabase;
		private readonly string mailboxDomain;
		private readonly IAdmObjectReference organizationalUnit;
		private readonly IAdmObjectReference addressBookPolicy;

		/// <summary>
		/// Initializes a new instance of CreateLinkedMailboxExchangeOperation class.
		/// </summary>
		/// <param name="targetObject">Target object on which operation is applied.</param>
		/// <param name="name">Linked mailbox name.</param>
		/// <param name="userLogonName">User logon name for the linked user account (local-part of the SMTP address).</param>
		/// <param name="mailboxDomain">Name of the mailbox domain where the linked mailbox will be allocated.</param>
		/// <param name="alias">Linked mailbox alias.</param>
		/// <param name="storageDatabasePath">Path to the Exchange database for the mailbox (optional).</param>
		/// <param name="organizationalUnit">Linked mailbox organizational unit (optional).</param>
		/// <param name="addressBookPolicy">Address book policy to apply to the newly created mailbox (optional).</param>
		public CreateLinkedMailboxExchangeOperation(
			IAdmObject targetObject,
			string name,
			string userLogonName,
			string mailboxDomain,
			string alias,
			IADs? storageDatabasePath,
			IAdmObjectReference? organizationalUnit,
			IAdmObjectReference? addressBookPolicy)
			: this(targetObject, name, userLogonName, mailboxDomain, alias, storageDatabasePath, organizationalUnit, addressBookPolicy,
				ExchangeConfigurationCache.Instance.ExchangeConfiguration)
		{
		}

		/// <summary>
		/// Initializes a new instance of CreateLinkedMailboxExchangeOperation class.
		/// </summary>
		/// <param name="targetObject">Target object on which operation is applied.</param>
		/// <param name="name">Linked mailbox name.</param>
		/// <param name="userLogonName">User logon name for the linked user account (local-part of the SMTP address).</param>
		/// <param name="mailboxDomain">Name of the mailbox domain where the linked mailbox will be allocated.</param>
		/// <param name="alias">Linked mailbox alias.</param>
		/// <param name="storageDatabasePath">Path to the Exchange database for the mailbox (optional).</param>
		/// <param name="organizationalUnit">Linked mailbox organizational unit (optional).</param>
		/// <param name="addressBookPolicy">Address book policy to apply to the newly created mailbox (optional).</param>
		/// <param name="exchangeConfiguration">An instance of ExchangeConfiguration.</param>
		public CreateLinkedMailboxExchangeOperation(
			IAdmObject targetObject,
			string name,
			string userLogonName,
			string mailboxDomain,
			string alias,
			IADs? storageDatabasePath,
			IAdmObjectReference? organizationalUnit,
			IAdmObjectReference? addressBookPolicy,
			ExchangeConfiguration exchangeConfiguration)
			: base(targetObject, GetRecipientInfoProvider(mailboxDomain))
		{
			ExceptionHelper.ThrowIfNull(name, "name");
			ExceptionHelper.ThrowIfNull(userLogonName, "userLogonName");
			ExceptionHelper.ThrowIfNull(mailboxDomain, "mailboxDomain");

			this.mailboxDomain = mailboxDomain;
			this.name = name;
			this.userLogonName = userLogonName;

			// An empty or null alias is not validated and leaves the field null, so Alias returns
			// null in that case.
			if (!string.IsNullOrEmpty(alias))
			{
				AliasValidator.ValidateAlias(alias);
				this.alias = alias;
			}

			if (addressBookPolicy != null)
			{
				this.addressBookPolicy = addressBookPolicy;
			}

			if (organizationalUnit is not null)
			{
				this.organizationalUnit = organizationalUnit;
			}

			// The database is resolved here, at construction, so an unknown path fails before the
			// operation runs. A reference whose ADsPath is empty is rejected rather than treated
			// as "no database".
			if (storageDatabasePath is not null)
			{
				ExceptionHelper.ThrowIfNullOrEmpty(storageDatabasePath.ADsPath, "storageDatabasePath");

				storageDatabase = exchangeConfiguration.Queries.GetDatabase(new AdsPath(storageDatabasePath.ADsPath));
			}
		}

		/// <summary>
		/// Provides name for the mailbox recipient.
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
		}

		/// <summary>
		/// Provides user logon name for the mailbox.
		/// </summary>
		public string UserLogonName
		{
			get
			{
				return userLogonName;
			}
		}

		/// <summary>
		/// Provides alias for the mailbox recipient.
		/// </summary>
		public string? Alias
		{
			get
			{
				return alias;
			}
		}

		/// <summary>
		/// Gets mailbox domain where the linked mailbox will be allocated.
		/// </summary>
		public string MailboxDomain
		{
			get
			{
				return mailboxDomain;
			}
		}

		/// <summary>
		/// Provides Exchange database for the mailbox.
		/// </summary>
		public ExchangeMailboxDatabase? StorageDatabase
		{
			get
			{
				return storageDatabase;
			}
		}

		/// <summary>
		/// Provides organizational unit for the linked mailbox.
		/// </summary>
		public IAdmObjectReference? OrganizationalUnit
		{
			get
			{
				return organizationalUnit;
			}
		}

		/// <summary>
		/// Gets the address book policy to set on the created mailbox.
		/// </summary>
		public IAdmObjectReference? AddressBookPolicy
		{
			get
			{
				return addressBookPolicy;
			}
		}

		/// <summary>
		/// Builds the provider the base class calls to vet the target. The checks run in order:
		/// disabled account, existing mailbox or mail-enabled recipient, mailbox domain operating
		/// with Exchange, different forest, allowed forest. The first failure ends the call.
		/// </summary>
		private static Func<IAdmObject, ExchangeRecipientInfo> GetRecipientInfoProvider(string mailboxDomain)
		{
			ExceptionHelper.ThrowIfNull(mailboxDomain, "mailboxDomain");

			return (IAdmObject obj) =>
			  {
				  if (((IADsUser)obj).AccountDisabled)
				  {
					  throw new DirectoryComException(Strings.ErrorCantMailboxEnableDisabledUser, (int)ComHresult.FromWin32(0x00002035));
				  }

				  // A null result means the user is not yet an Exchange recipient, which is the
				  // expected case for a new linked mailbox, so the mailbox check is skipped.
				  ExchangeRecipientInfo? recipientInfo = ((IExchangeRecipient)obj).GetRecipientInfo(GetExchangeRecipientInfoOptions.ThrowException);
				  if (recipientInfo is not null)
				  {
					  ThrowIfRecipientHasMailboxOrMailEnabled(recipientInfo);
				  }

				  // The organization comes from the mailbox domain, not from the user's domain,
				  // because the mailbox is created in the mailbox domain's forest.
				  OnPremiseExchangeOrganization organization = GetExchangeOrganization(mailboxDomain);

				  ThrowIfUserAndLinkedMailboxDomainInSameForest(obj, mailboxDomain);
				  ThrowIfLinkedMailboxCanNotBeCreatedInSpecifiedDomain(obj, mailboxDomain);

				  // The returned info has recipient type None and no Exchange version, because the
				  // user has no mailbox yet.
				  return new ExchangeRecipientInfo(ExchangeRecipientType.None, ADM_EXCHANGE_VERSION.ADM_EXCHANGE_VERSION_NOT_SET, organization, null);
			  };
		}

		/// <summary>
		/// Throws if the domain is not managed or not operating, or if no on-premises Exchange
		/// organization is known for its forest.
		/// </summary>
		private static OnPremiseExchangeOrganization GetExchangeOrganization(string domainName)
		{
			ManagedDomain? managedDomain;
			if (!ManagedDomainServices.TryGetManagedDomain(domainName, out managedDomain) ||
				!managedDomain.Status.IsOperating)
			{
				string errorMessage = string.Format(
					CultureInfo.CurrentCulture,
					Strings.ErrorDomainIsNotOperationalTemplate,
					domainName);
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

		/// <summary>
		/// The same-domain comparison runs first. It catches the simplest case without a forest
		/// lookup, and both cases produce the same error.
		/// </summary>
		private static void ThrowIfUserAndLinkedMailboxDomainInSameForest(IAdmObject user, string linkedMailboxDomain)
		{
			string userDomain = Transform.ExtractDomainNameFromDN(user.ObjectInfo.DN);
			if (string.Compare(userDomain, linkedMailboxDomain, StringComparison.OrdinalIgnoreCase) == 0)
			{
				string userName = ObjectNameHelper.GetObjectNameForErrorMessage(user.ObjectInfo.Path);
				string errorMessage = string.Format(
					CultureInfo.CurrentCulture,
					Strings.ErrorUserAndLinkedMailboxDomainInSameForestTemplate,
					userName,
					linkedMailboxDomain);
				int hr = ComHresult.FromWin32(0x00002035);
				throw new DirectoryComException(errorMessage, hr);
			}

			string userForest = ManagedDomainServices.GetManagedDomain(userDomain).ForestName;
			string linkedMailboxForest = ManagedDomainServices.GetManagedDomain(linkedMailboxDomain).ForestName;

			if (string.Compare(userForest, linkedMailboxForest, StringComparison.OrdinalIgnoreCase) == 0)
			{
				string userName = ObjectNameHelper.GetObjectNameForErrorMessage(user.ObjectInfo.Path);
				string errorMessage = string.Format(
					CultureInfo.CurrentCulture,
					Strings.ErrorUserAndLinkedMailboxDomainInSameForestTemplate,
					userName,
					linkedMailboxDomain);
				int hr = ComHresult.FromWin32(0x00002035);
				throw new DirectoryComException(errorMessage, hr);
			}
		}

		/// <summary>
		/// Only users from on-premises (ADSI) domains can be master accounts. The mailbox forest
		/// must be one of the forests that the user's domain allows for linked mailboxes, or the
		/// call throws.
		/// </summary>
		private static void ThrowIfLinkedMailboxCanNotBeCreatedInSpecifiedDomain(IAdmObject user, string linkedMailboxDomain)
		{
			string userDomain = Transform.ExtractDomainNameFromDN(user.ObjectInfo.DN);
			ManagedDomain userManagedDomain = ManagedDomainServices.GetManagedDomain(userDomain);
			if (userManagedDomain.DirectoryType != DirectoryType.OnPremise)
			{
				throw CreateCanNotCreateLinkedMailboxException(userDomain, linkedMailboxDomain);
			}

			OnPremiseManagedDomain adsiManagedDomain = (OnPremiseManagedDomain)userManagedDomain;
			string linkedMailboxForest = ManagedDomainServices.GetManagedDomain(linkedMailboxDomain).ForestName;
			foreach (OnPremiseManagedForest forest in OnPremiseExchangeOperations.GetForestsPossibleForLinkedMailboxes(adsiManagedDomain))
			{
				if (string.Equals(forest.Name, linkedMailboxForest, StringComparison.OrdinalIgnoreCase))
				{
					return;
				}
			}

			throw CreateCanNotCreateLinkedMailboxException(userDomain, linkedMailboxDomain);
		}

		private static DirectoryComException CreateCanNotCreateLinkedMailboxException(string masterAccountDomain, string linkedMailboxDomain)
		{
			string errorMessage = string.Format(
				CultureInfo.CurrentCulture,
				Strings.ErrorLinkedMailboxCanNotBeCreatedInSpecifiedDomainTemplate,
				masterAccountDomain,
				linkedMailboxDomain);
			int hr = ComHresult.FromWin32(0x00002035);
			return new DirectoryComException(errorMessage, hr);
		}
	}
}
