/*
 * Serves five virtual "adm-O365Account..." properties of a user object from the Microsoft 365
 * tenant associated with it. Reads run in two phases: PrepareRead takes the recognised names out
 * of the explicit request and saves a ReadPropertiesState of flags on the context, then
 * ReadProperties loads that state, fetches the account once and puts entries into the target's
 * property list. Writes follow the same pattern: PrepareWrite moves the values into an
 * AdmSerializablePropertyList saved as handler state, and WriteProperties turns it into
 * AdmM365AccountProperties applied through IM365Account.SetProperties. The tenant manager passed
 * at construction is the only instance state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Adsi.PropertyHandlers;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	internal class M365AccountPropertiesHandler : CustomPropertyHandler
	{
		/// <summary>
		/// Uses the process-wide tenant manager singleton.
		/// </summary>
		public M365AccountPropertiesHandler()
			: this(M365TenantManager.Instance)
		{
		}

		/// <summary>
		/// Lets a different tenant manager be supplied; every tenant lookup in both the read and
		/// write paths goes through it.
		/// </summary>
		public M365AccountPropertiesHandler(IM365TenantManager tenantManager)
		{
			this.tenantManager = tenantManager;
		}

		/// <summary>
		/// The initial password name is claimed here, but PrepareRead has no branch for it, so this
		/// class only handles it on write.
		/// </summary>
		public override IEnumerable<string> GetPropertyNames()
		{
			return properties;
		}

		public override void PrepareRead(ReadPropertiesContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// Each flag records whether its property was explicitly requested; the name is also
			// removed from the request.
			bool isLocationFetched = false;
			bool areLicensesFetched = false;
			bool isBlockedFetched = false;
			bool isLastDirSyncTimeRequested = false;

			if (context.ExplicitlyRequestedProperties.ContainsKey(AccountLocationProperty))
			{
				isLocationFetched = true;
				context.ExplicitlyRequestedProperties.Remove(AccountLocationProperty);
			}

			if (context.ExplicitlyRequestedProperties.ContainsKey(AccountLicensesProperty))
			{
				areLicensesFetched = true;
				context.ExplicitlyRequestedProperties.Remove(AccountLicensesProperty);
			}

			if (context.ExplicitlyRequestedProperties.ContainsKey(AccountBlocked))
			{
				isBlockedFetched = true;
				context.ExplicitlyRequestedProperties.Remove(AccountBlocked);
			}

			if (context.ExplicitlyRequestedProperties.ContainsKey(ADM_O365AccountLastDirSyncTime))
			{
				isLastDirSyncTimeRequested = true;
				context.ExplicitlyRequestedProperties.Remove(ADM_O365AccountLastDirSyncTime);
			}

			// State is saved only when at least one flag is set, so ReadProperties finds no state
			// and returns at once when none of these properties was asked for.
			if (isLocationFetched || areLicensesFetched || isBlockedFetched || isLastDirSyncTimeRequested)
			{
				var state = new ReadPropertiesState(isLocationFetched, areLicensesFetched, isBlockedFetched, isLastDirSyncTimeRequested);
				context.SaveCustomPropertyHandlerState(this, state);
			}
		}

		public override void ReadProperties(ReadPropertiesContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			ReadPropertiesState state = (ReadPropertiesState)context.LoadCustomPropertyHandlerState(this);
			if (state == null)
			{
				return;
			}

			// Also covers a state object whose four flags are all false.
			if (!state.IsLocationFetched && !state.AreLicensesFetched && !state.IsBlockedFetched && !state.IsLastDirSyncTimeRequested)
			{
				return;
			}

			// A missing tenant or credential ends the read silently and the properties stay
			// absent, whereas WriteProperties throws in the same situation.
			var tenant = tenantManager.GetAssociatedTenant(context.TargetObject);
			if (tenant?.Credential == null)
			{
				return;
			}

			// Objects whose GUID is empty are skipped before any call to Microsoft 365.
			if (context.TargetObject.ObjectInfo.ObjectGuid == Guid.Empty)
			{
				return;
			}

			// One account lookup serves all requested properties.
			var account = ((IM365Account)context.TargetObject).GetAccountInfo(tenant);
			if (account == null)
			{
				return;
			}

			// adm-O365ObjectId is set whenever an account is found, even though it was not among
			// the requested names; the Entra object id string is converted to a Guid and stored as
			// its byte array.
			var adm_O365ObjectId = new AdsPropertyEntry("adm-O365ObjectId", ADSTYPEENUM.ADSTYPE_OCTET_STRING, default(ADS_PROPERTY_OPERATION_ENUM),
				new object[] { AzureADUtils.ToObjectGuid(account.ObjectId).ToByteArray() });

			context.TargetObject.PropertyList.SetEntryWithoutCloning(adm_O365ObjectId);

			if (state.IsLocationFetched)
			{
				// An empty or null location gives an entry with no values; otherwise the code is
				// upper-cased, so "us" is stored as "US".
				var location = string.IsNullOrEmpty(account.Location) ? Array.Empty<object>() : new[] { account.Location.ToUpperInvariant() };
				var adm_O365AccountLocation = new AdsPropertyEntry(AccountLocationProperty, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
					default(ADS_PROPERTY_OPERATION_ENUM), location);
				context.TargetObject.PropertyList.SetEntryWithoutCloning(adm_O365AccountLocation);
			}

			if (state.AreLicensesFetched)
			{
				// Collects the part numbers of SKUs enabled in the tenant, compared without regard
				// to case.
				var enabledSkus = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				foreach (var sku in tenant.Skus)
				{
					if (sku.Enabled)
					{
						enabledSkus.Add(sku.SkuPartNumber);
					}
				}

				// The output can hold fewer values than account.Licenses: licenses whose SKU is
				// not enabled in the tenant are dropped, and so are those whose serialized form is
				// empty.
				var licenses = new List<object>(account.Licenses.Count);
				foreach (var license in account.Licenses)
				{
					// Ignore disabled and non-existent SKUs
					if (!enabledSkus.Contains(license.SkuPartNumber))
					{
						continue;
					}

					var serializedLicense = AdmM365AccountPersistHelper.BuildValueForLicense(license.SkuPartNumber, license.Services);
					if (!string.IsNullOrEmpty(serializedLicense))
					{
						licenses.Add(serializedLicense);
					}
				}

				var adm_O365AccountLicenses = new AdsPropertyEntry(AccountLicensesProperty, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
					default(ADS_PROPERTY_OPERATION_ENUM), licenses.ToArray());
				context.TargetObject.PropertyList.SetEntryWithoutCloning(adm_O365AccountLicenses);
			}

			if (state.IsBlockedFetched)
			{
				var adm_O365AccountBlocked = new AdsPropertyEntry(AccountBlocked, ADSTYPEENUM.ADSTYPE_BOOLEAN,
					default(ADS_PROPERTY_OPERATION_ENUM), new object[] { account.Blocked });
				context.TargetObject.PropertyList.SetEntryWithoutCloning(adm_O365AccountBlocked);
			}

			if (state.IsLastDirSyncTimeRequested)
			{
				// A null sync time yields an entry with no values instead of a missing entry.
				var propertyValue = account.LastDirSyncTime.HasValue ? new object[] { account.LastDirSyncTime.Value } : Array.Empty<object>();
				var adm_O365AccountLastDirSyncTime = new AdsPropertyEntry(ADM_O365AccountLastDirSyncTime,
					ADSTYPEENUM.ADSTYPE_UTC_TIME, default(ADS_PROPERTY_OPERATION_ENUM), propertyValue);
				context.TargetObject.PropertyList.SetEntryWithoutCloning(adm_O365AccountLastDirSyncTime);
			}
		}

		/// <summary>
		/// Each of four write-capable names is pulled out of the write set as a property entry and
		/// removed, so the rest of the write does not see it.
		/// </summary>
		public override void PrepareWrite(WritePropertiesContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			AdsPropertyEntry entryLocation = null;
			if (context.PropertiesToWrite.ContainsKey(AccountLocationProperty))
			{
				entryLocation = context.PropertiesToWrite[AccountLocationProperty].ToPropertyEntry();
				context.PropertiesToWrite.Remove(AccountLocationProperty);
			}

			AdsPropertyEntry entryBlocked = null;
			if (context.PropertiesToWrite.ContainsKey(AccountBlocked))
			{
				entryBlocked = context.PropertiesToWrite[AccountBlocked].ToPropertyEntry();
				context.PropertiesToWrite.Remove(AccountBlocked);
			}

			AdsPropertyEntry entryInitialPassword = null;
			if (context.PropertiesToWrite.ContainsKey(AccountInitialPasswordProperty))
			{
				entryInitialPassword = context.PropertiesToWrite[AccountInitialPasswordProperty].ToPropertyEntry();
				context.PropertiesToWrite.Remove(AccountInitialPasswordProperty);
			}

			AdsPropertyEntry entryLicenses = null;
			if (context.PropertiesToWrite.ContainsKey(AccountLicensesProperty))
			{
				entryLicenses = context.PropertiesToWrite[AccountLicensesProperty].ToPropertyEntry();
				context.PropertiesToWrite.Remove(AccountLicensesProperty);
			}

			// The initial password goes into the saved state only when location, blocked state or
			// licenses are also being written; if it is written alone it is removed above and no
			// state is saved, so WriteProperties does nothing.
			if (entryLocation != null || entryBlocked != null || entryLicenses != null)
			{
				var saveState = new AdmSerializablePropertyList();
				if (entryLocation != null)
				{
					saveState.PutPropertyItem(entryLocation);
				}

				if (entryBlocked != null)
				{
					saveState.PutPropertyItem(entryBlocked);
				}

				if (entryLicenses != null)
				{
					saveState.PutPropertyItem(entryLicenses);
				}

				if (entryInitialPassword != null)
				{
					saveState.PutPropertyItem(entryInitialPassword);
				}

				context.SaveCustomPropertyHandlerState(this, saveState);
			}

			// The sync time is never removed from the write set, so any attempt to write it throws
			// a read-only exception, after any state above has been saved.
			if (context.PropertiesToWrite.ContainsKey(ADM_O365AccountLastDirSyncTime))
			{
				throw new ReadOnlyPropertyExceptionBuilder(ADM_O365AccountLastDirSyncTime).CreateException();
			}
		}

		public override void WriteProperties(WritePropertiesContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// No saved state means PrepareWrite found nothing for this handler.
			AdmSerializablePropertyList propertyList = (AdmSerializablePropertyList)context.LoadCustomPropertyHandlerState(this);
			if (propertyList == null)
			{
				return;
			}

			try
			{
				WriteProperties(context, propertyList);
			}
			catch (Exception ex)
			{
				// While the object is being created, a failure here is posted to the target as an
				// execution log error with the extracted HRESULT and creation goes on; in every
				// other case the exception is rethrown with its stack intact.
				if (context.IsObjectBeingCreated)
				{
					// Do not interrupt object creation for any MS365 exception
					var executionLogEntry = new AdmExecutionLogEntry(ExceptionHelper.ExtractHResult(ex), MessageType.Error, ex.Message, null);
					ExecutionEventOccurEventArgs args = new ExecutionEventOccurEventArgs(executionLogEntry);
					context.TargetObject.OnExecutionEventOccur(args);
					return;
				}

				throw;
			}
		}

		/// <summary>
		/// Both failure checks throw UnwillingToPerformException, the second naming the tenant in
		/// its message.
		/// </summary>
		private void WriteProperties(WritePropertiesContext context, AdmSerializablePropertyList propertyList)
		{
			var tenant = tenantManager.GetAssociatedTenant(context.TargetObject);
			if (tenant == null)
			{
				throw new UnwillingToPerformException(Microsoft365Strings.ErrorNoTenantAssociatedWithUser);
			}

			if (tenant.Credential == null)
			{
				throw new UnwillingToPerformException(string.Format(CultureInfo.CurrentCulture,
					Microsoft365Strings.ErrorNoCredentialsForAssociatedTenantTemplate, tenant.Name));
			}

			// The license set built from the tenant is filled from the saved entries.
			AdmM365AccountProperties props = new AdmM365AccountProperties(tenant.CreateLicenses());
			props.LoadFromPropertyList(propertyList);

			// Without an explicit initial password, the value being written to unicodePwd in the
			// same operation is used.
			if (string.IsNullOrEmpty(props.InitialPassword) && context.OriginalPropertiesToWrite.ContainsKey("unicodePwd"))
			{
				PropertyModification unicodePwdModification = context.OriginalPropertiesToWrite["unicodePwd"];
				props.InitialPassword = ExtractPasswordFromModification(unicodePwdModification);
			}

			// Must-change-at-next-logon is set only when pwdLastSet is 0: taken from the pending
			// write if there is one, otherwise read from the object. A pending pwdLastSet with no
			// values gives null and leaves the flag unchanged.
			if (!string.IsNullOrEmpty(props.InitialPassword))
			{
				if (context.OriginalPropertiesToWrite.ContainsKey("pwdLastSet"))
				{
					long? pwdLastSet = ExtractPwdLastSetFromModification(context.OriginalPropertiesToWrite["pwdLastSet"]);
					if (pwdLastSet.HasValue && pwdLastSet.Value == 0)
					{
						props.MustChangePwdAtNextLogon = true;
					}
				}
				else
				{
					IADsLargeInteger pwdLastSet = AdsiHelper.GetAttributeValue<IADsLargeInteger>((IAdmObject)context.TargetObject, "pwdLastSet");
					if (pwdLastSet != null && AdsLargeInteger.ToInt64(pwdLastSet) == 0)
					{
						props.MustChangePwdAtNextLogon = true;
					}
				}
			}

			((IM365Account)context.TargetObject).SetProperties(props, tenant);
		}

		/// <summary>
		/// No values gives null; a byte array is decoded by AdsiConvert, and any value that is
		/// neither bytes nor a string also gives null.
		/// </summary>
		private static string ExtractPasswordFromModification(PropertyModification unicodePwdModification)
		{
			if (unicodePwdModification.Values.Count == 0)
			{
				return null;
			}

			if (unicodePwdModification.Values[0] is byte[] passwordValue)
			{
				return AdsiConvert.ConvertPasswordFromUnicodePwd(passwordValue);
			}

			return unicodePwdModification.Values[0] as string;
		}

		/// <summary>
		/// Returns null for a modification with no values, which the caller treats as not zero.
		/// </summary>
		private static long? ExtractPwdLastSetFromModification(PropertyModification pwdLastSetModification)
		{
			if (pwdLastSetModification.Values.Count == 0)
			{
				return null;
			}

			return AdsLargeInteger.ToInt64(pwdLastSetModification.GetValue<IADsLargeInteger>());
		}

		// FIelds
		private readonly IM365TenantManager tenantManager;

		private const string AccountLocationProperty = "adm-O365AccountLocation";
		private const string AccountLicensesProperty = "adm-O365AccountLicenses";
		private const string AccountBlocked = "adm-O365AccountBlocked";
		private const string ADM_O365AccountLastDirSyncTime = "adm-O365AccountLastDirSyncTime";
		private const string AccountInitialPasswordProperty = "adm-O365AccountInitialPassword";

		/// <summary>
		/// Returned by GetPropertyNames; the name constants above are also the keys looked up in
		/// read and write contexts.
		/// </summary>
		private static readonly string[] properties = new[]
		{
			AccountLocationProperty,
			AccountLicensesProperty,
			AccountBlocked,
			ADM_O365AccountLastDirSyncTime,
			AccountInitialPasswordProperty
		};

		/// <summary>
		/// Immutable carrier for the four request flags, passed from PrepareRead to ReadProperties
		/// through the context's handler state.
		/// </summary>
		private class ReadPropertiesState
		{
			public ReadPropertiesState(bool isLocationFetched, bool areLicensesFetched, bool isBlockedFetched, bool isLastDirSyncTimeRequested)
			{
				this.isLocationFetched = isLocationFetched;
				this.areLicensesFetched = areLicensesFetched;
				this.isBlockedFetched = isBlockedFetched;
				this.isLastDirSyncTimeRequested = isLastDirSyncTimeRequested;
			}

			public bool IsLocationFetched
			{
				get { return isLocationFetched; }
			}

			public bool AreLicensesFetched
			{
				get { return areLicensesFetched; }
			}

			public bool IsBlockedFetched
			{
				get { return isBlockedFetched; }
			}

			public bool IsLastDirSyncTimeRequested
			{
				get { return isLastDirSyncTimeRequested; }
			}

			private readonly bool isLocationFetched;
			private readonly bool areLicensesFetched;
			private readonly bool isBlockedFetched;
			private readonly bool isLastDirSyncTimeRequested;
		}
	}
}
