using System;

namespace Daldalio.Adaxes.Interop.Adsi.AccessControl
{
	/// <summary>
	/// Control flags of a security descriptor; the numbers are those of the native SE_* flags
	/// (SECURITY_DESCRIPTOR_CONTROL).
	/// </summary>
	[Flags]
	public enum SECURITY_DESCRIPTOR_CONTROL
	{
		SE_OWNER_DEFAULTED = 0x0001,
		SE_GROUP_DEFAULTED = 0x0002,
		SE_DACL_PRESENT = 0x0004,
		SE_DACL_DEFAULTED = 0x0008,
		SE_SACL_PRESENT = 0x0010,
		SE_SACL_DEFAULTED = 0x0020,
		SE_DACL_AUTO_INHERIT_REQ = 0x0100,
		SE_SACL_AUTO_INHERIT_REQ = 0x0200,
		SE_DACL_AUTO_INHERITED = 0x0400,
		SE_SACL_AUTO_INHERITED = 0x0800,
		SE_DACL_PROTECTED = 0x1000,
		SE_SACL_PROTECTED = 0x2000,
		SE_RM_CONTROL_VALID = 0x4000,
		SE_SELF_RELATIVE = 0x8000,
	}
}
