/*
 * Fetches Exchange configuration objects (expansion servers, UM dial plans and several kinds of
 * mailbox policy) from the Adaxes service and turns them into web-layer model objects; it also
 * forwards a mailbox database usage notification. Each public getter passes a fixed
 * ExchangeConfigurationObjectType to GetExchangeConfigurationObjects. That method converts the
 * keys to ADS path strings, picks the matching client method and starts it asynchronously through
 * delegate BeginInvoke. The callback ends the call, maps the returned object references with
 * ToExchangeConfigurationObjects and completes a TaskCompletionSource. Callers therefore see the
 * results, or the service's exception, only through the returned task. The constructor stores the
 * injected services once, and every call shares them.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Common.Utils.Localization;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
	public class AdmExchangeQueriesWrapper : IAdmExchangeQueriesWrapper
	{
		/// <summary>
		/// Supplies both the Exchange queries object and the client whose methods are invoked
		/// asynchronously.
		/// </summary>
		private IAdaxesService adaxesService;
		/// <summary>
		/// Reads property values, names, DNs and GUIDs from the object references the service
		/// returns.
		/// </summary>
		private IAdsiConvert adsiConvert;
		private IResourceProvider resourceProvider;
		/// <summary>
		/// Receives the Begin and End trace lines written around each asynchronous call.
		/// </summary>
		private ILogger logger;

		#region Construct

		/// <summary>
		/// Every dependency is required; a null argument throws ArgumentNullException naming that
		/// parameter before any field is assigned.
		/// </summary>
		public AdmExchangeQueriesWrapper(IAdaxesService adaxesService, IAdsiConvert adsiConvert,	IResourceProvider resourceProvider, ILogger logger)
		{
			if (adaxesService == null)
			{
				throw new ArgumentNullException("adaxesService");
			}
			if (adsiConvert == null)
			{
				throw new ArgumentNullException("adsiConvert");
			}
			if (resourceProvider == null)
			{
				throw new ArgumentNullException("resourceProvider");
			}
			if (logger == null)
			{
				throw new ArgumentNullException("logger");
			}

			this.adaxesService = adaxesService;
			this.adsiConvert = adsiConvert;
			this.resourceProvider = resourceProvider;
			this.logger = logger;
		}

		#endregion

		#region IAdmExchangeQueriesWrapper members

		/// <summary>
		/// Each getter below only chooses the configuration type; all of the work, including the
		/// asynchronous call, happens in GetExchangeConfigurationObjects.
		/// </summary>
		public Task<ExchangeConfigurationObject[]> GetExpansionServers(DirectoryObjectKey[] objectKeys)
		{
			return GetExchangeConfigurationObjects(ExchangeConfigurationObjectType.ExpansionServer, objectKeys);
		}

		public Task<ExchangeConfigurationObject[]> GetExchangeUMDialPlans(DirectoryObjectKey[] objectKeys)
		{
			return GetExchangeConfigurationObjects(ExchangeConfigurationObjectType.UMDialPlan, objectKeys);
		}

		public Task<ExchangeConfigurationObject[]> GetManagedFolderMailboxPolicies(DirectoryObjectKey[] objectKeys)
		{
			return GetExchangeConfigurationObjects(ExchangeConfigurationObjectType.ManagedFolderMailboxPolicy, objectKeys);
		}

		public Task<ExchangeConfigurationObject[]> GetSharingPolicies(DirectoryObjectKey[] objectKeys)
		{
			return GetExchangeConfigurationObjects(ExchangeConfigurationObjectType.SharingPolicy, objectKeys);
		}

		public Task<ExchangeConfigurationObject[]> GetRoleAssignmentPolicies(DirectoryObjectKey[] objectKeys)
		{
			return GetExchangeConfigurationObjects(ExchangeConfigurationObjectType.RoleAssignmentPolicy, objectKeys);
		}

		public Task<ExchangeConfigurationObject[]> GetRetentionPolicies(DirectoryObjectKey[] objectKeys)
		{
			return GetExchangeConfigurationObjects(ExchangeConfigurationObjectType.RetentionPolicy, objectKeys);
		}	

		public Task<ExchangeConfigurationObject[]> GetAddressBookPolicies(DirectoryObjectKey[] objectKeys)
		{
			return GetExchangeConfigurationObjects(ExchangeConfigurationObjectType.AddressBookPolicy, objectKeys);
		}

		public Task<ExchangeConfigurationObject[]> GetOwaMailboxPolicies(DirectoryObjectKey[] objectKeys)
		{
			return GetExchangeConfigurationObjects(ExchangeConfigurationObjectType.OwaMailboxPolicy, objectKeys);
		}

		public Task<ExchangeConfigurationObject[]> GetMobileDevicesMailboxPolicies(DirectoryObjectKey[] objectKeys)
		{
			return GetExchangeConfigurationObjects(ExchangeConfigurationObjectType.MobileDeviceMailboxPolicy, objectKeys);
		}

		public Task<ExchangeConfigurationObject[]> GetActiveSyncMailboxPolicies(DirectoryObjectKey[] objectKeys)
		{
			return GetExchangeConfigurationObjects(ExchangeConfigurationObjectType.ActiveSyncMailboxPolicy, objectKeys);
		}

		/// <summary>
		/// Tells the service that a storage database was used for a target object under the given
		/// selection type. A null list of allowed databases stays null rather than becoming an
		/// empty array; otherwise each Guid becomes its default hyphenated string of 8-4-4-4-12 hex
		/// digits.
		/// </summary>
		public void NotifyMailBoxStorageDataBaseIsUsed(ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM selectionType, Guid[] allowedMailboxStorageDatabases, IAdmTopWrapper targetObjectWrapper, IAdmTopWrapper storageDatabaseWrapper)
		{
			string[] storageDatabaseIds = null;
			if (allowedMailboxStorageDatabases != null)
			{
				storageDatabaseIds = Array.ConvertAll(allowedMailboxStorageDatabases, item => item.ToString());
			}

			var targetObject = targetObjectWrapper.GetWrappedObject();
			// The storage database wrapper must wrap an IAdmExchangeStorageDatabase, or this cast
			// throws InvalidCastException.
			var storageDatabase = (IAdmExchangeStorageDatabase)storageDatabaseWrapper.GetWrappedObject();

			((IAdmExchangeQueries)adaxesService.GetExchangeQueries()).NotifyMailBoxStorageDataBaseIsUsed(selectionType, storageDatabaseIds, targetObject, storageDatabase);
		}
		#endregion

		/// <summary>
		/// Converts each key to its ADS path string, keeping order and length, so path i matches
		/// key i. An empty array gives an empty array, and the array itself must not be null.
		/// </summary>
		private string[] GetObjectPaths(DirectoryObjectKey[] objectKeys)
		{
			int objectCount = objectKeys.Length;
			string[] paths = new string[objectCount];
			for (int i = 0; i < objectCount; i++)
			{
				paths[i] = objectKeys[i].ToAdsPath().ToString();
			}

			return paths;
		}

		/// <summary>
		/// Maps the references one to one and in order; an entry is null when
		/// ToExchangeConfigurationObject has no case for the type.
		/// </summary>
		private ExchangeConfigurationObject[] ToExchangeConfigurationObjects(IAdmObjectReference[] objectReferences, ExchangeConfigurationObjectType type)
		{
			int objectCount = objectReferences.Length;
			var exchangeConfigObject = new ExchangeConfigurationObject[objectCount];

			for (int i = 0; i < objectCount; i++)
			{
				exchangeConfigObject[i] = ToExchangeConfigurationObject(objectReferences[i], type);
			}

			return exchangeConfigObject;
		}
		
		/// <summary>
		/// Creates the subclass that matches the type and fills its type-specific properties, then
		/// fills the four common properties. A type without a case returns null before any common
		/// property is read.
		/// </summary>
		private ExchangeConfigurationObject ToExchangeConfigurationObject(IAdmObjectReference objectReference, ExchangeConfigurationObjectType type)
		{
			ExchangeConfigurationObject configObject;

			switch (type)
			{
				case ExchangeConfigurationObjectType.ExpansionServer:
					// Version is taken from the serialNumber attribute.
					configObject = new ExpansionServer() { Version = adsiConvert.GetPropertyValue<string>(objectReference, "serialNumber") };
					break;
				case ExchangeConfigurationObjectType.UMDialPlan:
					configObject = new DialPlan()
					{
						Digits = adsiConvert.GetPropertyValue<int>(objectReference, "msExchUMNumberingPlanDigits"),
						PhoneContext = adsiConvert.GetPropertyValue<string>(objectReference, "msExchUMPhoneContext")
					};
					break;
				case ExchangeConfigurationObjectType.SharingPolicy:
					// DefaultPolicy comes from custom Boolean attribute 1 rather than from an
					// Exchange attribute.
					configObject = new SharingPolicy()
					{
						Domains = adsiConvert.GetPropertyValue<string>(objectReference, "msExchSharingPolicyDomains"),
						SharingEnabled = adsiConvert.GetPropertyValue<bool>(objectReference, "msExchSharingPolicyIsEnabled"),
						DefaultPolicy = adsiConvert.GetPropertyValue<bool>(objectReference, "adm-CustomAttributeBoolean1")
					};
					break;
				case ExchangeConfigurationObjectType.ActiveSyncMailboxPolicy:
					// NonProvisionableDeviceAllowed, DevicePasswordRequired and DefaultPolicy map
					// to custom Boolean attributes 3, 2 and 1 respectively.
					configObject = new ActiveSyncMailboxPolicy()
					{
						NonProvisionableDeviceAllowed = adsiConvert.GetPropertyValue<bool>(objectReference, "adm-CustomAttributeBoolean3"),
						DevicePasswordRequired = adsiConvert.GetPropertyValue<bool>(objectReference, "adm-CustomAttributeBoolean2"),
						DefaultPolicy = adsiConvert.GetPropertyValue<bool>(objectReference, "adm-CustomAttributeBoolean1")
					};
					break;
				case ExchangeConfigurationObjectType.UMMailboxPolicy:
					var configInfo = new UmMailboxPolicy();

					// The dial plan link is a DN; only the object name extracted from it is kept,
					// not the full DN.
					string mailboxPolicyDialPlanLink = adsiConvert.GetPropertyValue<string>(objectReference, "msExchUMMailboxPolicyDialPlanLink");
					configInfo.AssociatedDialPlan = adsiConvert.ExtractObjectName(new DN(mailboxPolicyDialPlanLink));

					configInfo.DialPlanType = adsiConvert.GetPropertyValue<int>(objectReference, "msExchUMDialPlanURIType");
					configInfo.ExtNumberDigits = adsiConvert.GetPropertyValue<int>(objectReference, "msExchUMNumberingPlanDigits");
					configInfo.MinPinLength = adsiConvert.GetPropertyValue<int>(objectReference, "msExchUMPinPolicyMinPasswordLength");
					configObject = configInfo;

					break;
				// These kinds carry only the common properties, so a plain base object is enough.
				case ExchangeConfigurationObjectType.ManagedFolderMailboxPolicy:
				case ExchangeConfigurationObjectType.OwaMailboxPolicy:
				case ExchangeConfigurationObjectType.MobileDeviceMailboxPolicy:
				case ExchangeConfigurationObjectType.RoleAssignmentPolicy:
				case ExchangeConfigurationObjectType.AddressBookPolicy:
				case ExchangeConfigurationObjectType.RetentionPolicy:
					configObject = new ExchangeConfigurationObject();
					break;

				default:
					return null;
			}

			// Common properties for every handled kind; Organization is read from a custom text
			// attribute, not from an Exchange attribute.
			configObject.Name = adsiConvert.GetExchangeConfigurationObjectName(objectReference, type);
			configObject.DN = adsiConvert.GetObjectDN(objectReference);
			configObject.Guid = adsiConvert.GetObjectGuid(objectReference);
			configObject.Organization = adsiConvert.GetPropertyValue<string>(objectReference, "adm-CustomAttributeText1");

			return configObject;
		}

		/// <summary>
		/// The TaskCompletionSource is created first so that both the early UM branch and the
		/// general path can complete it from their callbacks. Paths are computed synchronously, so
		/// a null key array throws here rather than faulting the task.
		/// </summary>
		private Task<ExchangeConfigurationObject[]> GetExchangeConfigurationObjects(ExchangeConfigurationObjectType type, DirectoryObjectKey[] objectKeys)
		{
			var taskCompletion = new TaskCompletionSource<ExchangeConfigurationObject[]>();
			string[] objectPaths = GetObjectPaths(objectKeys);
			var adaxesClient = adaxesService.As<IAdmWinService>().AdaxesClient;

			// Every other client method has the same shape, taking a string array and returning an
			// object, so one delegate variable and one BeginInvoke path serve all of them;
			// methodName only labels the trace lines.
			Func<string[], object> getExchConfigObjectsFn = null;
			string methodName = string.Empty;

			switch (type)
			{
				case ExchangeConfigurationObjectType.ExpansionServer:
					getExchConfigObjectsFn = adaxesClient.GetExpansionServers;
					methodName = "GetExpansionServers";
					break;
				case ExchangeConfigurationObjectType.UMDialPlan:
					getExchConfigObjectsFn = adaxesClient.GetUMDialPlans;
					methodName = "GetUMDialPlans";
					break;
				case ExchangeConfigurationObjectType.UMMailboxPolicy:
					// The UM mailbox policy method takes an extra Boolean, passed here as false,
					// so it cannot share the common delegate; it is started and returned from
					// inside this case.
					Func<string[], bool, object> getUMMailboxPoliciesFn = adaxesClient.GetUMMailboxPolicies;
					logger.Trace("Begin {0}", "GetUMMailboxPolicy");
					getUMMailboxPoliciesFn.BeginInvoke(objectPaths, false, ar =>
						{
							try
							{
								var objRefs = (IAdmObjectReference[])getUMMailboxPoliciesFn.EndInvoke(ar);
								logger.Trace("End {0} (Success)", "GetUMMailboxPolicy");
								taskCompletion.SetResult(ToExchangeConfigurationObjects(objRefs, ExchangeConfigurationObjectType.UMMailboxPolicy));
							}
							catch (Exception e)
							{
								logger.Trace("End {0} (Error: {1})", "GetUMMailboxPolicy", e.Message);
								taskCompletion.SetException(e);
							}
						}, null);
					return taskCompletion.Task;
				case ExchangeConfigurationObjectType.ManagedFolderMailboxPolicy:
					getExchConfigObjectsFn = adaxesClient.GetManagedFolderMailboxPolicies;
					methodName = "GetManagedFolderMailboxPolicies";
					break;
				case ExchangeConfigurationObjectType.SharingPolicy:
					getExchConfigObjectsFn = adaxesClient.GetSharingPolicies;
					methodName = "GetSharingPolicies";
					break;
				case ExchangeConfigurationObjectType.RoleAssignmentPolicy:
					getExchConfigObjectsFn = adaxesClient.GetRoleAssignmentPolicies;
					methodName = "GetRoleAssignmentPolicies";
					break;
				case ExchangeConfigurationObjectType.RetentionPolicy:
					getExchConfigObjectsFn = adaxesClient.GetRetentionPolicies;
					methodName = "GetRetentionPolicies";
					break;
				case ExchangeConfigurationObjectType.AddressBookPolicy:
					getExchConfigObjectsFn = adaxesClient.GetAddressBookPolicies;
					methodName = "GetAddressBookPolicies";
					break;
				case ExchangeConfigurationObjectType.OwaMailboxPolicy:
					getExchConfigObjectsFn = adaxesClient.GetOwaMailboxPolicies;
					methodName = "GetOwaMailboxPolicies";
					break;
				case ExchangeConfigurationObjectType.MobileDeviceMailboxPolicy:
					getExchConfigObjectsFn = adaxesClient.GetMobileDevicesMailboxPolicies;
					methodName = "GetMobileDevicesMailboxPolicies";
					break;
				case ExchangeConfigurationObjectType.ActiveSyncMailboxPolicy:
					getExchConfigObjectsFn = adaxesClient.GetActiveSyncMailboxPolicies;
					methodName = "GetActiveSyncMailboxPolicies";
					break;
			}

			logger.Trace("Begin {0}", methodName);

			// BeginInvoke runs the client call on a thread-pool thread; the callback ends it,
			// casts the result to object references and sets the task result. Any exception from
			// the call, the cast or the mapping is logged with its message and put on the task
			// instead of being thrown to the caller.
			getExchConfigObjectsFn.BeginInvoke(objectPaths, ar =>
			{
				try
				{
					var objRefs = (IAdmObjectReference[])getExchConfigObjectsFn.EndInvoke(ar);
					logger.Trace("End {0} (Success)", methodName);
					taskCompletion.SetResult(ToExchangeConfigurationObjects(objRefs, type));
				}
				catch (Exception e)
				{
					logger.Trace("End {0} (Error: {1})", methodName, e.Message);
					taskCompletion.SetException(e);
				}
			}, null);

			// Returned at once; it completes only when the callback runs.
			return taskCompletion.Task;
		}

	}
}
