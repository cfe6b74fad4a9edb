using Newtonsoft.Json;

using System;

namespace Daldalio.Adaxes.Web.Common.Configuration.Exchange.Parts
{
	/// <summary>
	/// Provides access to settings connected with the Exchange Policies management.
	/// </summary>
	[Serializable]
	public class ExchangePoliciesSettings : ExchangePropertiesSettingsContainer
	{
		/// <summary>
		/// These keys are the names under which each flag is stored in the base container, so
		/// renaming one loses values already saved under the old name.
		/// </summary>
		private const string addressBookPolicyEnabledKey = "addressBookPolicyEnabled";
		private const string managedFolderPolicyEnabledKey = "managedFolderPolicyEnabled";
		private const string retentionPolicyEnabledKey = "retentionPolicyEnabled";
		private const string roleAssignmentPolicyEnabledKey = "roleAssignmentPolicyEnabled";
		private const string sharingPolicyEnabledKey = "sharingPolicyEnabled";

		/// <summary>
		/// Creates a new instance of the <see cref="ExchangePoliciesSettings"/> class with disabled features.
		/// </summary>
		public ExchangePoliciesSettings() : base(false)
		{
		}

		/// <summary>
		/// Creates a new instance of the <see cref="ExchangePoliciesSettings"/> class.
		/// </summary>
		/// <param name="addressBookPolicyEnabled">Indicates whether management of address book policies is enabled in the settings.</param>
		/// <param name="managedFolderPolicyEnabled">Indicates whether management of managed folder policies is enabled in the settings.</param>
		/// <param name="retentionPolicyEnabled">Indicates whether management of retention policies is enabled in the settings.</param>
		/// <param name="roleAssignmentPolicyEnabled">Indicates whether management of role assignment policies is enabled in the settings.</param>
		/// <param name="sharingPolicyEnabled">Indicates whether management of sharing policies is enabled in the settings.</param>
		[JsonConstructor]
		public ExchangePoliciesSettings(bool addressBookPolicyEnabled, bool managedFolderPolicyEnabled, bool retentionPolicyEnabled, bool roleAssignmentPolicyEnabled, bool sharingPolicyEnabled)
			: base(enabled: true)
		{
			// This constructor passes enabled true to the base, while the parameterless one passes
			// false, so JSON-read settings always count as enabled.
			AddressBookPolicyEnabled = addressBookPolicyEnabled;
			ManagedFolderPolicyEnabled = managedFolderPolicyEnabled;
			RetentionPolicyEnabled = retentionPolicyEnabled;
			RoleAssignmentPolicyEnabled = roleAssignmentPolicyEnabled;
			SharingPolicyEnabled = sharingPolicyEnabled;
		}

		/// <summary>
		/// Changes the current settings using the settings supplied.
		/// </summary>
		/// <param name="instance">The settings object used for changing the current settings.</param>
		protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
		{
			// The null check has to come before the cast, because casting null would not fail and
			// the reads below would then throw a less clear exception.
			if (instance == null)
			{
				throw new ArgumentNullException("instance");
			}

			// The cast throws InvalidCastException if a container of another derived type is
			// passed, so merging is only meaningful between two policy settings objects.
			var otherSettings = (ExchangePoliciesSettings)instance;

			// Merging is a logical OR, so a policy enabled in either object stays enabled and a
			// merge can never turn one off; the order of these lines does not matter.
			ManagedFolderPolicyEnabled |= otherSettings.ManagedFolderPolicyEnabled;
			SharingPolicyEnabled |= otherSettings.SharingPolicyEnabled;
			RoleAssignmentPolicyEnabled |= otherSettings.RoleAssignmentPolicyEnabled;
			RetentionPolicyEnabled |= otherSettings.RetentionPolicyEnabled;
			AddressBookPolicyEnabled |= otherSettings.AddressBookPolicyEnabled;
		}

		/// <summary>
		/// Gets a value that indicates whether management of managed folder policies is enabled in the settings.
		/// </summary>
		public bool ManagedFolderPolicyEnabled
		{
			// The value is read through the base container by key on each access rather than held
			// in a field, so the key constant is the only link to the stored value.
			get { return GetSettings<bool>(managedFolderPolicyEnabledKey); }
			private set { SetSettings(managedFolderPolicyEnabledKey, value); }
		}

		/// <summary>
		/// Gets a value that indicates whether management of sharing policies is enabled in the settings.
		/// </summary>
		public bool SharingPolicyEnabled
		{
			get { return GetSettings<bool>(sharingPolicyEnabledKey); }
			private set { SetSettings(sharingPolicyEnabledKey, value); }
		}

		/// <summary>
		/// Gets a value that indicates whether management of role assignment policies is enabled is the settings.
		/// </summary>
		public bool RoleAssignmentPolicyEnabled
		{
			get { return GetSettings<bool>(roleAssignmentPolicyEnabledKey); }
			private set { SetSettings(roleAssignmentPolicyEnabledKey, value); }
		}

		/// <summary>
		/// Gets a value that indicates whether management of retention policies is enabled in the settings.
		/// </summary>
		public bool RetentionPolicyEnabled
		{
			get { return GetSettings<bool>(retentionPolicyEnabledKey); }
			private set { SetSettings(retentionPolicyEnabledKey, value); }
		}

		/// <summary>
		/// Gets a value that indicates whether management of address book policies is enabled in the settings.
		/// </summary>
		public bool AddressBookPolicyEnabled
		{
			get { return GetSettings<bool>(addressBookPolicyEnabledKey); }
			private set { SetSettings(addressBookPolicyEnabledKey, value); }
		}
	}
}
