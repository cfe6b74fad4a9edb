namespace Daldalio.Adaxes.Models.Directory.Password
{
	/// <summary>
	/// Adypt enum PASSWORDCHARGROUP_ENUM
	/// </summary>
	public enum PasswordCharGroup
	{
		UppercaseLetters = 0,
		LowercaseLetters,
		Digits,
		SpecialChars
	}
}
