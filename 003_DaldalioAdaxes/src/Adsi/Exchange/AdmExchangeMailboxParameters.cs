using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// Class that is used for representing Exchange mailbox  parameters.
	/// </summary>
	[Serializable]
	[Guid("0085156A-2458-425A-9A08-6812C89CA4E2")]
	[ComVisible(true)]
	[ProgId("Adaxes.AdmExchangeMailboxParameters")]
	public class AdmExchangeMailboxParameters : AdmExchangeMailParameters, IAdmExchangeMailboxParameters2, IAdmExchangeLinkedMailboxInfo
	{
		private const string AutoReplyConfigurationName = "AutoReplyConfiguration";
		private const string CalendarSettingsName = "CalendarSettings";
		private const string MailboxFeaturesName = "MailboxFeatures";
		private const string MailboxRightsName = "MailboxRights";
		private const string SharingPolicyName = "SharingPolicy";
		private const string ManagedFolderMailboxPolicyName = "ManagedFolderMailboxPolicy";
		private const string RoleAssignmentPolicyName = "RoleAssignmentPolicy";
		private const string AddressBookPolicyName = "AddressBookPolicy";
		private const string RetentionPolicyName = "RetentionPolicy";
		private const string StorageQuotasName = "StorageQuotas";
		private const string CalendarPermissionsName = "CalendarPermissions";
		
		private string storageDatabase;
		private AdmExchangeMailboxUsageInfo usageInfo;
		private Exception usageInfoException;

		private AdmObjectReference linkedMailbox;
		private string[] linkedMailboxTrustedDomains;

		// Fields and properties marked with NonSerialized are not copied with DeepCopy
		[NonSerialized]
		private MailboxPermissionLoaderProxy loaderProxy;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public AdmExchangeMailboxParameters()
			: this(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_UNKNOWN)
		{
		}

		/// <summary>
		/// Calendar permissions are not created in the constructor. The parameter is built on
		/// demand through CreateDeferredParameter, so code that reaches it has to use
		/// GetParameterSafe or TryGetValue rather than the plain indexer.
		/// </summary>
		private string[] deferredParameterNames = new[] { CalendarPermissionsName };

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="exchangeVersionArg">Minimum Exchange version that will always supports the parameters</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		public AdmExchangeMailboxParameters(ADM_EXCHANGE_VERSION exchangeVersionArg)
			: base(exchangeVersionArg)
		{
			var autoReplyConfigurationValueParameter = new AutoReplyConfigurationValueParameter();
			Parameters.Add(AutoReplyConfigurationName, autoReplyConfigurationValueParameter);
			var calendarSettingsValueParameter = new MailboxCalendarSettingsValueParameter();
			Parameters.Add(CalendarSettingsName, calendarSettingsValueParameter);
			var mailboxRightsValueParameter = new MailboxRightsValueParameter();
			Parameters.Add(MailboxRightsName, mailboxRightsValueParameter);
			var sharingPolicyValueParameter = new AdmExchangeConfigurationObjectReferenceValueParameter("msExchSharingPolicyLink", ExchangeConfigurationObjectReferenceType.SharingPolicy);
			// This entry is assigned through the indexer, while the others use Add, so it replaces
			// any existing entry under this name.
			Parameters[SharingPolicyName] = sharingPolicyValueParameter;
			var managedFolderMailboxPolicyValueParameter = new AdmExchangeConfigurationObjectReferenceValueParameter("msExchMailboxTemplateLink", ExchangeConfigurationObjectReferenceType.ManagedFolderMailboxPolicy);
			Parameters.Add(ManagedFolderMailboxPolicyName, managedFolderMailboxPolicyValueParameter);
			var roleAssignmentPolicyValueParameter = new AdmExchangeConfigurationObjectReferenceValueParameter("msExchRBACPolicyLink", ExchangeConfigurationObjectReferenceType.RoleAssignmentPolicy);
			Parameters.Add(RoleAssignmentPolicyName, roleAssignmentPolicyValueParameter);
			var addressBookPolicyValueParameter = new AdmExchangeConfigurationObjectReferenceValueParameter("msExchAddressBookPolicyLink", ExchangeConfigurationObjectReferenceType.AddressBookPolicy);
			Parameters.Add(AddressBookPolicyName, addressBookPolicyValueParameter);
			// Retention policy is bound to the same attribute as the managed folder policy. This
			// is why setting either one resets the other.
			var retentionPolicyValueParameter = new AdmExchangeConfigurationObjectReferenceValueParameter("msExchMailboxTemplateLink", ExchangeConfigurationObjectReferenceType.RetentionPolicy);
			Parameters.Add(RetentionPolicyName, retentionPolicyValueParameter);
			
			var mailboxFeatureCollection = new AdmExchangeMailboxFeatureCollection();
			ParameterContainers.Add(MailboxFeaturesName, mailboxFeatureCollection);
			var storageQuotas = new AdmExchangeStorageQuotas();
			ParameterContainers.Add(StorageQuotasName, storageQuotas);
		}

		#region IAdmExchangeMailboxPArameters2
		/// <summary>
		/// Configuration for the Out of Office (automatic reply messages) feature.
		/// </summary>
		public IAdmExchangeMailboxAutoReplyConfiguration AutoReplyConfiguration
		{
			// Reading loads only the auto-reply part on first access. The setter writes straight
			// to the parameter without loading.
			get { return ((AutoReplyConfigurationValueParameter)EnsureParameterLoaded(AutoReplyConfigurationName, GetExchangeParameterMode.AutoRelpyOnly)).Value; }
			set { ((AutoReplyConfigurationValueParameter)Parameters[AutoReplyConfigurationName]).Value = value; }
		}

		/// <summary>
		/// Specifies whether the <see cref="AutoReplyConfiguration"/> should be modified in Active Directory.
		/// </summary>
		public bool AutoReplyConfigurationModificationEnabled
		{
			get { return Parameters[AutoReplyConfigurationName].ModificationEnabled; }
			set { Parameters[AutoReplyConfigurationName].ModificationEnabled = value; }
		}

		/// <summary>
		/// Calendar settings
		/// </summary>
		public IAdmExchangeMailboxCalendarSettings CalendarSettings
		{
			get { return ((MailboxCalendarSettingsValueParameter)EnsureParameterLoaded(CalendarSettingsName, GetExchangeParameterMode.CalendarSettingsOnly)).Value; }
			set { ((MailboxCalendarSettingsValueParameter)Parameters[CalendarSettingsName]).Value = value; }
		}

		/// <summary>
		/// Specifies whether the <see cref="CalendarSettings"/> parameter should be modified in Active Directory.
		/// </summary>
		public bool CalendarSettingsModificationEnabled
		{
			get { return Parameters[CalendarSettingsName].ModificationEnabled; }
			set { Parameters[CalendarSettingsName].ModificationEnabled = value; }
		}

		/// <summary>
		/// List of mailbox features
		/// </summary>
		public IAdmExchangeMailboxFeatureCollection MailboxFeatures
		{
			get { return MailboxFeaturesInternal; }
		}

		/// <summary>
		/// The permissions on the mailbox.
		/// </summary>
		/// <remarks>Only users and groups can be added to this collection</remarks>
		public IAdmExchangeMailboxRights MailboxRights
		{
			get
			{
				// The cast assumes the loaded value is always the concrete
				// AdmExchangeMailboxRights type.
				var value = (AdmExchangeMailboxRights)((MailboxRightsValueParameter)EnsureParameterLoaded(MailboxRightsName, GetExchangeParameterMode.MailboxRightsOnly)).Value;
				// The rights object gets the proxy so it can load further permission data later.
				// With no loader, it is returned without one.
				if (LoaderProxy != null)
				{
					value.SetParametersLoader(LoaderProxy);
				}
				return value;
			}
			set { ((MailboxRightsValueParameter)Parameters[MailboxRightsName]).Value = value; }
		}

		/// <summary>
		/// Specifies whether the <see cref="MailboxRights"/> parameter should be modified in Active Directory.
		/// </summary>
		public bool MailboxRightsModificationEnabled
		{
			get { return Parameters[MailboxRightsName].ModificationEnabled; }
			set { Parameters[MailboxRightsName].ModificationEnabled = value; }
		}

		/// <summary>
		/// Federated sharing policy that applies to the user mailbox.
		/// </summary>
		public IAdmObjectReference SharingPolicy
		{
			get { return ((AdmObjectReferenceValueParameter)Parameters[SharingPolicyName]).Value; }
			set { ((AdmObjectReferenceValueParameter)Parameters[SharingPolicyName]).Value = value; }
		}

		/// <summary>
		/// Specifies whether the <see cref="SharingPolicy"/> should be modified in Active Directory.
		/// </summary>
		public bool SharingPolicyModificationEnabled
		{
			get { return Parameters[SharingPolicyName].ModificationEnabled; }
			set { Parameters[SharingPolicyName].ModificationEnabled = value; }
		}
		/// <summary>
		/// Managed folder mailbox policy that applies to the user mailbox
		/// </summary>
		public IAdmObjectReference ManagedFolderMailboxPolicy
		{
			get { return ((AdmObjectReferenceValueParameter)Parameters[ManagedFolderMailboxPolicyName]).Value; }
			set 
			{ 
				((AdmObjectReferenceValueParameter)Parameters[ManagedFolderMailboxPolicyName]).Value = value;
				// ManagedFolderMailboxPolicy and RetentionPolicy are mutually exclusive,
				// reset the corresponding parameter value
				Parameters[RetentionPolicyName].Reset();
			}
		}

		/// <summary>
		/// Specifies whether the <see cref="ManagedFolderMailboxPolicy"/> should be modified in Active Directory.
		/// </summary>
		public bool ManagedFolderMailboxPolicyModificationEnabled
		{
			get { return Parameters[ManagedFolderMailboxPolicyName].ModificationEnabled; }
			set { Parameters[ManagedFolderMailboxPolicyName].ModificationEnabled = value; }
		}

		/// <summary>
		/// Role assignment policy that applies to the user mailbox.
		/// </summary>
		public IAdmObjectReference RoleAssignmentPolicy
		{
			get { return ((AdmObjectReferenceValueParameter)Parameters[RoleAssignmentPolicyName]).Value; }
			set { ((AdmObjectReferenceValueParameter)Parameters[RoleAssignmentPolicyName]).Value = value; }
		}

		/// <summary>
		/// Specifies whether the <see cref="RoleAssignmentPolicy"/> should be modified in Active Directory.
		/// </summary>
		public bool RoleAssignmentPolicyModificationEnabled
		{
			get { return Parameters[RoleAssignmentPolicyName].ModificationEnabled; }
			set { Parameters[RoleAssignmentPolicyName].ModificationEnabled = value; }
		}

		/// <summary>
		/// Address book policy that applies to the user mailbox.
		/// </summary>
		public IAdmObjectReference AddressBookPolicy
		{
			get { return ((AdmObjectReferenceValueParameter)Parameters[AddressBookPolicyName]).Value; }
			set { ((AdmObjectReferenceValueParameter)Parameters[AddressBookPolicyName]).Value = value; }
		}

		/// <summary>
		/// Specifies whether the <see cref="AddressBookPolicy"/> should be modified in Active Directory.
		/// </summary>
		public bool AddressBookPolicyModificationEnabled
		{
			get { return Parameters[AddressBookPolicyName].ModificationEnabled; }
			set { Parameters[AddressBookPolicyName].ModificationEnabled = value; }
		}

		/// <summary>
		/// Retention policy that applies to the user mailbox.
		/// </summary>
		public IAdmObjectReference RetentionPolicy
		{
			get { return ((AdmObjectReferenceValueParameter)Parameters[RetentionPolicyName]).Value; }
			set
			{
				((AdmObjectReferenceValueParameter)Parameters[RetentionPolicyName]).Value = value;
				// ManagedFolderMailboxPolicy and RetentionPolicy are mutually exclusive,
				// reset the corresponding parameter value
				Parameters[ManagedFolderMailboxPolicyName].Reset();
			}
		}

		/// <summary>
		/// Specifies whether the <see cref="RetentionPolicy"/> should be modified in Active Directory.
		/// </summary>
		public bool RetentionPolicyModificationEnabled
		{
			get { return Parameters[RetentionPolicyName].ModificationEnabled; }
			set { Parameters[RetentionPolicyName].ModificationEnabled = value; }
		}

		/// <summary>
		/// Mailbox Storage Quotas
		/// </summary>
		public IAdmExchangeStorageQuotas StorageQuotas
		{
			get { return StorageQuotasInternal; }
		}

		/// <summary>
		/// Gets the Exchange mailbox database name.
		/// </summary>
		/// <remarks>This parameter doesn't return inherited value</remarks>
		public string StorageDatabase
		{
			get { return StorageDatabaseInternal; }
		}

		/// <summary>
		/// Usage information of a specific mailbox
		/// </summary>
		public IAdmExchangeMailboxUsageInfo UsageInfo
		{
			get
			{
				// Value could be loaded with the UsgeInfoLoadException, so throw it
				if (usageInfoException != null)
				{
 					// A failure recorded by an earlier load, copy or deserialization is rethrown
 					// on every read, until UsageInfoInternal is set to a non-null value.
 					throw usageInfoException;
				}

				// Value could be loaded already by another call
				if (usageInfo != null)
				{
					return usageInfo;
				}

				// With no loader there is nothing to query. A fresh empty object is returned and
				// nothing is cached, so a later read with a loader will still try to load.
				if (Loader == null)
				{
					return new AdmExchangeMailboxUsageInfo();
				}

				// Exchange object isn't loadeed, load it 
				var parameters = LoadExchangeParameters(GetExchangeParameterMode.MailboxUsageOnly) as AdmExchangeMailboxParameters;

				if (parameters == null)
				{
					// Looks like the object was deleted in AD
					return new AdmExchangeMailboxUsageInfo();
				}

				// The failure is cached on this instance, so later reads throw it again without
				// reloading.
				if (parameters.usageInfoException != null)
				{
					usageInfoException = parameters.usageInfoException;
					throw usageInfoException;
				}

				// UsageInfoInternal may be null in the following cases
				// 1. Mailbox does not exist in Exchange. In this case UsageInfoInternal would have a value with all zeros
				// 2. This version of Exchange does not support query of this information. In this case UsageInfoInternal
				// would be null
				if (parameters.usageInfo == null)
				{
					// The empty result is not cached. Each read repeats the load while the server
					// returns no usage data.
					return new AdmExchangeMailboxUsageInfo();
				}

				usageInfo = parameters.usageInfo;

				return usageInfo;
			}
		}

		/// <summary>
		/// Collection of additional calendar permissions.
		/// </summary>
		public IAdmExchangeCalendarPermissionModificationCollection CalendarPermissions
		{
			get { return ((AdmExchangeCalendarPermissionsValueParameter)EnsureParameterLoaded(CalendarPermissionsName, GetExchangeParameterMode.CalendarPermissionsOnly)).Value; }
			// The setter goes through GetParameterSafe, so assigning a value also creates the
			// deferred parameter if it does not exist yet.
			set { ((AdmExchangeCalendarPermissionsValueParameter)GetParameterSafe(CalendarPermissionsName)).Value = value; }
		}

		/// <summary>
		/// Specifies whether the <see cref="CalendarPermissions"/>  should be modified in Active Directory.
		/// </summary>
		public bool CalendarPermissionsModificationEnabled
		{
			get { return GetParameterSafe(CalendarPermissionsName).ModificationEnabled; }
			// Setting the flag creates the deferred parameter if it has not been created yet.
			set { GetParameterSafe(CalendarPermissionsName).ModificationEnabled = value; }
		}
		#endregion

		#region IAdmExchangeLinkedMailboxInfo implementation
		/// <summary>
		/// References to the linked mailbox.
		/// </summary>
		public IAdmObjectReference LinkedMailbox
		{
			get { return LinkedMailboxInternal; }
		}

		/// <summary>
		/// The list of domains trusted by the linked mailbox. 
		/// </summary>
		public string[] LinkedMailboxTrustedDomains
		{
			get { return LinkedMailboxTrustedDomainsInternal; }
		}
		#endregion

		/// <summary>
		/// Identifies this container as mailbox parameters among the mail parameter types.
		/// </summary>
		public override ADM_EXCHANGE_MAILPARAMSTYPE_ENUM ParametersType
		{
			get { return ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX; }
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2")]
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		public override void SynchronizeWithExchangeVersions(ADM_EXCHANGE_VERSION[] versionsArg, out bool newModificationsAddedArg, out bool unsupportedModificationsRemovedArg)
		{
			if (versionsArg == null)
				throw new ArgumentNullException("versionsArg");

			// The base class fills both out flags first. The checks below only ever raise them to
			// true and never clear a value the base set.
			base.SynchronizeWithExchangeVersions(versionsArg, out newModificationsAddedArg, out unsupportedModificationsRemovedArg);

			bool mailboxFeaturesModificationsAdded;
			bool mailboxFeaturesModificationsRemoved;
			MailboxFeaturesInternal.SynchronizeFeaturesWithExchangeVersions(versionsArg, out mailboxFeaturesModificationsAdded, out mailboxFeaturesModificationsRemoved);
			bool storageQuotasModificationsRemoved;
			StorageQuotasInternal.SynchronizeWithExchangeVersions(versionsArg, out storageQuotasModificationsRemoved);

			// Resets and reports happen only when this container is enabled for modification. The
			// feature and quota collections above are still synchronized either way, but their
			// results count only when their own modification flag is set.
			if (IsModificationEnabled)
			{
				if (MailboxFeaturesInternal.IsModificationEnabled)
				{
					newModificationsAddedArg = newModificationsAddedArg || mailboxFeaturesModificationsAdded;
					unsupportedModificationsRemovedArg = unsupportedModificationsRemovedArg || mailboxFeaturesModificationsRemoved;
				}

				if (StorageQuotasInternal.IsModificationEnabled)
				{
					unsupportedModificationsRemovedArg = unsupportedModificationsRemovedArg || storageQuotasModificationsRemoved;
				}

				// Calendar settings need at least one target of Exchange 2007 or later, or an
				// unknown version. Otherwise the pending modification is dropped and reported as
				// removed.
				if (CalendarSettingsModificationEnabled && !ContainsVersionOrLaterOrUnknown(versionsArg, ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2007))
				{
					Parameters[CalendarSettingsName].Reset();
					unsupportedModificationsRemovedArg = true;
				}

				ExchangeParameter calendarPermisionsParameter;
				// The deferred calendar permissions parameter may never have been created. Absence
				// means there is nothing to remove.
				if (Parameters.TryGetValue(CalendarPermissionsName, out calendarPermisionsParameter)
					&& calendarPermisionsParameter.ModificationEnabled
					&& !ContainsVersionOrLaterOrUnknown(versionsArg, ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010))
				{
					calendarPermisionsParameter.Reset();
					unsupportedModificationsRemovedArg = true;
				}

				if (SharingPolicyModificationEnabled && !ContainsVersionOrLaterOrUnknown(versionsArg, ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010))
				{
					Parameters[SharingPolicyName].Reset();
					unsupportedModificationsRemovedArg = true;
				}

				// Managed folder policies use ContainsVersionOrUnknown, not the "or later" check
				// used elsewhere. The modification is kept only when Exchange 2007 itself, or an
				// unknown version, is among the targets.
				if (ManagedFolderMailboxPolicyModificationEnabled && !ContainsVersionOrUnknown(versionsArg, ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2007))
				{
					Parameters[ManagedFolderMailboxPolicyName].Reset();
					unsupportedModificationsRemovedArg = true;
				}
				if (RoleAssignmentPolicyModificationEnabled && !ContainsVersionOrLaterOrUnknown(versionsArg, ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010))
				{
					Parameters[RoleAssignmentPolicyName].Reset();
					unsupportedModificationsRemovedArg = true;
				}
				if (AddressBookPolicyModificationEnabled && !ContainsVersionOrLaterOrUnknown(versionsArg, ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010))
				{
					Parameters[AddressBookPolicyName].Reset();
					unsupportedModificationsRemovedArg = true;
				}
				if (RetentionPolicyModificationEnabled && !ContainsVersionOrLaterOrUnknown(versionsArg, ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010))
				{
					Parameters[RetentionPolicyName].Reset();
					unsupportedModificationsRemovedArg = true;
				}
				if (AutoReplyConfigurationModificationEnabled && !ContainsVersionOrLaterOrUnknown(versionsArg, ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2007))
				{
					Parameters[AutoReplyConfigurationName].Reset();
					unsupportedModificationsRemovedArg = true;
				}
			}
		}

		protected override void CopyFrom(ExchangeParametersContainer source)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}

			base.CopyFrom(source);

			// A source of another container type contributes only what the base class copied.
			AdmExchangeMailboxParameters sourceParameters = source as AdmExchangeMailboxParameters;
			if (sourceParameters == null)
			{
				return;
			}

			// Parameter values are copied by the base class. Here only the plain fields are
			// copied, including the linked-mailbox fields.
			storageDatabase = sourceParameters.storageDatabase;
			linkedMailbox = sourceParameters.linkedMailbox;
			linkedMailboxTrustedDomains = sourceParameters.linkedMailboxTrustedDomains == null ? null : (string[])sourceParameters.linkedMailboxTrustedDomains.Clone();
			usageInfo = sourceParameters.usageInfo;
			usageInfoException = sourceParameters.usageInfoException;
			// The proxy wraps the source's loader and is not carried over. It is rebuilt lazily
			// from this instance's Loader on next use.
			loaderProxy = null;
		}

		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
		internal override void ResolveValueReferences(ResolveValueReferenceContext context, string targetObjectType, List<string> warnings)
		{
			base.ResolveValueReferences(context, targetObjectType, warnings);

			Parameters[AutoReplyConfigurationName].ResolveContainedValueReferences(context, null, warnings);
			Parameters[MailboxRightsName].ResolveContainedValueReferences(context, null, warnings);
			Parameters[SharingPolicyName].ResolveContainedValueReferences(context, ExchangeParameterNames.FederatedSharingPolicy, warnings);
			Parameters[ManagedFolderMailboxPolicyName].ResolveContainedValueReferences(context, ExchangeParameterNames.ManagedFolderMailboxPolicy, warnings);
			Parameters[RoleAssignmentPolicyName].ResolveContainedValueReferences(context, ExchangeParameterNames.RoleAssignmentPolicy, warnings);
			Parameters[AddressBookPolicyName].ResolveContainedValueReferences(context, ExchangeParameterNames.AddressBookPolicy, warnings);
			Parameters[RetentionPolicyName].ResolveContainedValueReferences(context, ExchangeParameterNames.RetentionPolicy, warnings);
			// Only resolve calendar permissions if the deferred parameter has been created.
			if (Parameters.ContainsKey(CalendarPermissionsName))
			{
				Parameters[CalendarPermissionsName].ResolveContainedValueReferences(context, ExchangeParameterNames.CalendarPermissions, warnings);
			}
		}

		internal override ExchangeParameterContainerAdditionalData CreateEmptyAdditionalData()
		{
			return new AdmExchangeMailboxParametersAdditionalData();
		}

		internal override void LoadFromPropertyList(PropertyListSerializationContext context, ExchangeParameterContainerAdditionalData additionalData)
		{
			base.LoadFromPropertyList(context, additionalData);

			bool elcV2IsUsed = false;
			if (additionalData != null)
			{
				// The cast requires the caller to pass the data object made by
				// CreateEmptyAdditionalData.
				AdmExchangeMailboxParametersAdditionalData mpAdditionalData = (AdmExchangeMailboxParametersAdditionalData)additionalData;
				elcV2IsUsed = mpAdditionalData.ElcV2IsUsed;

				storageDatabase = mpAdditionalData.StorageDatabase;
				usageInfo = mpAdditionalData.UsageInfo;
				usageInfoException = mpAdditionalData.UsageInfoException;
				linkedMailbox = mpAdditionalData.LinkedMailbox;
				linkedMailboxTrustedDomains = mpAdditionalData.LinkedMailboxTrustedDomains;
			}
			// The saved flag picks which of the two mutually exclusive policies survives loading.
			// When it is false or absent, the retention policy is reset, so data with no
			// additional data always keeps the managed folder policy.
			if (elcV2IsUsed)
			{
				Parameters[ManagedFolderMailboxPolicyName].Reset();
			}
			else
			{
				Parameters[RetentionPolicyName].Reset();
			}
		}

		internal override void SaveToPropertyList(PropertyListSerializationContext context, bool saveModificationsOnly, ExchangeParameterContainerAdditionalData additionalData)
		{
			base.SaveToPropertyList(context, saveModificationsOnly, additionalData);

			// The cast assumes the additional data comes from CreateEmptyAdditionalData. A null
			// argument would fail on the next member access.
			var mpAdditionalData = (AdmExchangeMailboxParametersAdditionalData)additionalData;

			var retentionPolicyValueParameter = ((AdmObjectReferenceValueParameter)Parameters[RetentionPolicyName]);
			// The retention policy counts as in use when it is enabled for modification or holds a
			// value. This must stay in step with the reset choice made in LoadFromPropertyList.
			if (retentionPolicyValueParameter.ModificationEnabled || retentionPolicyValueParameter.ValueInternal != null)
			{
				mpAdditionalData.ElcV2IsUsed = true;
			}

			mpAdditionalData.StorageDatabase = storageDatabase;
			mpAdditionalData.UsageInfo = usageInfo;
			mpAdditionalData.UsageInfoException = usageInfoException;
			mpAdditionalData.LinkedMailbox = linkedMailbox;
			// This goes through the property rather than the field, so a null list is saved as an
			// empty array.
			mpAdditionalData.LinkedMailboxTrustedDomains = LinkedMailboxTrustedDomains;
		}

		internal override ExchangeParameter CreateDeferredParameter(string parameterName)
		{
			// Note that current implementation supports only CalendarPermission deffered parameter.
			// if you are going to add new deferred parameter, you need to adapt the code below 
			if (parameterName == CalendarPermissionsName)
			{
				return new AdmExchangeCalendarPermissionsValueParameter("adm-MsExchMailboxCalendarPermissions");
			}
			else
			{
				return base.CreateDeferredParameter(parameterName);
			}
		}

		internal override void AddParameterNamesForDeferredCreation(IList<string> container)
		{
			base.AddParameterNamesForDeferredCreation(container);
			// The list is a fixed, non-empty array set by its initializer, so the null check
			// guards only against later reassignment.
			if (deferredParameterNames != null)
			{
				foreach (string parameterName in deferredParameterNames)
				{
					container.Add(parameterName);
				}
			}
		}

		internal override bool IsParameterDeferred(string parameterName)
		{
			if (base.IsParameterDeferred(parameterName))
			{
				return true;
			}
			else
			{
				// Membership is an exact, case-sensitive match on the name.
				return deferredParameterNames != null && Array.IndexOf<string>(deferredParameterNames, parameterName) >= 0;
			}
		}

		/// <summary>
		/// Configuration for the Out of Office (automatic reply messages) feature.
		/// </summary>
		internal AdmExchangeMailboxAutoReplyConfiguration AutoReplyConfigurationInternal
		{
			get { return ((AutoReplyConfigurationValueParameter)Parameters[AutoReplyConfigurationName]).ValueInternal; }
			set { ((AutoReplyConfigurationValueParameter)Parameters[AutoReplyConfigurationName]).ValueInternal = value; }
		}

		/// <summary>
		/// Returns an exception which occurred while trying to retrieve the auto reply configuration from Active Directory.
		/// </summary>
		internal DirectoryComException GetAutoReplyConfigurationException
		{
			get { return Parameters[AutoReplyConfigurationName].GetValueException; }
			set { Parameters[AutoReplyConfigurationName].GetValueException = value; }
		}

		/// <summary>
		/// Calendar settings
		/// </summary>
		internal AdmExchangeMailboxCalendarSettings CalendarSettingsInternal
		{
			get { return ((MailboxCalendarSettingsValueParameter)Parameters[CalendarSettingsName]).ValueInternal; }
			set { ((MailboxCalendarSettingsValueParameter)Parameters[CalendarSettingsName]).ValueInternal = value; }
		}

		/// <summary>
		/// Returns an exception which occurred while trying to retrieve the calendar settings from Active Directory.
		/// </summary>
		internal DirectoryComException GetCalendarSettingsException
		{
			get { return Parameters[CalendarSettingsName].GetValueException; }
			set { Parameters[CalendarSettingsName].GetValueException = value; }
		}

		/// <summary>
		/// The permissions on the mailbox.
		/// </summary>
		/// <remarks>Only users and groups can be added to this collection</remarks>
		internal AdmExchangeMailboxRights MailboxRightsInternal
		{
			get { return ((MailboxRightsValueParameter)Parameters[MailboxRightsName]).ValueInternal; }
			set { ((MailboxRightsValueParameter)Parameters[MailboxRightsName]).ValueInternal = value; }
		}

		/// <summary>
		/// Returns an exception which occurred while trying to retrieve the mailbox rights from Active Directory.
		/// </summary>
		internal DirectoryComException GetMailboxRightsException
		{
			get { return Parameters[MailboxRightsName].GetValueException; }
			set { Parameters[MailboxRightsName].GetValueException = value; }
		}

		internal AdmObjectReference SharingPolicyInternal
		{
			get { return ((AdmObjectReferenceValueParameter)Parameters[SharingPolicyName]).ValueInternal; }
			set { ((AdmObjectReferenceValueParameter)Parameters[SharingPolicyName]).ValueInternal = value; }
		}

		internal AdmObjectReference ManagedFolderMailboxPolicyInternal
		{
			get { return ((AdmObjectReferenceValueParameter)Parameters[ManagedFolderMailboxPolicyName]).ValueInternal; }
			set
			{
				((AdmObjectReferenceValueParameter)Parameters[ManagedFolderMailboxPolicyName]).ValueInternal = value;
				// ManagedFolderMailboxPolicy and RetentionPolicy are mutually exclusive,
				// reset the corresponding parameter value
				Parameters[RetentionPolicyName].Reset();
			}
		}

		internal AdmObjectReference RoleAssignmentPolicyInternal
		{
			get { return ((AdmObjectReferenceValueParameter)Parameters[RoleAssignmentPolicyName]).ValueInternal; }
			set { ((AdmObjectReferenceValueParameter)Parameters[RoleAssignmentPolicyName]).ValueInternal = value; }
		}

		internal AdmObjectReference AddressBookPolicyInternal
		{
			get { return ((AdmObjectReferenceValueParameter)Parameters[AddressBookPolicyName]).ValueInternal; }
			set { ((AdmObjectReferenceValueParameter)Parameters[AddressBookPolicyName]).ValueInternal = value; }
		}

		/// <summary>
		/// Retention policy that applies to the user mailbox.
		/// </summary>
		public AdmObjectReference RetentionPolicyInternal
		{
			get { return ((AdmObjectReferenceValueParameter)Parameters[RetentionPolicyName]).ValueInternal; }
			set
			{
				((AdmObjectReferenceValueParameter)Parameters[RetentionPolicyName]).ValueInternal = value;
				// ManagedFolderMailboxPolicy and RetentionPolicy are mutually exclusive,
				// reset the corresponding parameter value
				Parameters[ManagedFolderMailboxPolicyName].Reset();
			}
		}

		/// <summary>
		/// Gets or sets the Exchange mailbox database name.
		/// </summary>
		/// <remarks>This parameter doesn't return inherited value</remarks>
		internal string StorageDatabaseInternal
		{
			// Callers never see null. A missing database name reads as an empty string.
			get { return storageDatabase == null ? string.Empty : storageDatabase; }
			set { storageDatabase = value; }
		}

		internal AdmExchangeMailboxFeatureCollection MailboxFeaturesInternal
		{
			get
			{
				return (AdmExchangeMailboxFeatureCollection)ParameterContainers[MailboxFeaturesName];
			}
		}

		/// <summary>
		/// Gets <see cref="AdmExchangeStorageQuotas"/> object. 
		/// </summary>
		internal AdmExchangeStorageQuotas StorageQuotasInternal
		{
			get
			{
				return (AdmExchangeStorageQuotas)ParameterContainers[StorageQuotasName];
			}
		}

		internal AdmExchangeMailboxUsageInfo UsageInfoInternal
		{
			get { return usageInfo; }
			set
			{
				// The value and the exception are kept mutually exclusive. Setting a non-null
				// value clears the stored failure, but setting null leaves any failure in place.
				usageInfo = value;
				if (value != null)
				{
					usageInfoException = null;
				}
			}
		}

		internal Exception UsageInfoException
		{
			get { return usageInfoException; }
			set
			{
				// A non-null failure discards cached usage, so the public getter throws instead of
				// returning stale data.
				usageInfoException = value;
				if (value != null)
				{
					usageInfo = null;
				}
			}
		}

		/// <summary>
		/// Collection of additional calendar permissions.
		/// </summary>
		internal AdmExchangeCalendarPermissionModificationCollection CalendarPermissionsInternal
		{
			// GetParameterSafe creates the deferred parameter if needed, so reading this value
			// never fails on a missing entry.
			get { return ((AdmExchangeCalendarPermissionsValueParameter)GetParameterSafe(CalendarPermissionsName)).ValueInternal; }
			set { ((AdmExchangeCalendarPermissionsValueParameter)GetParameterSafe(CalendarPermissionsName)).ValueInternal = value; }
		}

		/// <summary>
		/// References to the linked mailbox.
		/// </summary>
		internal AdmObjectReference LinkedMailboxInternal
		{
			get { return linkedMailbox; }
			set { linkedMailbox = value; }
		}

		/// <summary>
		/// The list of domains trusted by the linked mailbox. 
		/// </summary>
		internal string[] LinkedMailboxTrustedDomainsInternal
		{
			get
			{
				if (linkedMailboxTrustedDomains == null)
				{
					// The empty array is created lazily and stored, so every later read returns
					// the same instance.
					linkedMailboxTrustedDomains = Array.Empty<string>();
				}
				return linkedMailboxTrustedDomains;
			}
			set { linkedMailboxTrustedDomains = value; }
		}
		/// <summary>
		/// Returns an exception which occurred while trying to retrieve the calendar permissions from Active Directory.
		/// </summary>
		internal DirectoryComException GetCalendarPermissionsException
		{
			// Like the other calendar permission accessors, this creates the deferred parameter on
			// first use.
			get { return GetParameterSafe(CalendarPermissionsName).GetValueException; }
			set { GetParameterSafe(CalendarPermissionsName).GetValueException = value; }
		}

		private MailboxPermissionLoaderProxy LoaderProxy
		{
			get
			{
				// The proxy is built lazily and is not serialized. It stays null while there is no
				// Loader, and the cast requires the Loader to implement
				// IExchangeMailboxParametersLoader.
				if (loaderProxy == null && Loader != null)
				{
					loaderProxy = new MailboxPermissionLoaderProxy((IExchangeMailboxParametersLoader)Loader);
				}
				return loaderProxy;
			}
		}
	}
}
