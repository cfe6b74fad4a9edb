/*
 * Visits a user's granted role permissions and turns them into the set of Exchange operations the
 * user may perform. Write-property grants become per-property operations, or every operation when
 * all Exchange properties are covered. Control-access grants become mailbox operations chosen by
 * extended right or by target class. The set only grows as permissions are processed, and visiting
 * stops early once every defined operation is present. AllowedOperations exposes the accumulated
 * set.
 */
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using RolePermissionAccessMask = Daldalio.Adaxes.Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM;

namespace Daldalio.Adaxes.AccessControl;

internal class CollectAllowedExchangeOperationsVisitor : CollectGrantedPermissionVisitor
{
	public CollectAllowedExchangeOperationsVisitor
	(
		AccessToken accessToken,
		System.Collections.Generic.IEnumerable<string> acceptableObjectTypes,
		Directory.Schema.IServiceDirectorySchema serviceSchema
	) : base(accessToken, acceptableObjectTypes, serviceSchema)
	{
		// Copies the members of the Exchange property set into a private set. Removals made as
		// individual property grants arrive therefore do not alter the shared map.
		allExchangePropertyGuids = [.. AccessControlQueries.PropertySetsMap[Ldap.PropertySets.ExchangeProperties]];
		allowedOperations = [];
	}

	/// <summary>
	/// Only write-property and control-access bits can yield Exchange operations, so permissions
	/// with neither are skipped.
	/// </summary>
	protected override bool CanPermissionBeIgnored(RolePermission rolePermission)
	{
		return !rolePermission.AccessMask.HasFlag(RolePermissionAccessMask.ADS_RIGHT_DS_WRITE_PROP)
			&& !rolePermission.AccessMask.HasFlag(RolePermissionAccessMask.ADS_RIGHT_DS_CONTROL_ACCESS);
	}

	protected override void ProcessAllowRolePermission(RolePermission rolePermission)
	{
		if (rolePermission.AccessMask.HasFlag(RolePermissionAccessMask.ADS_RIGHT_DS_WRITE_PROP))
		{
			ProcessAllowWritePropertyPermission(rolePermission);
		}
		if (rolePermission.AccessMask.HasFlag(RolePermissionAccessMask.ADS_RIGHT_DS_CONTROL_ACCESS))
		{
			ProcessAllowExtendedRightPermission(rolePermission);
		}
		// Once the set holds as many operations as the enum defines, further permissions cannot
		// add anything, so visiting is broken off.
		if (allowedOperations.Count == System.Enum.GetValues(typeof(ADM_EXCHANGEOPS_ENUM)).Length)
		{
			BreakVisiting();
		}
	}

	public System.Collections.Generic.HashSet<ADM_EXCHANGEOPS_ENUM> AllowedOperations
	{
		get
		{
			return allowedOperations;
		}
	}

