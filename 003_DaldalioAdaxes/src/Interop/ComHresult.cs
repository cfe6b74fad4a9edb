using System.Diagnostics;

namespace Daldalio.Adaxes.Interop
{
	/// <summary>
	/// HRESULT constants of COM and ADSI, and helpers that build HRESULT values from error codes of
	/// several facilities and take them apart.
	/// </summary>
	public static class ComHresult
	{
		#region Constants

		public const int S_OK = 0;
		public const int E_PENDING = unchecked( (int)0x8000000A );
		public const int E_FAIL = unchecked( (int)0x80004005 );
		public const int E_UNEXPECTED = unchecked( (int)0x8000FFFF );
		public const int E_ACCESSDENIED = unchecked( (int)0x80070005 );
		public const int E_INVALIDARG = unchecked( (int)0x80070057 );

		public const int E_ADS_UNKNOWN_OBJECT = unchecked( (int)0x80005004 );
		public const int E_ADS_PROPERTY_NOT_SET = unchecked( (int)0x80005005 );
		public const int E_ADS_PROPERTY_NOT_SUPPORTED = unchecked( (int)0x80005006 );
		public const int E_ADS_BAD_PARAMETER = unchecked( (int)0x80005008 );
		public const int E_ADS_PROPERTY_NOT_FOUND = unchecked( (int)0x8000500D );
		public const int E_ADS_OBJECT_EXISTS = unchecked( (int)0x8000500E );
		public const int ADS_PROPERTY_NOT_FOUND = E_ADS_PROPERTY_NOT_FOUND;

		// Win32 error codes, turned into HRESULTs with FromWin32.
		public const int ERROR_ACCESS_DENIED = 5;
		public const int ERROR_REQUEST_ABORTED = 1235;
		public const int ERROR_DS_NO_SUCH_OBJECT = 8240;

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

		/// <summary>
		/// Positive codes get the low 16 bits, the facility in bits 16 to 26 and the failure bit;
		/// zero and negative values pass through unchanged. Example: 5 gives 0x80070005.
		/// </summary>
		[DebuggerStepThrough]
		public static int FromWin32( int err )
		{
			return FromWin32Error( err );
		}

		[DebuggerStepThrough]
		public static int FromWin32Error( int err )
		{
			if (err > 0)
			{
				return ( ( err & 0xFFFF ) | ( FACILITY_WIN32 << 16 ) | unchecked( (int)0x80000000 ) );
			}
			return err;
		}

		[DebuggerStepThrough]
		public static int FromDirectoryServiceError( int err )
		{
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

		/// <summary>
		/// The code part of an HRESULT: its low 16 bits (for FACILITY_WIN32, the Win32 error code).
		/// </summary>
		[DebuggerStepThrough]
		public static int GetErrorCode( int hr )
		{
			return hr & 0xFFFF;
		}

		/// <summary>
		/// The facility of an HRESULT: bits 16 to 28.
		/// </summary>
		[DebuggerStepThrough]
		public static int GetFacility( int hr )
		{
			return ( hr >> 16 ) & 0x1FFF;
		}

		/// <summary>
		/// True when the severity bit is set.
		/// </summary>
		[DebuggerStepThrough]
		public static bool Failed( int hr )
		{
			return hr < 0;
		}

		#endregion
	}
}
