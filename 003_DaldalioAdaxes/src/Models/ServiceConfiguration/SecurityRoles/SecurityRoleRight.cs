/*
 * Security role rights numbered consecutively from ReadAll at 0 to WriteSacl at 18; these are
 * plain values, not bit flags.
 */
namespace Daldalio.Adaxes.Models.ServiceConfiguration.SecurityRoles
{
	public enum SecurityRoleRight // ADM_ADRIGHT_ENUM
	{
		ReadAll = 0,
		WriteAll,
		FullControl,
		CreateChild,
		DeleteChild,
		ListChildren,
		ReadProperty,
		WriteProperty,
		DeleteTree,
		ListObject,
		ExtendedRight,
		MoveTo,
		Move,
		RestoreTo,
		Delete,
		ReadControl,
		WriteDacl,
		WriteOwner,
		WriteSacl
	}
}
