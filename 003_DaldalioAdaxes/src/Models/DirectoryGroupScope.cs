namespace Daldalio.Adaxes.Models
{
	/// <summary>
	/// Values are implicit from 0 and must keep the order of ADM_GROUPSCOPE_ENUM.
	/// </summary>
	public enum DirectoryGroupScope // ADM_GROUPSCOPE_ENUM
	{
		Local = 0,
		Global,
		Universal,
		// A group outside Active Directory (an Azure AD group) has no scope.
		Unknown,
	}
}
