namespace Daldalio.Adaxes.Models.Directory
{
	/// <summary>
	/// This should match ADM_GROUPMEMBERSHIPTYPE_ENUM in .idl
	/// </summary>
	public enum GroupMembershipType
	{
		Assigned = 0,
		RuleBased = 1
	}
}
