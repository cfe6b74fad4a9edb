/*
 * Password requirement kinds numbered from 0; Count, at 6, equals how many requirement values
 * precede it.
 */
namespace Daldalio.Adaxes.Models.Directory.Password
{
	/// <summary>
	/// Adypt enum PASSWORDREQUIREMENT_ENUM
	/// </summary>
	public enum PasswordRequirementType
	{
		PasswordRequired = 0,
		PasswordLength,
		MustNotContainUsername,
		CharGroups,
		PasswordAge,
		PasswordHistory,
		Count
	}
}
