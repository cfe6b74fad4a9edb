/*
 * Checks that a user can be given a mailbox in an on-premises Exchange organization and records
 * the alias and the optional database for the new mailbox. The base class gets the recipient-info
 * delegate from GetRecipientInfoProvider, and the constructor then checks the target in order:
 * directory type, account state, existing mail settings and Exchange location.
 */
using System;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
	internal class CreateMailboxOperation : TargetObjectExchangeOperation
	{
		private readonly string alias;
		private readonly ExchangeMailboxDatabase? storageDatabase;

		/// <summary>
		/// Initializes a new instance of CreateMailboxOperation class.
		/// </summary>
		/// <param name="targetObject">Target object on which operation is applied.</param>
		/// <param name="alias">Mailbox alias.</param>
		/// <param name="storageDatabasePath">Path to the Exchange database for the mailbox (optional).</param>
		public CreateMailboxOperation(IAdmObject targetObject, string alias, string storageDatabasePath)
			: base(targetObject, GetRecipientInfoProvider())
		{
			// Objects from an Azure AD domain are rejected first, before the user is cast or
			// checked for a mailbox.
			ThrowIfObjectFromAzureADDomain(TargetObject);

			// A disabled account cannot be mailbox-enabled, so this throws a directory error.
			if (((IADsUser)PureRecipient).AccountDisabled)
			{
				throw new DirectoryComException(Strings.ErrorCantMailboxEnableDisabledUser, ComHresult.FromWin32(0x00002035));
			}

			// A user that already has a mailbox or is already mail-enabled is refused. The
			// organization must also be on-premises.
			ThrowIfRecipientHasMailboxOrMailEnabled(RecipientInfo);
			ThrowIfOrganizationIsExchangeOnline(RecipientInfo.Organization);

			AliasValidator.ValidateAlias(alias);
			ExceptionHelper.ThrowIfNullOrEmpty(alias, "alias");
			this.alias = alias;

			// With an empty path, StorageDatabase stays null and ToString shows the
			// automatic-selection text in place of a database name.
			if (!string.IsNullOrEmpty(storageDatabasePath))
			{
				ExchangeConfiguration exchangeConfiguration = ExchangeConfigurationCache.Instance.ExchangeConfiguration;
				this.storageDatabase = exchangeConfiguration.Queries.GetDatabase(new AdsPath(storageDatabasePath));
				// The database must belong to the same Exchange organization as the recipient.
				// Organizations are compared by object GUID, and the error names both the database
				// and the user.
				if (RecipientInfo.Organization.ObjectGuid != storageDatabase.Organization.ObjectGuid)
				{
					throw new DirectoryComException(string.Format(
						System.Globalization.CultureInfo.CurrentCulture,
						Strings.ErrorMailboxStoreInDifferentForestTemplate,
						storageDatabase.Name,
						ObjectNameHelper.GetObjectNameForErrorMessage(targetObject.ObjectInfo.Path)),
						ComHresult.FromWin32(0x00002035));
				}
			}
		}

		/// <summary>
		/// Provides generic name for this operation.
		/// </summary>
		public override string ToString()
		{
			return string.Format(
				System.Globalization.CultureInfo.CurrentCulture,
				ActionNameTemplates.ExchangeCreateMailboxTargetObjectDefinedCapitalized,
				BuildTargetObjectDisplayName(),
				this.alias,
				storageDatabase?.Name ?? Strings.ExchangeMailboxSelectionTypeAuto);
		}

		/// <summary>
		/// Provides alias for the mailbox recipient.
		/// </summary>
		public string Alias
		{
			get
			{
				return alias;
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

		private static Func<IAdmObject, ExchangeRecipientInfo> GetRecipientInfoProvider()
		{
			return (IAdmObject obj) =>
			{
				try
				{
					return ((IExchangeRecipient)obj).GetRecipientInfo(GetExchangeRecipientInfoOptions.ThrowException);
				}
				catch (NotReadyException)
				{
					// Only NotReadyException is turned into a COM error about on-premises mailbox
					// creation; any other exception from GetRecipientInfo propagates as it is.
					throw new System.Runtime.InteropServices.COMException(AdsiStrings.ErrorCannotCreateOnPremisesMailbox, (int)ComHresult.FromWin32(0x00002035));
				}
			};
		}
	}
}
