namespace Daldalio.Adaxes.Interop
{
	/// <summary>
	/// Win32 constants of the Windows SDK (winnt.h, winerror.h) used to check access control lists.
	/// </summary>
	public static class Int32Const
	{
		public const int ACL_REVISION = 2;
		public const int ACL_REVISION_DS = 4;

		public const int ERROR_INVALID_ACL = 1336;
	}
}
