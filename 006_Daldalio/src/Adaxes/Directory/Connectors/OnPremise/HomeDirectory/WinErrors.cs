namespace Daldalio.Adaxes.Directory.Connectors.OnPremise.HomeDirectory
{
	/// <summary>
	/// Win32 and network management (NERR) result codes that the NetShare* calls of
	/// <see cref="NetworkShareUtils"/> return (public Windows SDK values).
	/// </summary>
	internal static class WinErrors
	{
		public const int NO_ERROR = 0;
		public const int ERROR_ACCESS_DENIED = 5;
		public const int ERROR_MORE_DATA = 234;
		public const int NERR_Success = 0;
	}
}
