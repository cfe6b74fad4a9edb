/*
 * Static helpers behind the group object's member and rule-based-membership operations, called by
 * AdmGroupPipelined with the group itself. Adding, removing and "update now" write one attribute
 * with PutEx or Put and then call SetInfoEx with only that attribute name. The membership type,
 * rules and schedule setters only call Put, with no SetInfoEx here. Rules and schedules are stored
 * as XML strings, converted to and from UTF-8 bytes. Update status combines the group's own
 * rule-based update state with that of the on-premises source when the group is an Entra ID group
 * synced from on-premises.
 */
using System;
using Daldalio.Adaxes.Adsi.RuleBasedGroups;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.BusinessUnits;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
	internal static class AdmGroupHelper
	{
		public static void AddMember(IAdmGroup group, string newObject)
		{
			// The string is parsed so that the overload below can choose between the DN and the
			// full path form.
			var newObjectPath = new AdsPath(newObject);
			AddMember(group, newObjectPath);
		}

		public static void AddMember(IAdmGroup group, AdsPath objectPath)
		{
			//  According ADSI documentation: "The valid values for pszADsPath are relative, ADsPath or LDAP format."
			//  However, AD LDS accepts only ADsPath and LDAP paths.
			//  So when we remove a member, we should use DN as object path because this is suitable for all situations.
			var newMember = (objectPath.PathType == AdsPathType.DN) ? objectPath.DN : objectPath.Path;

			// ADS_PROPERTY_APPEND adds the one value to the existing list of members. SetInfoEx,
			// given only "member", then writes that attribute.
			group.PutEx(
				ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND,
				"member",
				new object[] { newMember });

			((IAdmTop)group).SetInfoEx(new[] { "member" });
		}

		public static void RemoveMember(IAdmGroup group, string objectToRemove)
		{
			// Remove the member
			var adsPath = new AdsPath(objectToRemove);
			// This uses the same DN-or-full-path choice as AddMember, so the delete value is in
			// the same form as an appended one.
			var memberToRemove = (adsPath.PathType == AdsPathType.DN) ? adsPath.DN : adsPath.Path;

			group.PutEx(
				ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE,
				"member",
				new object[] { memberToRemove });

			((IAdmTop)group).SetInfoEx(new[] { "member" });
		}

		/// <summary>
		/// Throws for a null or empty member. Membership is tested with Compare on "member", not by
		/// listing the members.
		/// </summary>
		public static bool IsMember(IAdmObject obj, string member)
		{
			// Member can be specified as either distinguished name, canonical name, or ADs path
			ExceptionHelper.ThrowIfNullOrEmpty(member, "member");

			var memberPath = new AdsPath(member);
			// A DN such as "CN=User1,OU=Staff,DC=corp,DC=local" is compared as the bare DN. Any
			// other form is compared as the full ADs path.
			return (memberPath.PathType == AdsPathType.DN)
				? obj.Compare("member", memberPath.DN)
				: obj.Compare("member", memberPath.Path);
		}

		public static ADM_GROUPMEMBERSHIPTYPE_ENUM GetMembershipType(IAdmObject group)
		{
			ExceptionHelper.ThrowIfNull(group, nameof(group));

			// If the group has no "adm-GroupMembershipType" value, it reads as 0, the manual
			// membership type.
			return (ADM_GROUPMEMBERSHIPTYPE_ENUM)group.GetAttributeValue<int>(
				"adm-GroupMembershipType",
				0  //  0 is lowest enum's value, and means manual membership
			);
		}

		/// <summary>
		/// Gives the same result as the object overload, with the same default of 0, but reads from
		/// a property list.
		/// </summary>
		public static ADM_GROUPMEMBERSHIPTYPE_ENUM GetMembershipType(IAdmPropertyList propertyList)
		{
			ExceptionHelper.ThrowIfNull(propertyList, nameof(propertyList));

			return (ADM_GROUPMEMBERSHIPTYPE_ENUM)propertyList.GetAttributeValue<int>(
				"adm-GroupMembershipType",
				0  //  0 is lowest enum's value, and means manual membership
			);
		}

		public static void SetMembershipType(IAdmObject group, ADM_GROUPMEMBERSHIPTYPE_ENUM value)
		{
			ExceptionHelper.ThrowIfNull(group, nameof(group));
			// The value is validated against the enum before it is stored as an int. The value is
			// only staged with Put.
			ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_GROUPMEMBERSHIPTYPE_ENUM), value);

			((IADs)group).Put("adm-GroupMembershipType", (int)value);
		}

		public static IAdmBusinessUnitMembershipRules GetMembershipRules(IAdmObject group)
		{
			ExceptionHelper.ThrowIfNull(group, nameof(group));

			// If the rules attribute is absent, null bytes are passed on to
			// DeserializeMembershipRules.
			var serializedRules = group.GetAttributeValue<string>("adm-GroupMembershipRulesXml", null);
			var serializedRulesBytes = serializedRules != null ? System.Text.Encoding.UTF8.GetBytes(serializedRules) : null;

			return AdmBusinessUnitHelper.DeserializeMembershipRules(group, null, serializedRulesBytes);
		}

		public static void SetMembershipRules(IAdmObject group, IAdmBusinessUnitMembershipRules membershipRules)
		{
			ExceptionHelper.ThrowIfNull(group, nameof(group));
			ExceptionHelper.ThrowIfNull(membershipRules, nameof(membershipRules));

			// Unsorted rules are sorted in place, so the stored XML always holds the rules in
			// sorted order.
			if (!membershipRules.Sorted)
			{
				membershipRules.Sort();
			}

			var serializedRulesBytes = AdmBusinessUnitHelper.SerializeMembershipRules(membershipRules);
			// If serialization yields null, null is stored in the attribute.
			var serializedRules = serializedRulesBytes != null ? System.Text.Encoding.UTF8.GetString(serializedRulesBytes) : null;
			
			((IADs)group).Put("adm-GroupMembershipRulesXml", serializedRules);
		}

		public static IAdmRecurrencePattern GetMembershipUpdateSchedule(IAdmObject group)
		{
			ExceptionHelper.ThrowIfNull(group, nameof(group));

			var serializedSchedule = group.GetAttributeValue<string>("adm-GroupMembershipUpdateScheduleXml", null);
			// If no schedule is stored, the result is null, not a default pattern.
			if (serializedSchedule == null)
			{
				return null;
			}

			var scheduleBytes = System.Text.Encoding.UTF8.GetBytes(serializedSchedule);
			return (IAdmRecurrencePattern)XmlSerializationHelper.DeserializeObject(scheduleBytes);
		}

		public static void SetMembershipUpdateSchedule(IAdmObject group, IAdmRecurrencePattern schedule)
		{
			ExceptionHelper.ThrowIfNull(group, nameof(group));
			ExceptionHelper.ThrowIfNull(schedule, nameof(schedule));

			var scheduleBytes = XmlSerializationHelper.SerializeObject(schedule);
			var serializedSchedule = scheduleBytes != null ? System.Text.Encoding.UTF8.GetString(scheduleBytes) : null;

			((IADs)group).Put("adm-GroupMembershipUpdateScheduleXml", serializedSchedule);
		}

		public static DateTime GetMembershipLastUpdateDateUtc(IAdmObject group)
		{
			ExceptionHelper.ThrowIfNull(group, nameof(group));

			var timestamp = group.GetAttributeValue<IADsLargeInteger>("adm-GroupMembershipLastUpdateDate", (IADsLargeInteger)null);
			// An absent, unspecified or "never" timestamp becomes DateTime.MinValue.
			// GetUpdateMembershipStatus treats that value as "never updated".
			if (timestamp == null || AdsLargeInteger.IsUnspecified(timestamp) || AdsLargeInteger.IsNever(timestamp))
			{
				return DateTime.MinValue;
			}

			return AdsiConvert.ToDateTimeUtc(timestamp);
		}

		public static IAdmUpdateGroupMembersStatus GetUpdateMembershipStatus(IAdmObject group)
		{
			// IsGroupMembershipUpdating may already redirect to the sync source, but
			// LastUpdateDateUtc is always the group's own value.
			var status = new AdmUpdateGroupMembersStatus()
			{
				Updating = IsGroupMembershipUpdating(group),
				LastUpdateDateUtc = GetMembershipLastUpdateDateUtc(group)
			};

			// The Entra ID sync check runs on the non-pipelined object.
			var admObject = group.AsNonPipelined();
			if (IsAzureSyncedGroup(admObject, out var syncSourceAdmObject))
			{
				var syncSourceLastUpdateDateUtc = GetMembershipLastUpdateDateUtc(syncSourceAdmObject);

				// A sync is only flagged when the on-premises source has actually been updated at
				// least once.
				if (syncSourceLastUpdateDateUtc != DateTime.MinValue)
				{
					var entraIdLastSyncDateUtc = admObject.GetAttributeValue<DateTime>("onPremisesLastSyncDateTime", DateTime.MinValue);

					// Example: the source was updated at 10:00 and onPremisesLastSyncDateTime is
					// 09:30, so EntraIdSyncRequired is set. A missing sync time (MinValue) also
					// sets it.
					if (entraIdLastSyncDateUtc == DateTime.MinValue || entraIdLastSyncDateUtc < syncSourceLastUpdateDateUtc)
					{
						status.EntraIdSyncRequired = true;
					}
				}
			}

			return status;
		}

		public static TimeSpan GetMembershipLastUpdateDuration(IAdmObject group)
		{
			ExceptionHelper.ThrowIfNull(group, nameof(group));

			var duration = group.GetAttributeValue<IADsLargeInteger>("adm-GroupMembershipLastUpdateDuration", (IADsLargeInteger)null);
			// The large integer is taken as TimeSpan ticks (100 ns units). If the attribute is
			// absent, the duration is zero.
			long ticks = duration == null ? 0 : AdsLargeInteger.ToInt64(duration);
			return new TimeSpan(ticks);
		}

		public static bool IsGroupMembershipUpdating(IAdmObject group)
		{
			ExceptionHelper.ThrowIfNull(group, nameof(group));

			// For a synced Entra ID group, the updating state comes from its on-premises source.
			// The result is false if that source is not an IAdmGroup2.
			if (IsAzureSyncedGroup(group, out var syncSourceAdmObject))
			{
				return (syncSourceAdmObject is IAdmGroup2 syncSourceGroup2) && syncSourceGroup2.IsGroupMembershipUpdating();
			}

			// Any other group asks the rule-based group manager.
			return RuleBasedGroupManager.Instance.IsGroupUpdating(group);
		}

		/// <summary>
		/// Unlike the other setters, this commits the "adm-GroupMembershipUpdateNow" flag at once
		/// through SetInfoEx.
		/// </summary>
		public static void UpdateMembershipNow(IAdmObject group)
		{
			ExceptionHelper.ThrowIfNull(group, nameof(group));

			((IADs)group).Put("adm-GroupMembershipUpdateNow", true);
			((IAdmTop)group).SetInfoEx(new object[] { "adm-GroupMembershipUpdateNow" });
		}

		/// <summary>
		/// Returns true only for an Azure AD directory object whose onPremisesSyncEnabled is true
		/// and whose sync source resolves. syncSource is null on every false path.
		/// </summary>
		public static bool IsAzureSyncedGroup(IAdmObject admObj, out IAdmObject syncSource)
		{
			syncSource = null;

			if (((IAdmTop)admObj).DirectoryType != DirectoryType.AzureAD)
			{
				return false;
			}

			var isSyncEnabled = admObj.GetAttributeValue<bool>("onPremisesSyncEnabled", false);

			if (!isSyncEnabled)
			{
				return false;
			}

			syncSource = admObj.GetOnPremiseSyncSource(true);
			return syncSource != null;
		}
	}
}
