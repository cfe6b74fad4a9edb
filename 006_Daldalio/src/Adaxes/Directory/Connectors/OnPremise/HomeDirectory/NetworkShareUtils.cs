/*
 * Wraps the Win32 network share functions NetShareGetInfo, NetShareAdd, NetShareDel and
 * NetShareEnum for home directory handling. It reads share settings, capturing the security
 * descriptor as a managed byte array; creates and deletes shares; checks whether a share exists or
 * can be read; and finds a path through another share that reaches a share's folder. Each buffer
 * the API returns is freed with NetApiBufferFree in a finally block. Access-denied codes become
 * UnauthorizedAccessException; other codes become COM-based exceptions built from the Win32 code.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization;
using System.IO;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Utils;
using Strings = Daldalio.Adaxes.Resources.Strings;
using AdsiStrings = Daldalio.Adaxes.Resources.AdsiStrings;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise.HomeDirectory
{
	static class NetworkShareUtils
	{
		/// <summary>
		/// Walks up from the parent of the share's local folder. At each level it looks for any
		/// share whose local path matches that ancestor, comparing case-insensitively; the closest
		/// match wins and the rest of the path is appended. Example: D:\Homes\john with D:\Homes
		/// shared as Homes gives \\srv\Homes plus \john.
		/// </summary>
		public static UncPath BuildShareUncPathRelativeToAnotherShare(string serverName, string shareName)
		{
			string sharePath = GetShareInfo(serverName, shareName).shareInfo.shi502_path;

			DirectoryInfo shareDirectory = new DirectoryInfo(sharePath);

			int ShareInfoStructSize = Marshal.SizeOf(typeof(SHARE_INFO_502));
			IntPtr bufPtr = IntPtr.Zero;
			SHARE_INFO_502 si502;

			int resumeHandle = 0;
			int status;
			int entriesRead, totalEntries;
			int itemcount;
			IntPtr offset;
			do
			{
				try
				{
					// UInt32.MaxValue asks for all entries in one buffer. ERROR_MORE_DATA repeats
					// the call using the resume handle.
					status = UnsafeNativeMethods.NetShareEnum(serverName, 502, out bufPtr, UInt32.MaxValue, out entriesRead,out totalEntries, ref resumeHandle);

					if (status != WinErrors.NO_ERROR && status != WinErrors.ERROR_MORE_DATA)
					{
						throw CreateExceptionFromWinErrorCode(status, null);
					}

					while (shareDirectory.Parent != null)
					{
						shareDirectory = shareDirectory.Parent;

						offset = bufPtr;

						for (itemcount = 0; itemcount < entriesRead; itemcount++)
						{
							si502 = (SHARE_INFO_502)Marshal.PtrToStructure(offset, typeof(SHARE_INFO_502));
							string directoryName = shareDirectory.FullName;
							if (StringComparer.OrdinalIgnoreCase.Equals(directoryName, si502.shi502_path))
							{
								return new UncPath(serverName, si502.shi502_netname, sharePath.Substring(directoryName.Length));
							}

							//Move pointer to the next Item.
							offset = IntPtr.Add(offset, ShareInfoStructSize);
						}
					}
				}
				finally
				{
					if (bufPtr != IntPtr.Zero)
					{
						UnsafeNativeMethods.NetApiBufferFree(bufPtr);
					}
				}
			}
			while (status == WinErrors.ERROR_MORE_DATA); // Repeat if there're some more information that does not fit in returned buffer

			// No ancestor is shared, so the drive's administrative share is used. Example:
			// D:\Homes\john gives \\srv\D$ plus Homes\john, because the root D:\ is three
			// characters long.
			return new UncPath(serverName, shareDirectory.Root.Name[0] + "$", sharePath.Substring(shareDirectory.Root.Name.Length));
		}

		/// <summary>
		/// The structure is marshaled into unmanaged memory for NetShareAdd at level 502.
		/// DestroyStructure releases what StructureToPtr allocated for its fields before the buffer
		/// itself is freed. The parameter-error index is not used.
		/// </summary>
		public static void CreateShare(string serverName, SHARE_INFO_502 shareInfo)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(serverName, "serverName");

			Type shareInfoStruct = typeof(SHARE_INFO_502);
			IntPtr nativeShareInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(shareInfoStruct));
			Marshal.StructureToPtr(shareInfo, nativeShareInfoPtr, false);
			try
			{
				int parm_err;
				int res = UnsafeNativeMethods.NetShareAdd(serverName, 502, nativeShareInfoPtr, out parm_err);
				if (res != WinErrors.NERR_Success)
				{
					throw CreateExceptionFromWinErrorCode(res, null);
				}
			}
			finally
			{
				Marshal.DestroyStructure(nativeShareInfoPtr, shareInfoStruct);
				Marshal.FreeHGlobal(nativeShareInfoPtr);
			}
		}

		/// <summary>
		/// Maps a UNC path to a local path on the server by combining the share's local folder with
		/// the path inside the share.
		/// </summary>
		public static string CreateShareLocalPath(UncPath uncPath)
		{
			string localPath = GetShareInfo(uncPath.ServerName, uncPath.ShareName).shareInfo.shi502_path;
			return Path.Combine(localPath, uncPath.Path);
		}

		/// <summary>
		/// Codes meaning the name is unknown or malformed, in raw or HRESULT form, mean the share
		/// does not exist. Any other failure is logged and thrown.
		/// </summary>
		public static bool DoesShareExist(string serverName, string shareName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(serverName, "serverName");
			ExceptionHelper.ThrowIfNullOrEmpty(shareName, "shareName");

			IntPtr nativeShareInfoPtr = default(IntPtr);
			try
			{
				int res = UnsafeNativeMethods.NetShareGetInfo(serverName, shareName, 2 /* level 2 is the minimum that returns information about share local path */ , out nativeShareInfoPtr);
				if (res == WinErrors.NERR_Success)
				{
					return true;
				}
		
				if (res == 2310 /* NERR_NetNameNotFound */
					|| res == 123 /* ERROR_INVALID_NAME */
					|| res == 67 /* ERROR_BAD_NET_NAME */
					|| res == ComHresult.FromWin32(123)
					|| res == ComHresult.FromWin32(67))
				{
					// Not an error. Share does not exist.
					return false;
				}

				DirectoryComException e = new Adsi.ComExceptionBuilder(ComHresult.FromWin32(res), null).CreateException();
				Logger.Log(1106, res, new Utils.SystemLog.LogMessageOptions { Exception = e });
				throw e;
			}
			finally
			{
				if (nativeShareInfoPtr != default(IntPtr))
				{
					UnsafeNativeMethods.NetApiBufferFree(nativeShareInfoPtr);
				}
			}
		}

		/// <summary>
		/// A string that does not parse as a UNC path counts as not pointing to a share.
		/// </summary>
		public static bool DoesUncPathPointToExistentShare(String uncPath)
		{
			UncPath parsedUncPath;
			if (!UncPath.TryParse(uncPath, out parsedUncPath))
			{
				return false;
			}

			return DoesUncPathPointToExistentShare(parsedUncPath);
		}

		public static bool DoesUncPathPointToExistentShare(UncPath uncPath)
		{
			if (uncPath == null)
			{
				return false;
			}

			// Only a bare \\server\share counts. A path with a subfolder returns false even if the
			// share exists.
			if (!uncPath.IsRoot)
			{
				return false;
			}

			return DoesShareExist(uncPath.ServerName, uncPath.ShareName);
		}

		/// <summary>
		/// The formatted message is used only if the failure is access denied.
		/// </summary>
		public static void DeleteShare(string serverName, string shareName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(serverName, "serverName");
			ExceptionHelper.ThrowIfNullOrEmpty(shareName, "shareName");

			const int unusedParameter = 0;
			int res = UnsafeNativeMethods.NetShareDel(serverName, shareName, unusedParameter);
			if (res != WinErrors.NERR_Success)
			{
				string accessDeniedMessage = string.Format(
					CultureInfo.CurrentCulture, AdsiStrings.ErrorDeleteShareTemplate, shareName, serverName);
				throw CreateExceptionFromWinErrorCode(res, accessDeniedMessage);
			}
		}

		/// <summary>
		/// Level 0 returns only the name, which is enough to test access. Access denied gives
		/// false; any other failure throws.
		/// </summary>
		public static bool CanAccessShare(string serverName, string shareName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(serverName, "serverName");
			ExceptionHelper.ThrowIfNullOrEmpty(shareName, "shareName");

			IntPtr processedBuffer = IntPtr.Zero;
			try
			{
				int res = UnsafeNativeMethods.NetShareGetInfo(serverName, shareName, 0, out processedBuffer);
				if (res == WinErrors.NERR_Success)
				{
					return true;
				}
				else if (res == WinErrors.ERROR_ACCESS_DENIED)
				{
					return false;
				}
				else
				{
					throw new Adsi.ComExceptionBuilder(ComHresult.FromWin32(res), null).CreateException();
				}
			}
			finally
			{
				if (processedBuffer != IntPtr.Zero)
				{
					UnsafeNativeMethods.NetApiBufferFree(processedBuffer);
				}
			}
		}

		/// <summary>
		/// The security descriptor points into the API buffer freed in finally. It is therefore
		/// copied to a byte array, with its length taken from GetSecurityDescriptorLength, and its
		/// pointer is cleared.
		/// </summary>
		public static SHARE_INFO_WITH_SECURITY_DESCRIPTOR GetShareInfo(string serverName, string shareName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(serverName, "serverName");
			ExceptionHelper.ThrowIfNullOrEmpty(shareName, "shareName");

			IntPtr processedBuffer = IntPtr.Zero;
			try
			{
				const int requestedInfoLevel = 502;
				int res = UnsafeNativeMethods.NetShareGetInfo(serverName, shareName, requestedInfoLevel, out processedBuffer);
				if (res != WinErrors.NERR_Success)
				{
					string accessDeniedMessage = string.Format(
						CultureInfo.CurrentCulture, AdsiStrings.ErrorGetInfoAboutShareTemplate, shareName, serverName);
					throw CreateExceptionFromWinErrorCode(res, accessDeniedMessage);
				}

				SHARE_INFO_WITH_SECURITY_DESCRIPTOR shareInfo = new SHARE_INFO_WITH_SECURITY_DESCRIPTOR();
				shareInfo.shareInfo = (SHARE_INFO_502)Marshal.PtrToStructure(processedBuffer, typeof(SHARE_INFO_502));
				if (shareInfo.shareInfo.shi502_security_descriptor != IntPtr.Zero)
				{
					int securityDescriptorLengthInBytes = UnsafeNativeMethods.GetSecurityDescriptorLength(shareInfo.shareInfo.shi502_security_descriptor);
					shareInfo.securityDescriptorBinaryForm = new byte[securityDescriptorLengthInBytes];
					Marshal.Copy(shareInfo.shareInfo.shi502_security_descriptor, shareInfo.securityDescriptorBinaryForm, 0, securityDescriptorLengthInBytes);

					// invalidate shi502_security_descriptor so it is not free prematurely
					shareInfo.shareInfo.shi502_security_descriptor = IntPtr.Zero;
				}

				return shareInfo;
			}
			finally
			{
				if (processedBuffer != IntPtr.Zero)
				{
					UnsafeNativeMethods.NetApiBufferFree(processedBuffer);
				}
			}
		}

		/// <summary>
		/// On access denied, the caller's message is used. Any other code is converted to an
		/// HRESULT for the COM exception builder.
		/// </summary>
		private static Exception CreateExceptionFromWinErrorCode(int winErrorCode, string accessDeniedMessage)
		{
			if (winErrorCode == WinErrors.ERROR_ACCESS_DENIED)
			{
				return new UnauthorizedAccessException(accessDeniedMessage);
			}
			else
			{
				return new Adsi.ComExceptionBuilder(ComHresult.FromWin32(winErrorCode), null).CreateException();
			}
		}
	}
}
