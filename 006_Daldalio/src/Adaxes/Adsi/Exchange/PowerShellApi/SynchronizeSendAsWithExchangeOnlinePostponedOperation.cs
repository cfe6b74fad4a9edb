/*
 * Postponed operation that waits until an object's recipient reaches Exchange Online and then
 * synchronizes its Send-As permissions. CalculateExecutionTime turns the helper's status into a
 * schedule: no time for NotReplicated, now for Replicated, and five minutes from now while
 * waiting. Execute checks the status again at run time and synchronizes only when the recipient is
 * Replicated.
 */
using System;
using System.Diagnostics;

using Daldalio.Adaxes.Adsi.PostponedOperations;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	public class SynchronizeSendAsWithExchangeOnlinePostponedOperation :
		PostponedOperation
	{
		private static readonly TimeSpan nextExecutionInterval = TimeSpan.FromMinutes(5);

		protected override DateTime? CalculateExecutionTime(IAdmObject admObject)
		{
			if (admObject == null)
			{
				throw new ArgumentNullException(nameof(admObject));
			}

			ExchangeOnlineRecipientSyncStatus recipientSyncStatus =
				SyncSendAsHelper.GetExchangeOnlineRecipientSyncStatus(admObject);

			switch (recipientSyncStatus)
			{
				case ExchangeOnlineRecipientSyncStatus.NotReplicated:
					return null;
				case ExchangeOnlineRecipientSyncStatus.Replicated:
					// Execution times here use local time (DateTime.Now), whereas the helper
					// compares against UTC.
					return DateTime.Now;
				default:
					// Any status other than the two above lands here. The assert documents that
					// only WaitingForReplication is expected.
					Debug.Assert(recipientSyncStatus == ExchangeOnlineRecipientSyncStatus.WaitingForReplication);
					return DateTime.Now.Add(nextExecutionInterval);
			}
		}

		protected override bool Execute(IAdmObject admObject)
		{
			if (admObject == null)
			{
				throw new ArgumentNullException(nameof(admObject));
			}

			try
			{
				if (SyncSendAsHelper.GetExchangeOnlineRecipientSyncStatus(admObject)
					== ExchangeOnlineRecipientSyncStatus.Replicated)
				{
					SyncSendAsHelper.SynchronizeSendAsToExchangeOnline(admObject);
					return true;
				}

				// Returned for any status other than Replicated, including NotReplicated.
				return false;
			}
			catch (Exception e)
			{
				// A failure is logged with the object's name and the exception, and the method
				// then returns true, the same result as after a successful synchronization.
				Logger.Log(
					1312,
					ObjectNameHelper.GetObjectNameForErrorMessage((IADs)admObject),
					new Daldalio.Adaxes.Utils.SystemLog.LogMessageOptions
					{
						Exception = e
					});
			}

			return true;
		}
	}
}
