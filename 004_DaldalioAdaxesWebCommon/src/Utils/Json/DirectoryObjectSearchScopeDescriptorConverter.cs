/*
 * Turns a JSON search scope descriptor into one of twelve concrete descriptor classes, chosen by
 * the value of its "DescriptorType" property. The base converter does the lookup, the
 * deserialization and the error reporting.
 */
using System;
using Newtonsoft.Json;
using Daldalio.Adaxes.Web.Common.Directory.Search;

namespace Daldalio.Adaxes.Web.Common.Utils.Json
{
	public class DirectoryObjectSearchScopeDescriptorConverter :
		AbstractClassConverter<DirectoryObjectSearchScopeDescriptor, DirectoryObjectSearchScopeDescriptorType>
	{
		protected override String PropertyName
		{
			// The base class matches this name case-insensitively, so "descriptorType" in a
			// request is found as well.
			get { return "DescriptorType"; }
		}

		protected override Type TryDetermineType(DirectoryObjectSearchScopeDescriptorType typeId)
		{
			switch (typeId)
			{
				case DirectoryObjectSearchScopeDescriptorType.Generic:
					return typeof (GenericSearchScopeDescriptor);
				case DirectoryObjectSearchScopeDescriptorType.Containers:
					return typeof (ContainersSearchScopeDescriptor);
				case DirectoryObjectSearchScopeDescriptorType.EditExchangeProperty:
					return typeof (EditExchangePropertySearchScopeDescriptor);
				case DirectoryObjectSearchScopeDescriptorType.GroupTypes:
					return typeof (GroupTypesSearchScopeDescriptor);
				case DirectoryObjectSearchScopeDescriptorType.PossibleParentGroups:
					return typeof (PossibleParentGroupsSearchScopeDescriptor);
				case DirectoryObjectSearchScopeDescriptorType.DirectParentGroups:
					return typeof (DirectParentGroupsSearchScopeDescriptor);
				case DirectoryObjectSearchScopeDescriptorType.GroupMemberTypes:
					return typeof (GroupMemberTypesSearchScopeDescriptor);
				case DirectoryObjectSearchScopeDescriptorType.PossibleGroupMembers:
					return typeof (PossibleGroupMembersSearchScopeDescriptor);
				case DirectoryObjectSearchScopeDescriptorType.LockedOutAccounts:
					return typeof (LockedOutAccountsSearchScopeDescriptor);
				case DirectoryObjectSearchScopeDescriptorType.DirectoryAccounts:
					return typeof (DirectoryAccountsSearchScopeDescriptor);
				case DirectoryObjectSearchScopeDescriptorType.ExchangeRecipients:
					return typeof (ExchangeRecipientsSearchScopeDescriptor);
				case DirectoryObjectSearchScopeDescriptorType.TotpEnrolledAccounts:
					return typeof (TotpEnrolledAccountsSearchScopeDescriptor);
				// Any enum value without a case here returns null, and the base class then throws
				// a BadRequest WebApiException naming the value and its JSON line and position.
				default:
					return null;
			}
		}
	}
}
