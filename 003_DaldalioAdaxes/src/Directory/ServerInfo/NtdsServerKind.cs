namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// Kind of directory server, told from the capabilities its RootDSE announces.
	/// </summary>
	public enum NtdsServerKind
	{
		Unknown = 0,
		ActiveDirectory = 1,
		ActiveDirectoryApplicationMode = 2,
	}
}
