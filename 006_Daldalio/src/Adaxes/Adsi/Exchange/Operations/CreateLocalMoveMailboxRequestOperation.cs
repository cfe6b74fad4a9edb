/*
 * Checks and records the settings for a move request that moves a user's primary mailbox, archive
 * mailbox, or both to other databases in the same on-premises Exchange organization. The
 * constructor resolves each target path through the cached Exchange configuration. It rejects a
 * target that is the mailbox's current database or that belongs to a different organization, and
 * it requires at least one target. The item limits are stored as passed and exposed with the
 * targets through read-only properties.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;


namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
	internal class CreateLocalMoveMailboxRequestOperation : MailboxOperation
	{
		readonly ExchangeMailboxDatabase primaryMailboxTargetDatabase;
		readonly ExchangeMailboxDatabase archiveMailboxTargetDatabase;
		readonly int badItemLimit;
		readonly int largeItemLimit;

		public CreateLocalMoveMailboxRequestOperation(IAdmObject targetObject, string primaryMailboxTargetDatabasePath,
			string archiveMailboxTargetDatabasePath, int badItemLimit, int largeItemLimit)
			: base(targetObject)
		{
			// A local move is only possible within on-premises Exchange, so a recipient in
			// Exchange Online fails before any database is resolved.
			ThrowIfOrganizationIsExchangeOnline(RecipientInfo.Organization);
			ExchangeConfiguration exchangeConfiguration = ExchangeConfigurationCache.Instance.ExchangeConfiguration;

			if (!string.IsNullOrEmpty(primaryMailboxTargetDatabasePath))
			{
				primaryMailboxTargetDatabase = exchangeConfiguration.Queries.GetDatabase(new AdsPath(primaryMailboxTargetDatabasePath));
				// Moving to the database that already holds the primary mailbox is refused.
				if (primaryMailboxTargetDatabase.DN.Equals(MailboxDatabase.DN))
				{
					throw new DirectoryComException(string.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorMailboxInDatabaseTemplate, primaryMailboxTargetDatabase.Name), ComHresult.FromWin32(0x00002035));
				}

				// Organizations are compared by object GUID, so a database of another Exchange
				// organization is refused even when its path resolves.
				if (RecipientInfo.Organization.ObjectGuid != primaryMailboxTargetDatabase.Organization.ObjectGuid)
				{
					throw new DirectoryComException(AdsiStrings.ErrorMailboxDBInaccessible, ComHresult.FromWin32(0x00002035));
				}
			}

			if (!string.IsNullOrEmpty(archiveMailboxTargetDatabasePath))
			{
				// The archive target is resolved only when the recipient has an archive; a missing
				// archive database means there is no archive mailbox.
				ExchangeMailboxDatabase? archiveMailboxDatabase = ((IExchangeRecipient)PureRecipient).GetArchiveMailboxDatabase();
				if (archiveMailboxDatabase != null)
				{
					archiveMailboxTargetDatabase = exchangeConfiguration.Queries.GetDatabase(new AdsPath(archiveMailboxTargetDatabasePath));

					if (archiveMailboxTargetDatabase.DN.Equals(archiveMailboxDatabase.DN))
					{
						throw new DirectoryComException(string.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorMailboxArchiveInDatabaseTemplate, archiveMailboxTargetDatabase.Name),
							ComHresult.FromWin32(0x00002035));
					}

					if (RecipientInfo.Organization.ObjectGuid != archiveMailboxTargetDatabase.Organization.ObjectGuid)
					{
						throw new DirectoryComException(AdsiStrings.ErrorMailboxDBInaccessible, ComHresult.FromWin32(0x00002035));
					}
				}
				else if (primaryMailboxTargetDatabase == null)
				{
					// This fires only when an archive target was asked for, there is no archive,
					// and no primary target was given. With a primary target, the archive path is
					// ignored and the move goes ahead for the primary mailbox alone.
					throw new DirectoryComException(AdsiStrings.ErrorUserDoesNotHaveArchiveMailbox, ComHresult.FromWin32(0x00002035));
				}
			}

			// For example, if both paths are empty, neither field is set and the request has
			// nothing to move.
			if (primaryMailboxTargetDatabase == null && archiveMailboxTargetDatabase == null)
			{
				throw new ArgumentException(AdsiStrings.ErrorNoPrimaryArchiveTargetDatabase);
			}

			// The limits are not range-checked here and are passed on unchanged.
			this.badItemLimit = badItemLimit;
			this.largeItemLimit = largeItemLimit;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.ExchangeMoveMailboxPresentCapitalizedTemplate, BuildTargetObjectDisplayName());
		}

		/// <summary>
		/// Provides the Exchange mailbox database to move user's primary mailbox to.
		/// </summary>
		public ExchangeMailboxDatabase? PrimaryMailboxTargetDatabase
		{
			get
			{
				return primaryMailboxTargetDatabase;
			}
		}

		/// <summary>
		/// Provides the Exchange mailbox database to move user's archive mailbox to.
		/// </summary>
		public ExchangeMailboxDatabase? ArchiveMailboxTargetDatabase
		{
			get
			{
				return archiveMailboxTargetDatabase;
			}
		}

		/// <summary>
		/// Gets bad items limit for moving user's mailbox.
		/// </summary>
		public int BadItemLimit
		{
			get
			{
				return badItemLimit;
			}
		}

		/// <summary>
		/// Gets large items limit for moving user's mailbox.
		/// </summary>
		public int LargeItemLimit
		{
			get
			{
				return largeItemLimit;
			}
		}
	}
}
