/*
 * Decides whether a directory object's recipient has reached Exchange Online, and runs the Send-As
 * synchronization for it. The status check returns NotReplicated when no tenant is associated. It
 * re-stamps the Microsoft 365 properties when the stamped tenant differs or no Exchange object ID
 * is known. A known ID means Replicated. Otherwise, with directory synchronization enabled,
 * creation time and the last sync time decide between waiting and not replicated. The
 * synchronization method forwards the operation's log entries to the object even when the
 * operation throws.
 */
using System;

using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	internal class SyncSendAsHelper
	{
		public static ExchangeOnlineRecipientSyncStatus GetExchangeOnlineRecipientSyncStatus(
			IAdmObject admObj)
		{
			var recipientSyncWaitingTime = TimeSpan.FromMinutes(30);
			var userReplicationTimeout = TimeSpan.FromHours(12);

			var tenant = Microsoft365.M365TenantManager.Instance.GetAssociatedTenant(
				admObj);
			if (tenant == null)
			{
				return ExchangeOnlineRecipientSyncStatus.NotReplicated;
			}

			var stampingProperties = new Directory.Connectors.M365StampingProperties(
				admObj);
			// A stamp made for a different tenant, or one without an Exchange object ID, is
			// refreshed before it is trusted.
			if (stampingProperties.LastKnownAssociatedTenantId != tenant.Id ||
				stampingProperties.ExchangeObjectId == null)
			{
				new Directory.Connectors.OnPremise.ExchangeOnlinePropertiesStamper().StampProperties(
					admObj,
					tenant,
					StampExchangeOnlinePropertiesOptions.None);

				// Re-read after stamping, because the earlier instance still holds the values from
				// before the stamp.
				stampingProperties = new Directory.Connectors.M365StampingProperties(
					admObj);
			}

			if (stampingProperties.ExchangeObjectId != null)
			{
				return ExchangeOnlineRecipientSyncStatus.Replicated;
			}

			if (tenant.CompanyInfo.DirectorySynchronizationEnabled)
			{
				// If the user object was created after the last directory synchronization started, and less
				// than 12 hours passed since then, then directory synchronization might not include the user.
				// Otherwise, we assume that synchronization would have synchronized the object if the object
				// was supposed to be synchronized.

				var whenCreatedUtc = AdsiHelper.GetAttributeValue<DateTime?>(
					admObj, "whenCreated", null, false);
				// Without a creation time the object cannot be placed relative to the last sync,
				// so it is reported as not replicated.
				if (whenCreatedUtc == null)
				{
					return ExchangeOnlineRecipientSyncStatus.NotReplicated;
				}

				// For example, an object created at 10:00 after a sync that started at 09:00 is
				// reported as waiting until 22:00, and as not replicated after that.
				if (whenCreatedUtc.Value > tenant.CompanyInfo.LastDirSyncTime)
				{
					if (DateTime.UtcNow > whenCreatedUtc.Value.Add(userReplicationTimeout))
					{
						return ExchangeOnlineRecipientSyncStatus.NotReplicated;
					}
					else
					{
						return ExchangeOnlineRecipientSyncStatus.WaitingForReplication;
					}
				}
				else if (DateTime.UtcNow < tenant.CompanyInfo.LastDirSyncTime.Add(recipientSyncWaitingTime))
				{
					return ExchangeOnlineRecipientSyncStatus.WaitingForReplication;
				}
			}

			return ExchangeOnlineRecipientSyncStatus.NotReplicated;
		}

		public static void SynchronizeSendAsToExchangeOnline(IAdmObject admObj)
		{
			var operation = new Operations.SynchronizeSendAsToExchangeOnlineOperation(admObj);
			try
			{
				operation.Execute();
			}
			finally
			{
				// admObj must implement IExecutionEventAcceptor, or the cast throws inside the
				// finally block. Entries are forwarded before any exception from Execute continues
				// to the caller.
				var eventAcceptor = (IExecutionEventAcceptor)admObj;
				foreach (var e in operation.LogEntries)
				{
					eventAcceptor.NotifyExecutionEventOccur(e);
				}
			}
		}
	}
}
