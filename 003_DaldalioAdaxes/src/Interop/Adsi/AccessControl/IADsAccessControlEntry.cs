using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.AccessControl
{
	/// <summary>
	/// Defines flag types of Access Control Entries
	/// </summary>
	[System.Flags]
	[ComVisible(true)]
	public enum ADS_FLAGTYPE_ENUM : int
	{
		/// <summary>
		/// ObjectType field and InheritedObjectType field are not present.
		/// </summary>
		ADS_FLAG_NONE = 0,

		/// <summary>
		/// Value of the ObjectType field is valid.
		/// </summary>
		ADS_FLAG_OBJECT_TYPE_PRESENT = 1,

		/// <summary>
		/// Value of the InheritedObjectType field is valid.
		/// </summary>
		ADS_FLAG_INHERITED_OBJECT_TYPE_PRESENT = 2,
	}

	/// <summary>
	/// Defines values for the AceFlags property.
	/// </summary>
	[System.Flags]
	[ComVisible(true)]
	public enum ADS_ACEFLAG_ENUM : int
	{
		/// <summary>
		/// No ACE flags set.
		/// </summary>
		ADS_ACEFLAG_NONE = 0,

		/// <summary>
		/// ACE is inherited by a leaf object such as a file.
		/// </summary>
		ADS_ACEFLAG_LEAF_INHERIT_ACE = 1,

		/// <summary>
		/// ACE is inherited by container objects object.
		/// </summary>
		ADS_ACEFLAG_INHERIT_ACE = 2,

		/// <summary>
		/// ACE should not be propagated beyond the first level of inheritance for the object.
		/// </summary>
		ADS_ACEFLAG_NO_PROPAGATE_INHERIT_ACE = 4,

		/// <summary>
		/// ACE only inherited by objects, not applied to the object to which it has been set.
		/// </summary>
		ADS_ACEFLAG_INHERIT_ONLY_ACE = 8,

		/// <summary>
		/// ACE is inherited from and not set on an object. Not valid for an ADsSD.
		/// </summary>
		ADS_ACEFLAG_INHERITED_ACE = 16,

		/// <summary>
		/// Combination of all valid inheritance flags.
		/// </summary>
		ADS_ACEFLAG_VALID_INHERIT_FLAGS = 31,

		/// <summary>
		/// ACE is logged on successful access.
		/// </summary>
		ADS_ACEFLAG_SUCCESSFUL_ACCESS = 64,

		/// <summary>
		/// ACE is logged on failed access.
		/// </summary>
		ADS_ACEFLAG_FAILED_ACCESS = 128,
	}

	/// <summary>
	/// Defines values for the AceType property.
	/// </summary>
	[ComVisible(true)]
	public enum ADS_ACETYPE_ENUM : int
	{
		/// <summary>
		/// Access rights associated with this ACE are allowed.
		/// </summary>
		ADS_ACETYPE_ACCESS_ALLOWED = 0,

		/// <summary>
		/// Access rights associated with this ACE are denied.
		/// </summary>
		ADS_ACETYPE_ACCESS_DENIED = 0x1,

		/// <summary>
		/// Logs attempts to access a secured object.
		/// </summary>
		ADS_ACETYPE_SYSTEM_AUDIT = 0x2,

		/// <summary>
		/// Object ACE that grants access to an Active Directory object.
		/// </summary>
		ADS_ACETYPE_ACCESS_ALLOWED_OBJECT = 0x5,

		/// <summary>
		/// Object ACE that denies access to an Active Directory object.
		/// </summary>
		ADS_ACETYPE_ACCESS_DENIED_OBJECT = 0x6,

		/// <summary>
		/// Logs attempts to access an Active Directory object.
		/// </summary>
		ADS_ACETYPE_SYSTEM_AUDIT_OBJECT = 0x7,

		/// <summary>
		/// Reserved for future use.
		/// </summary>
		ADS_ACETYPE_SYSTEM_ALARM_OBJECT = 0x8,

		/// <summary>
		/// Reserved for future use.
		/// </summary>
		ADS_ACETYPE_ACCESS_ALLOWED_CALLBACK = 0x9,

		/// <summary>
		/// Reserved for future use.
		/// </summary>
		ADS_ACETYPE_ACCESS_DENIED_CALLBACK = 0xa,

		/// <summary>
		/// Reserved for future use.
		/// </summary>
		ADS_ACETYPE_ACCESS_ALLOWED_CALLBACK_OBJECT = 0xb,

		/// <summary>
		/// Reserved for future use.
		/// </summary>
		ADS_ACETYPE_ACCESS_DENIED_CALLBACK_OBJECT = 0xc,

		/// <summary>
		/// Reserved for future use.
		/// </summary>
		ADS_ACETYPE_SYSTEM_AUDIT_CALLBACK = 0xd,

		/// <summary>
		/// Reserved for future use.
		/// </summary>
		ADS_ACETYPE_SYSTEM_ALARM_CALLBACK = 0xe,

		/// <summary>
		/// Reserved for future use.
		/// </summary>
		ADS_ACETYPE_SYSTEM_AUDIT_CALLBACK_OBJECT = 0xf,

		/// <summary>
		/// Reserved for future use.
		/// </summary>
		ADS_ACETYPE_SYSTEM_ALARM_CALLBACK_OBJECT = 0x10,
	}

	/// <summary>
	/// Defines the access rights to directory objects.
	/// </summary>
	[Flags]
	[ComVisible(true)]
	public enum ADS_RIGHTS_ENUM : int
	{
		/// <summary>
		/// Delete the object.
		/// This cannot be used with the Windows NT 4.0 Enumeration provider.
		/// </summary>
		ADS_RIGHT_DELETE = 0x00010000,

		/// <summary>
		/// Query the security descriptor of the object, not including SACL information.
		/// This cannot be used with the Windows NT 4.0 Enumeration provider.
		/// </summary>
		ADS_RIGHT_READ_CONTROL = 0x00020000,

		/// <summary>
		/// Modify the discretionary access control list (DACL) in the object security descriptor.
		/// This cannot be used with the Windows NT 4.0 Enumeration provider.
		/// </summary>
		ADS_RIGHT_WRITE_DAC = 0x00040000,

		/// <summary>
		/// Modify the owner in the security descriptor of the object.
		/// This cannot be used with the Windows NT 4.0 Enumeration provider.
		/// </summary>
		ADS_RIGHT_WRITE_OWNER = 0x00080000,

		/// <summary>
		/// Use the object for synchronization. This enables a thread to wait until the object is in the signaled state.
		/// This cannot be used with the Windows NT 4.0 Enumeration provider.
		/// </summary>
		ADS_RIGHT_SYNCHRONIZE = 0x00100000,

		/// <summary>
		/// Receive ownership of the object using the WRITE_OWNER access right; if you are trying to obtain a handle to a system access control list (SACL), you must also enable the SE_SECURITY_NAME privilege.
		/// This cannot be used with the Windows NT 4.0 Enumeration provider.
		/// </summary>
		ADS_RIGHT_ACCESS_SYSTEM_SECURITY = 0x01000000,

		/// <summary>
		/// Read access.
		/// </summary>
		ADS_RIGHT_GENERIC_READ = -2147483648,

		/// <summary>
		/// Write access.
		/// </summary>
		ADS_RIGHT_GENERIC_WRITE = 0x40000000,

		/// <summary>
		/// Execute access.
		/// </summary>
		ADS_RIGHT_GENERIC_EXECUTE = 0x20000000,

		/// <summary>
		/// All possible access rights for the object.
		/// </summary>
		ADS_RIGHT_GENERIC_ALL = 0x10000000,

		/// <summary>
		/// Create a child object.
		/// </summary>
		ADS_RIGHT_DS_CREATE_CHILD = 0x00000001,

		/// <summary>
		/// Delete a child object.
		/// </summary>
		ADS_RIGHT_DS_DELETE_CHILD = 0x00000002,

		/// <summary>
		/// Enumerate the objects below this object.
		/// </summary>
		/// <remarks>
		/// Allows a trustee to see the child objects of that object.
		/// </remarks>
		ADS_RIGHT_ACTRL_DS_LIST = 0x00000004,

		/// <summary>
		/// Perform an operation controlled by a validated write access right. 
		/// For example, an extended right defined for the object class that this object references; or the Self (Self-Membership) write right defined for some group object classes.
		/// </summary>
		ADS_RIGHT_DS_SELF = 0x00000008,

		/// <summary>
		/// Read  properties of the object.
		/// </summary>
		ADS_RIGHT_DS_READ_PROP = 0x00000010,

		/// <summary>
		/// Write properties of the object.
		/// </summary>
		ADS_RIGHT_DS_WRITE_PROP = 0x00000020,

		/// <summary>
		/// Delete all children objects. This does not restrict the ability to delete this object.
		/// </summary>
		ADS_RIGHT_DS_DELETE_TREE = 0x00000040,

		/// <summary>
		/// List a particular object; "list" is part of a search operation.
		/// </summary>
		/// <remarks>
		/// Allows a trustee to see that object named by the trustee's distinguished name.
		/// </remarks>
		ADS_RIGHT_DS_LIST_OBJECT = 0x00000080,

		/// <summary>
		/// Perform an operation controlled by an extended access right.
		/// </summary>
		ADS_RIGHT_DS_CONTROL_ACCESS = 0x00000100,

		/// <summary>
		/// Reparent an object.
		/// </summary>
		ADS_RIGHT_DS_MOVE_TO = 0x00000200,

		/// <summary>
		/// Move an object to a different domain.
		/// </summary>
		ADS_RIGHT_DS_MOVE = 0x00000400,

		/// <summary>
		/// Restore a deleted object to a valid parent.
		/// </summary>
		ADS_RIGHT_DS_RESTORE_TO = 0x00000800,
	}

	/// <summary>
	/// Represents an Access Control Entry of a directory object.
	/// </summary>
	[ComImport]
	[Guid("B4F3A14C-9BDD-11D0-852C-00C04FD8D503")]
	public interface IADsAccessControlEntry
	{
		/// <summary>
		/// Typed as a flags enum. The generic read right is 0x80000000, which shows as -2147483648
		/// in a signed int.
		/// </summary>
		ADS_RIGHTS_ENUM AccessMask { get; set; }

		/// <summary>
		/// Object ACE types (0x5–0x7) use ObjectType and InheritedObjectType. Plain types ignore
		/// them.
		/// </summary>
		ADS_ACETYPE_ENUM AceType { get; set; }

		ADS_ACEFLAG_ENUM AceFlags { get; set; }

		/// <summary>
		/// ObjectType and InheritedObjectType count only when the matching bit here is set. For
		/// example, 3 means both are present.
		/// </summary>
		ADS_FLAGTYPE_ENUM Flags { get; set; }

		/// <summary>
		/// A GUID string. It is meaningful only when Flags has ADS_FLAG_OBJECT_TYPE_PRESENT.
		/// </summary>
		string ObjectType { get; set; }

		/// <summary>
		/// A GUID string. It is meaningful only when Flags has
		/// ADS_FLAG_INHERITED_OBJECT_TYPE_PRESENT.
		/// </summary>
		string InheritedObjectType { get; set; }

		string Trustee { get; set; }
	}

}
