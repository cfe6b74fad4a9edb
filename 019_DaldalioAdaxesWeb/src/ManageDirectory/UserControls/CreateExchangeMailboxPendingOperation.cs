/*
 * Creates Exchange mailboxes for a batch of directory objects and spreads them over a set of
 * allowed mailbox databases. Execute binds each allowed database GUID, drops any that fail with a
 * COM error, and only then calls the base Execute. ExecuteOperation handles one target at a time.
 * It shares nextMailboxStorageIndex across calls: the value -1 makes the first target choose a
 * starting database by the selection type, and each success moves the index on. After a mailbox is
 * created, its mailNickname, mail and homeMDB are read back and stored as extra info on the
 * operation.
 */
using Daldalio.Adaxes.Adsi.Exceptions;
namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Web;

	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Web.Common;
	using Daldalio.Adaxes.Web.Resources;
	using Daldalio.Adaxes.Web.Utils;
	using Daldalio.Adaxes.Interop;
	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Interop.Adsi.Cache;
	using Daldalio.Adaxes.Interop.Adsi.Exchange;
	using Daldalio.Adaxes.Interop.Adsi.Management;
	using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

	public class CreateExchangeMailboxPendingOperation: MultipleObjectsPendingOperation
	{		
		public CreateExchangeMailboxPendingOperation(PendingOperationStatus status, IList targetObjects,
			IHttpContext context, string alias, IList<Guid> allowedMailboxStorageGuids, 
			MailboxStoragePropertyPatternItemInfo propertyPatternItemInfo, 
			ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM selectStorageType)
			: base(targetObjects, context, status)
		{
			// Only the GUID list is checked for null. propertyPatternItemInfo may be null, and the
			// round-robin helpers treat null as "no server-side selection".
			if (allowedMailboxStorageGuids == null)
				throw new ArgumentNullException("allowedMailboxStorageGuids");

			this.alias = alias;
			this.allowedMailboxStorageGuids = allowedMailboxStorageGuids;
			this.propertyPatternItemInfo = propertyPatternItemInfo;
			this.selectStorageType = selectStorageType;
		}

		protected override void Execute()
		{
			// Bind to storages.
			allowedMailboxStorages = new List<ExchangeStorageDatabase>(allowedMailboxStorageGuids.Count);
			// The list is sized to the GUID count but can end up shorter, because databases that
			// fail to bind are left out.
			foreach (Guid mailboxStorageGuid in allowedMailboxStorageGuids)
			{
				try
				{
					// Build path of the storage.
					AdsPath mailboxStorageAdsPath = new AdsPath("Adaxes:", null, mailboxStorageGuid);

					// Get storage
					IAdmExchangeStorageDatabase mailboxStorage = AdmObjectFactory.GetObject<IAdmExchangeStorageDatabase>(
						mailboxStorageAdsPath.ToString(), Context, DefaultAuthenticationFlags);

					// Create wrapper.
					ExchangeStorageDatabase wrapper = new ExchangeStorageDatabase(mailboxStorage, null);

					// Add to early allocated collection.
					allowedMailboxStorages.Add(wrapper);
				}
				catch (System.Runtime.InteropServices.COMException)
				{
					// Skip unreachable storages.
				}
			}

			// Execute returns here without calling the base Execute, so no target is processed and
			// the failure is reported only through Exception.
			if (allowedMailboxStorages.Count == 0)
			{
				// The Win32 code is turned into an HRESULT so the exception carries a COM-style
				// error code.
				const int ErrorDsNoSuchObject = 8240;
				Exception = new DirectoryComException(Strings.ErrorSelectedMailboxStoreUnavailable,
					ComHresult.FromWin32(ErrorDsNoSuchObject));
				return;
			}

			// Resetting to -1 makes the first ExecuteOperation call choose the starting database
			// by the selection type.
			nextMailboxStorageIndex = -1;
			base.Execute();
		}

		protected override OperationResult ExecuteOperation(OperationInfo operationInfo)
		{
			if (operationInfo == null)
				throw new ArgumentNullException("operationInfo");

			// The cast assumes every target in the list is a DirectoryObjectInfo.
			DirectoryObjectInfo directoryObjectInfo = (DirectoryObjectInfo) operationInfo.TargetObject;
			IAdmTop targetObject = AdmObjectFactory.GetObject<IAdmTop>(directoryObjectInfo.Path, Context,
				DefaultAuthenticationFlags);

			// Initialize round-robin or least number selection.
			if (nextMailboxStorageIndex == -1)
			{
				// With one database the strategy does not matter, and no server query is made.
				if (allowedMailboxStorages.Count == 1)
				{
					nextMailboxStorageIndex = 0;
				}
				else if (selectStorageType == ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM.ADM_MAILBOXSTORAGESELECTIONTYPE_ROUNDROBIN)
				{
					// The starting point comes from the server's round-robin state, so consecutive
					// batches do not all begin at the first database.
					nextMailboxStorageIndex = GetInitialRoundRobinMailboxStoreIndex(targetObject);
				}
				else if (selectStorageType == ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM.ADM_MAILBOXSTORAGESELECTIONTYPE_LEASTMAILBOXNUMBER)
				{
					// Only mailbox counts already loaded in the wrappers are compared; the server
					// is not asked.
					nextMailboxStorageIndex = GetLeastNumberMailboxStoreIndex();
				}
				else // ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM.ADM_MAILBOXSTORAGESELECTIONTYPE_FIRSTAVAILABLE
				{
					// Any other selection type is treated as first available and always uses index
					// 0.
					nextMailboxStorageIndex = 0;
				}
			}

			// Validate selection.
			if ((nextMailboxStorageIndex < 0) || (nextMailboxStorageIndex >= allowedMailboxStorages.Count))
			{
				// This is a guard: with three databases, an index of 3 falls back to 0 instead of
				// throwing.
				nextMailboxStorageIndex = 0;
			}

			// Select mailbox store.
			ExchangeStorageDatabase targetStorage = allowedMailboxStorages[nextMailboxStorageIndex];
			// This local receives the alias reported by CreateMailbox. The field with the same
			// name holds the requested alias, which is why the call below writes this.alias.
			string alias;
			
			// Create mailbox
			OperationResult result = AdsiHelper.CreateMailbox((IAdmExchangeMailboxOps) targetObject, this.alias,
				targetStorage.Path, out alias);

			// On failure the index is not advanced, so the next target is tried on the same
			// database.
			if (result.ResultType != OperationResultType.Success)
				return result;

			// Generate next mailbox store selection index.
			GenerateNextMailboxStorageIndex(targetObject, targetStorage);

			// Add changes to extra info
			string defaultAlias = null;
			string email = null;
			string homeMDB = null;

			// Read-back failures are swallowed. The mailbox already exists, so the missing values
			// stay null and fallbacks apply below.
			try
			{
				// Query mailbox.
				string[] mailboxProperties = { "mailNickname", "mail", "homeMDB" };

				((IADs) targetObject).GetInfoEx(mailboxProperties, 0);
				// This is the same COM object cast to IADsPropertyList, which reads from the cache
				// that GetInfoEx filled.
				IADsPropertyList mailbox = (IADsPropertyList) targetObject;

				// Get homeMDB.
				homeMDB = AdsiHelper.GetSinglePropertyValue<string>(mailbox, "homeMDB");

				// Get mailNickname.
				defaultAlias = AdsiHelper.GetSinglePropertyValue<string>(mailbox, "mailNickname");

				// Get mail.
				email = AdsiHelper.GetSinglePropertyValue<string>(mailbox, "mail");
			}
			catch (System.Runtime.InteropServices.COMException)
			{
			}

			// If mailNickname could not be read, the alias requested from the form is reported
			// instead.
			if (defaultAlias == null)
				defaultAlias = this.alias;

			// Reports the database the mailbox actually landed in, which may differ from the one
			// that was requested.
			string usedMailboxStoreDisplayName = BuildUsedMailboxDatabaseDisplayName(homeMDB, targetStorage);

			// Get bound home mailbox store.
			operationInfo.SetExtraInfo("homeMDB", usedMailboxStoreDisplayName);
			operationInfo.SetExtraInfo("mailNickname", defaultAlias);
			// mail may be null if the read-back failed or the attribute is not set yet.
			operationInfo.SetExtraInfo("mail", email);

			return result;
		}

		/// <summary>
		/// Linear scan for the smallest MailboxCount. The strict comparison keeps the earliest
		/// index on ties, so counts [5, 2, 2] give index 1. An empty list gives 0.
		/// </summary>
		private int GetLeastNumberMailboxStoreIndex()
		{
			int? leastNumber = null;
			int storeIndex = 0;

			for (int i = 0; i < allowedMailboxStorages.Count; i++)
			{
				if (!leastNumber.HasValue || (leastNumber.Value > allowedMailboxStorages[i].MailboxCount))
				{
					leastNumber = allowedMailboxStorages[i].MailboxCount;
					storeIndex = i;
				}
			}

			return storeIndex;
		}

		/// <summary>
		/// Asks the server's Exchange queries for the next database under the property pattern's
		/// rules, then maps that database's GUID to a local index. Any failure, or a database that
		/// is not in the bound list, gives 0.
		/// </summary>
		private int GetInitialRoundRobinMailboxStoreIndex(IAdmTop targetObject)
		{
			// Optimization.
			if ((allowedMailboxStorages.Count == 1) || (propertyPatternItemInfo == null))
				return 0;

			Guid databaseGuid;

			// Get round-robin next database.
			try
			{
				// Get Exchange queries object.
				IAdmExchangeQueries exchangeQueries = GetExchangeQueries();
				// Without a reachable service there is no shared round-robin state, so the first
				// database is used.
				if (exchangeQueries == null)
					return 0;

				// Get next storage.
				IAdmExchangeStorageDatabase nextStorage =
					exchangeQueries.GetNextMailboxStorageDatabase(
					propertyPatternItemInfo.MailboxStorageSelectionType,
					propertyPatternItemInfo.AllowedMailboxStorageDatabases,
					targetObject);

				// Get guid of next storage.
				Guid? nextStorageGuid = AdsiHelper.GetObjectGuid(nextStorage);
				// A database without a readable GUID cannot be matched locally.
				if (!nextStorageGuid.HasValue)
					return 0;
				databaseGuid = nextStorageGuid.Value;
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				// Ignore all errors - select first available.
				return 0;
			}

			// The GUID is matched against the bound wrappers, not against the original GUID list,
			// because unreachable databases were dropped and indexes shifted.
			for (int i = 0; i < allowedMailboxStorages.Count; i++)
			{
				if (allowedMailboxStorages[i].ObjectGuid == databaseGuid)
				{
					return i;
				}
			}

			// Not found - return first available.
			return 0;
		}

		/// <summary>
		/// First tells the server which database was used, so its shared selection state moves on.
		/// This happens only when the pattern's selection type equals the one in use here. The
		/// local index is then advanced: round-robin wraps around, for example with 3 databases 2
		/// becomes 3 and then 0. Least-count adds one to the used database and rescans, so counts
		/// [1, 1] become [2, 1] and the next index is 1.
		/// </summary>
		private void GenerateNextMailboxStorageIndex(IAdmTop targetObject, ExchangeStorageDatabase previousStorage)
		{
			// Get next index from round-robin queries.
			if (propertyPatternItemInfo != null)
			{
				try
				{
					// Server notification failures are ignored, so only the local index decides
					// the next database within this batch.
					if (propertyPatternItemInfo.MailboxStorageSelectionType == selectStorageType)
					{
						// Get Exchange queries object.
						IAdmExchangeQueries exchangeQueries = GetExchangeQueries();
						if (exchangeQueries != null)
						{
							exchangeQueries.NotifyMailBoxStorageDataBaseIsUsed(
								propertyPatternItemInfo.MailboxStorageSelectionType,
								propertyPatternItemInfo.AllowedMailboxStorageDatabases,
								targetObject,
								previousStorage.AdmObject);
						}
					}
				}
				catch (System.Runtime.InteropServices.COMException)
				{
					// Ignore all errors 
				}
			}

			// Generate next store. Step-by-step.
			if (selectStorageType == ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM.ADM_MAILBOXSTORAGESELECTIONTYPE_ROUNDROBIN)
			{
				this.nextMailboxStorageIndex++;
				if (nextMailboxStorageIndex >= allowedMailboxStorages.Count)
				{
					nextMailboxStorageIndex = 0;
					return;
				}
			}
			else if (selectStorageType == ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM.ADM_MAILBOXSTORAGESELECTIONTYPE_LEASTMAILBOXNUMBER)
			{
				// The local count is increased by hand because the wrapper's count is not
				// refreshed after creation.
				previousStorage.MailboxCount += 1;
				nextMailboxStorageIndex = GetLeastNumberMailboxStoreIndex();
			}

			// If FirstAvailable first store is allways selected.
		}

		/// <summary>
		/// Every exception is turned into null, and callers fall back to the first database or skip
		/// the notification.
		/// </summary>
		private IAdmExchangeQueries GetExchangeQueries()
		{
			try
			{
				// Get current service.
				IAdmService2 service = (IAdmService2) AdaxesServiceFactory.Instance.GetNearestService(Context);

				// Get Exchange queries object.
				return service.GetExchangeQueries();
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Returns the selected database's full display name when homeMDB is empty, when homeMDB
		/// matches the selected path's DN (compared ignoring case), or when parsing fails.
		/// Otherwise it returns the name taken from the actual homeMDB DN.
		/// </summary>
		private static string BuildUsedMailboxDatabaseDisplayName(string actualDatabaseDN, ExchangeStorageDatabase selectedStorage)
		{
			if (String.IsNullOrEmpty(actualDatabaseDN))
				return selectedStorage.FullDisplayName;

			try
			{
				AdsPath selectedDatabase = new AdsPath(selectedStorage.Path);
				if (StringComparer.OrdinalIgnoreCase.Equals(selectedDatabase.DN, actualDatabaseDN))
					return selectedStorage.FullDisplayName;

				return AdsiHelper.ExtractObjectName(new Daldalio.Adaxes.Ldap.DN(actualDatabaseDN));
			}
			catch (Exception)
			{
				return selectedStorage.FullDisplayName;
			}
		}

		private const ADS_AUTHENTICATION_ENUM DefaultAuthenticationFlags = 0;
		private string alias;
		private IList<Guid> allowedMailboxStorageGuids;
		/// <summary>
		/// This list can be shorter than allowedMailboxStorageGuids. All indexes refer to this
		/// list.
		/// </summary>
		private List<ExchangeStorageDatabase> allowedMailboxStorages;
		private ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM selectStorageType;
		private MailboxStoragePropertyPatternItemInfo propertyPatternItemInfo;
		/// <summary>
		/// The value -1 means no database has been chosen yet. Otherwise it is an index into
		/// allowedMailboxStorages.
		/// </summary>
		private int nextMailboxStorageIndex;
	}
}
