namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// How the 'userPassword' attribute behaves, from the ninth character of 'dSHeuristics'.
	/// </summary>
	public enum UserPasswordAttributeBehavior
	{
		Read = 0,
		Prohibited = 2,
	}
}
