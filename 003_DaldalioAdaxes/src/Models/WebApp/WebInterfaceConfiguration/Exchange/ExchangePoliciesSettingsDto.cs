/*
 * Five Exchange policy switches kept in the base container's dictionary. Merging ORs each switch
 * with the other instance's, so the result is the union of the enabled policies.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
	public class ExchangePoliciesSettingsDto : ExchangePropertiesSettingsContainer
	{
		public bool ManagedFolderPolicyEnabled
		{
			get { return GetSettings("managedFolderPolicyEnabled"); }
			set { SetSettings("managedFolderPolicyEnabled", value); }
		}

		public bool SharingPolicyEnabled
		{
			get { return GetSettings("sharingPolicyEnabled"); }
			set { SetSettings("sharingPolicyEnabled", value); }
		}

		public bool RoleAssignmentPolicyEnabled
		{
			get { return GetSettings("roleAssignmentPolicyEnabled"); }
			set { SetSettings("roleAssignmentPolicyEnabled", value); }
		}

		public bool RetentionPolicyEnabled
		{
			get { return GetSettings("retentionPolicyEnabled"); }
			set { SetSettings("retentionPolicyEnabled", value); }
		}

		public bool AddressBookPolicyEnabled
		{
			get { return GetSettings("addressBookPolicyEnabled"); }
			set { SetSettings("addressBookPolicyEnabled", value); }
		}

		protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
		{
			if (instance == null)
			{
				throw new ArgumentNullException("instance");
			}

			// The cast requires another ExchangePoliciesSettingsDto; any other container type
			// throws InvalidCastException.
			ExchangePoliciesSettingsDto instanceCasted = (ExchangePoliciesSettingsDto)instance;

			// Writing through the setters stores all five keys, even false ones, and a switch that
			// is true on either side ends up true.
			ManagedFolderPolicyEnabled |= instanceCasted.ManagedFolderPolicyEnabled;
			SharingPolicyEnabled |= instanceCasted.SharingPolicyEnabled;
			RoleAssignmentPolicyEnabled |= instanceCasted.RoleAssignmentPolicyEnabled;
			RetentionPolicyEnabled |= instanceCasted.RetentionPolicyEnabled;
			AddressBookPolicyEnabled |= instanceCasted.AddressBookPolicyEnabled;
		}
	}
}