	/// <summary>
	/// Maps one write-property grant to operations. An empty ObjectType means the grant covers
	/// every property, and the target class then decides how much is added. Any other class adds
	/// nothing.
	/// </summary>
	private void ProcessAllowWritePropertyPermission(RolePermission rolePermission)
	{
		// For generic recipient classes or no class restriction, this also adds the
		// modify-Exchange-properties operation. The listed mailbox classes get only the
		// per-property operations.
		if (rolePermission.ObjectType == Guid.Empty)
		{
			if
			(
				rolePermission.InheritedObjectType == Guid.Empty
				|| rolePermission.InheritedObjectType == Ldap.ObjectClassGuids.Group
				|| rolePermission.InheritedObjectType == Ldap.ObjectClassGuids.Contact
				|| rolePermission.InheritedObjectType == Ldap.ObjectClassGuids.User
				|| rolePermission.InheritedObjectType == Ldap.ObjectClassGuids.InetOrgPerson
			)
			{
				AddExchangeOperationsForAllExchangeProperties();
			}
			else if
			(
				rolePermission.InheritedObjectType == Ldap.ObjectClassGuids.AdmLinkedMailbox
				|| rolePermission.InheritedObjectType == Ldap.ObjectClassGuids.AdmEquipmentMailbox
				|| rolePermission.InheritedObjectType == Ldap.ObjectClassGuids.AdmRoomMailbox
				|| rolePermission.InheritedObjectType == Ldap.ObjectClassGuids.AdmPublicFolderMailbox
				|| rolePermission.InheritedObjectType == Ldap.ObjectClassGuids.AdmSystemMailbox
			)
			{
				// Unlike AddExchangeOperationsForAllExchangeProperties, this leaves out
				// ADM_EXCHANGEOPS_MOD_EXCHANGE_PROPERTIES for these mailbox classes.
				allowedOperations.UnionWith(Adsi.Exchange.AdmExchangeAllowedOperationsInfoHelper.PropertyNames2OperationsMap.Values);
			}
		}
		else
		{
			// A property GUID without an entry in the map adds no single operation, but it can
			// still count towards the full property set below.
			if (Adsi.Exchange.AdmExchangeAllowedOperationsInfoHelper.PropertyNames2OperationsMap.TryGetValue(rolePermission.ObjectType, out ADM_EXCHANGEOPS_ENUM op))
			{
				allowedOperations.Add(op);
			}
			// Grants on the individual properties add up to the whole set. Example: with set {P1,
			// P2}, a grant on P1 leaves one member, and a grant on P2 then empties it, so all
			// property operations are added. A repeated grant on P1 returns false from Remove and
			// triggers nothing.
			if (allExchangePropertyGuids.Remove(rolePermission.ObjectType) && allExchangePropertyGuids.Count == 0)
			{
				AddExchangeOperationsForAllExchangeProperties();
			}
		}
		// Runs after every write-property grant. Holding the primary SIP address operation always
		// implies the modify-SIP operation as well.
		if (allowedOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SL_PRIMARY_SIP_ADDR))
		{
			allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MOD_SIP_WITH_SL);
		}
	}

	/// <summary>
	/// With an empty ObjectType the grant covers every extended right, so the set added depends on
	/// the inherited class. A specific ObjectType instead maps one right to its operations,
	/// whatever the inherited class.
	/// </summary>
	private void ProcessAllowExtendedRightPermission(RolePermission rolePermission)
	{
		// Inherited classes not listed in any branch below add no operation.
		if (rolePermission.ObjectType == Guid.Empty)
		{
			// Exchange Extended Rights (can be applied only to user objects).
			if (rolePermission.InheritedObjectType == Guid.Empty)
			{
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MAILENABLE);
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MAILDISABLE);
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CREATE_MAILBOX);
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_DELETE_MAILBOX);
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MOVE_MAILBOX);
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_REGULARMAILBOX);
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_SHAREDMAILBOX);
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_ROOMMAILBOX);
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_EQUIPMENTMAILBOX);
			}
			// Exchange Limited Access Extended Rights.
			else if (rolePermission.InheritedObjectType == Ldap.ObjectClassGuids.Group || rolePermission.InheritedObjectType == Ldap.ObjectClassGuids.Contact)
			{
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MAILENABLE);
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MAILDISABLE);
			}
			// Exchange Me-Only Extended Rights.
			else if (rolePermission.InheritedObjectType == Ldap.ObjectClassGuids.User || rolePermission.InheritedObjectType == Ldap.ObjectClassGuids.InetOrgPerson)
			{
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MAILENABLE);
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MAILDISABLE);
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CREATE_MAILBOX);
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_DELETE_MAILBOX);
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MOVE_MAILBOX);
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_REGULARMAILBOX);
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_SHAREDMAILBOX);
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_ROOMMAILBOX);
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_EQUIPMENTMAILBOX);
			}
			// Exchange Me-Only Limited Access Extended Rights.
			else if
			(
				rolePermission.InheritedObjectType == Ldap.ObjectClassGuids.AdmLinkedMailbox
				|| rolePermission.InheritedObjectType == Ldap.ObjectClassGuids.AdmEquipmentMailbox
				|| rolePermission.InheritedObjectType == Ldap.ObjectClassGuids.AdmRoomMailbox
			)
			{
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_DELETE_MAILBOX);
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MOVE_MAILBOX);
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_REGULARMAILBOX);
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_SHAREDMAILBOX);
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_ROOMMAILBOX);
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_EQUIPMENTMAILBOX);
			}
			// Exchange Me-Only Limited Access Extended Rights without the Establish SMTP Address right.
			else if
			(
				rolePermission.InheritedObjectType == Ldap.ObjectClassGuids.AdmPublicFolderMailbox
				|| rolePermission.InheritedObjectType == Ldap.ObjectClassGuids.AdmSystemMailbox
			)
			{
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_DELETE_MAILBOX);
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MOVE_MAILBOX);
			}
		}
		else
		{
			// Each recognised extended right adds its matching operations. ConvertToAnyMailboxType
			// adds all four conversions, and a GUID matching none of these branches adds nothing.
			if (rolePermission.ObjectType == Ldap.ExtendedRights.CreateMailbox)
			{
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CREATE_MAILBOX);
			}
			else if (rolePermission.ObjectType == Ldap.ExtendedRights.DeleteMailbox)
			{
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_DELETE_MAILBOX);
			}
			else if (rolePermission.ObjectType == Ldap.ExtendedRights.MoveMailbox)
			{
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MOVE_MAILBOX);
			}
			else if (rolePermission.ObjectType == Ldap.ExtendedRights.EstablishEmailAddress)
			{
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MAILENABLE);
			}
			else if (rolePermission.ObjectType == Ldap.ExtendedRights.DeleteEmailAddress)
			{
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MAILDISABLE);
			}
			else if (rolePermission.ObjectType == Ldap.ExtendedRights.ConvertToAnyMailboxType)
			{
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_REGULARMAILBOX);
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_SHAREDMAILBOX);
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_ROOMMAILBOX);
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_EQUIPMENTMAILBOX);
			}
			else if (rolePermission.ObjectType == Ldap.ExtendedRights.ConvertToRegularMailbox)
			{
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_REGULARMAILBOX);
			}
			else if (rolePermission.ObjectType == Ldap.ExtendedRights.ConvertToSharedMailbox)
			{
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_SHAREDMAILBOX);
			}
			else if (rolePermission.ObjectType == Ldap.ExtendedRights.ConvertToRoomMailbox)
			{
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_ROOMMAILBOX);
			}
			else if (rolePermission.ObjectType == Ldap.ExtendedRights.ConvertToEquipmentMailbox)
			{
				allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CONVERT_TO_EQUIPMENTMAILBOX);
			}
		}
	}

	/// <summary>
	/// Grants every property-mapped operation together with the general modify-Exchange-properties
	/// operation.
	/// </summary>
	private void AddExchangeOperationsForAllExchangeProperties()
	{
		allowedOperations.Add(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MOD_EXCHANGE_PROPERTIES);
		allowedOperations.UnionWith(Adsi.Exchange.AdmExchangeAllowedOperationsInfoHelper.PropertyNames2OperationsMap.Values);
	}

	private readonly System.Collections.Generic.HashSet<Guid> allExchangePropertyGuids;
	private readonly System.Collections.Generic.HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations;
}
