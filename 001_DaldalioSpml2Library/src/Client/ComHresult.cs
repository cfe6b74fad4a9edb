/*
 * Builds failing COM HRESULT values from positive error codes. It keeps the low 16 bits, puts the
 * facility code in bits 16 and up, and sets the sign bit. Zero and negative inputs are returned
 * unchanged, so values that are already HRESULTs pass through.
 */
using System.Diagnostics;

namespace Daldalio.Spml2Library.Client
{
	internal static class ComHresult
	{
		#region Constants

		public const int E_UNEXPECTED = unchecked( (int)0x8000FFFF );

		public const int FACILITY_WINDOWS = 8;
		public const int FACILITY_STORAGE = 3;
		public const int FACILITY_RPC = 1;
		public const int FACILITY_SSPI = 9;
		public const int FACILITY_WIN32 = 7;
		public const int FACILITY_CONTROL = 10;
		public const int FACILITY_NULL = 0;
		public const int FACILITY_ITF = 4;
		public const int FACILITY_DISPATCH = 2;
		public const int FACILITY_DIRECTORYSERVICE = 0x25;

		#endregion Constants

		#region Methods

		[DebuggerStepThrough]
		public static int FromDirectoryServiceError( int err )
		{
			// Codes above 0xFFFF lose their high bits in the mask.
			if (err > 0)
			{
				return ( ( err & 0xFFFF ) | ( FACILITY_DIRECTORYSERVICE << 16 ) | unchecked( (int)0x80000000 ) );
			}
			return err;
		}

		[DebuggerStepThrough]
		public static int FromRpcError( int err )
		{
			if (err > 0)
			{
				return ( ( err & 0xFFFF ) | ( FACILITY_RPC << 16 ) | unchecked( (int)0x80000000 ) );
			}
			return err;
		}

		[DebuggerStepThrough]
		public static int FromWin32Error( int err )
		{
			if (err > 0)
			{
				// Example: err 5 gives 0x0005 | 0x00070000 | 0x80000000 = 0x80070005.
				return ( ( err & 0xFFFF ) | ( FACILITY_WIN32 << 16 ) | unchecked( (int)0x80000000 ) );
			}
			return err;
		}

		#endregion
	}
}
