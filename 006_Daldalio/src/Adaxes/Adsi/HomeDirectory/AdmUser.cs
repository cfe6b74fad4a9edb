using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.HomeDirectory
{
    /// <summary>
    /// Provides work with shares.
    /// </summary>
    internal static class NetworkShareUtils
    {
        /// <summary>
        /// Builds Uniform Naming Convention path to a directory as a new share,
        /// relative to existent share in which shall be located
        /// a directory to be mapped to a new share.
        /// </summary>
        /// <param name="serverName">
        /// The name of computer on which the existent share is located.
        /// </param>
        /// <param name="shareName">
        /// The name of existent share in which shall be located
        /// a directory to be mapped to a new share.
        /// </param>
        /// <returns>
        /// Uniform Naming Convention path to a directory as a new share.
        /// </returns>
        public static UncPath BuildShareUncPathRelativeToAnotherShare(
            string serverName, string shareName)
        {
            // Reads the local directory path behind the existing share; this throws if the share
            // is missing or access is denied.
            string directoryPath = GetShareInfo(serverName, shareName).shareInfo.shi502_path;
            int shareInfoSize = Marshal.SizeOf(typeof(SHARE_INFO_502));
            IntPtr buffer = IntPtr.Zero;

            try
            {
                SHARE_INFO_502 shareInfoStruct;
                int resume_handle = 0; // zero on the first call
                int entriesread; // gets numbers of entries read
                int totalentries; // gets total number of entries
                // Level 502 returns SHARE_INFO_502 entries, and uint.MaxValue as the preferred
                // length asks for every entry in a single buffer. Because of that the resume
                // handle is never passed back in a second call.
                int result = UnsafeNativeMethods.NetShareEnum(
                    serverName, 502, out buffer, uint.MaxValue, out entriesread, out totalentries, ref resume_handle);
                if (result != 0)
                {
                    // Access denied (5) becomes UnauthorizedAccessException with a null message.
                    // Any other nonzero code becomes a COM exception built from the Win32 code.
                    throw CreateExceptionFromWinErrorCode(result, null);
                }

                // search through all parent directories of the new share and shares
                // for a directory to be mapped to one of parent directory to a new share
                DirectoryInfo parentDirectoryInfo = new DirectoryInfo(directoryPath);

                // Walks upward one level at a time, so the nearest parent that has its own share
                // wins over shares that sit higher up. The starting directory is never compared
                // with itself.
                while (parentDirectoryInfo.Parent != null)
                {
                    parentDirectoryInfo = parentDirectoryInfo.Parent;
                    // The scan restarts at the head of the buffer for each parent level, because
                    // entries are laid out contiguously and read by pointer arithmetic.
                    IntPtr ptrCurrentShareInfo = buffer;

                    for (int i = 0; i < entriesread; i++)
                    {
                        shareInfoStruct = (SHARE_INFO_502)Marshal.PtrToStructure(
                            ptrCurrentShareInfo, typeof(SHARE_INFO_502));

                        string parentDirectoryPath = parentDirectoryInfo.FullName;
                        // Paths are compared ordinally and without regard to case, because file
                        // system paths on Windows ignore case.
                        if (StringComparer.OrdinalIgnoreCase.Equals(parentDirectoryPath,
                             shareInfoStruct.shi502_path))
                        {
                            // Takes the part of the path below the matched parent. For example,
                            // "D:\Data\Homes" under a share at "D:\Data" gives "\Homes", and
                            // UncPath strips the separators at both ends.
                            string pathOfDirectory = directoryPath.Substring(
                                parentDirectoryPath.Length);

                            return new UncPath(serverName, shareInfoStruct.shi502_netname, pathOfDirectory);
                        }

                        // This advance is skipped when a match returns early. On every other
                        // iteration it moves to the next struct, so it must stay at the end of the
                        // loop body.
                        ptrCurrentShareInfo = IntPtr.Add(ptrCurrentShareInfo, shareInfoSize);
                    }
                }

                // If none above shares is mapped to a parent directory of the new share
                // then build UNC path using a default administration share
                string driveLetter = parentDirectoryInfo.Root.Name[0].ToString();
                // After the loop, parentDirectoryInfo is the root, for example "D:\". Its first
                // character plus "$" forms the administrative share name, such as "D$", and the
                // rest of the path follows the root's length.
                return new UncPath(serverName, driveLetter + "$", directoryPath.Substring(parentDirectoryInfo.Root.Name.Length));
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    // The buffer is allocated by the network API, so it must be released with
                    // NetApiBufferFree and not with the Marshal free methods.
                    UnsafeNativeMethods.NetApiBufferFree(buffer);
                }
            }
        }

        /// <summary>
        /// Creates a new share.
        /// </summary>
        /// <param name="serverName">
        /// The name of computer on which the new share shall be created.
        /// </param>
        /// <param name="shareInfo">
        /// The information about the new share.
        /// </param>
        /// <exception cref="ArgumentException">
        /// <paramref name="serverName"/> is <see langword="null"/> or empty string.
        /// </exception>
        /// <exception cref="DirectoryComException">
        /// An error has occurred while calling WinAPI function.
        /// </exception>
        /// <exception cref="UnauthorizedAccessException">
        /// Access to the directory is denied.
        /// </exception>
        public static void CreateShare(string serverName, SHARE_INFO_502 shareInfo)
        {
            // Only serverName is validated here. Share name problems in the struct come back as a
            // Win32 error from NetShareAdd.
            ExceptionHelper.ThrowIfNullOrEmpty(serverName, "serverName");

            Type shareInfoType = typeof(SHARE_INFO_502);
            IntPtr buffer = Marshal.AllocHGlobal(
                Marshal.SizeOf(shareInfoType));
            // fDeleteOld is false because the buffer was just allocated and holds no earlier
            // structure to free.
            Marshal.StructureToPtr(shareInfo, buffer, false);

            try
            {
                int parmError = 0;
                // parmError receives the index of the invalid parameter on failure, but it is not
                // used when the exception is built.
                int result = UnsafeNativeMethods.NetShareAdd(serverName, 502, buffer, out parmError);
                if (result != 0)
                {
                    throw CreateExceptionFromWinErrorCode(result, null);
                }
            }
            finally
            {
                // DestroyStructure releases the unmanaged strings that StructureToPtr allocated
                // for the struct's string fields. It must run before FreeHGlobal, or those strings
                // leak.
                Marshal.DestroyStructure(buffer, shareInfoType);
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Gets the local path pointed by a share.
        /// </summary>
        /// <param name="uncPath">
        /// The path in Universal Naming Convention.
        /// </param>
        /// <returns>
        /// The local path which is mapped to a share.
        /// </returns>
        public static string CreateShareLocalPath(UncPath uncPath)
        {
            // Throws when the share does not exist. Path.Combine keeps the share's local path as
            // the base because uncPath.Path has no leading separator.
            string localShareDirectoryPath = GetShareInfo(uncPath.ServerName, uncPath.ShareName).shareInfo.shi502_path;
            return Path.Combine(localShareDirectoryPath, uncPath.Path);
        }

        /// <summary>
        /// Checks whether the specified share exists.
        /// </summary>
        /// <param name="serverName">
        /// The name of computer on which the new share shall be checked for existance.
        /// </param>
        /// <param name="shareName">
        /// The name of share that shall be checked for existance.
        /// </param>
        /// <returns>
        /// <see langword="True"/> if the specified share exists; otherwise, <see langword="false"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// <paramref name="serverName"/> is <see langword="null"/> or empty string.
        /// </exception>
        /// <exception cref="UnauthorizedAccessException">
        /// Access to the directory is denied.
        /// </exception>
        public static bool DoesShareExist(string serverName, string shareName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(serverName, "serverName");
            ExceptionHelper.ThrowIfNullOrEmpty(shareName, "shareName");

            IntPtr buffer = IntPtr.Zero;
            int result;

            try
            {
                // Level 2 is enough to test for existence. The returned buffer is only freed and
                // never read.
                result = UnsafeNativeMethods.NetShareGetInfo(serverName, shareName, 2, out buffer);
                if (result == 0)
                {
                    return true;
                }
                // These codes count as "does not exist" and not as errors: 2310 (share not found),
                // 123 (bad name syntax) and 67 (network name not found). The same 123 and 67 are
                // also accepted in HRESULT form.
                if (result == 2310 || result == 123 || result == 67 ||
                    result == ComHresult.FromWin32(123) || result == ComHresult.FromWin32(67))
                {
                    return false;
                }

                // Any other failure is logged as an error with its raw code and then rethrown.
                // Unlike the other methods here, access denied is not mapped to
                // UnauthorizedAccessException.
                DirectoryComException comEx = new ComExceptionBuilder(
                    ComHresult.FromWin32(result), null).CreateException();

                string message = string.Format(CultureInfo.InvariantCulture,
                    Strings.ErrorNetShareGetInfoTemplate, result);
                Exception ex = new BackgroundThreadException(message, comEx);
                Logger.Log(MessageType.Error, ex);

                throw comEx;
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    UnsafeNativeMethods.NetApiBufferFree(buffer);
                }
            }
        }

        /// <summary>
        /// Checks whether a path in Universal Naming Convention
        /// points to existent share.
        /// </summary>
        /// <param name="uncPath">Path in Universal Naming Convention.</param>
        /// <returns>
        /// <see langword="True"/> if <paramref name="uncPath"/> points
        /// to existent share; otherwise, <see langword="false"/>.
        /// </returns>
        public static bool DoesUncPathPointToExistentShare(string uncPath)
        {
            UncPath parsedUncPath;
            // Strings that cannot be parsed as UNC paths count as pointing to no share, so no
            // exception is thrown.
            if (!UncPath.TryParse(uncPath, out parsedUncPath))
            {
                return false;
            }
            return DoesUncPathPointToExistentShare(parsedUncPath);
        }

        /// <summary>
        /// Checks whether a path in Universal Naming Convention
        /// points to existent share.
        /// </summary>
        /// <param name="uncPath">Path in Universal Naming Convention.</param>
        /// <returns>
        /// <see langword="True"/> if <paramref name="uncPath"/> points
        /// to existent share; otherwise, <see langword="false"/>.
        /// </returns>
        public static bool DoesUncPathPointToExistentShare(UncPath uncPath)
        {
            if (uncPath == null)
            {
                return false;
            }
            // Only a bare \\server\share is checked. A path that has a subdirectory returns false
            // even when the share exists.
            if (!uncPath.IsRoot)
            {
                return false;
            }
            return DoesShareExist(uncPath.ServerName, uncPath.ShareName);
        }

        /// <summary>
        /// Deletes a share.
        /// </summary>
        /// <param name="serverName">
        /// The name of computer on which the share is located.
        /// </param>
        /// <param name="shareName">
        /// The name of share that shall be deleted.
        /// </param>
        /// <exception cref="ArgumentException">
        /// <paramref name="serverName"/> is <see langword="null"/> or empty string.
        /// </exception>
        /// <exception cref="DirectoryComException">
        /// An error has occurred while calling WinAPI function.
        /// </exception>
        /// <exception cref="UnauthorizedAccessException">
        /// Access to the directory is denied.
        /// </exception>
        public static void DeleteShare(string serverName, string shareName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(serverName, "serverName");
            ExceptionHelper.ThrowIfNullOrEmpty(shareName, "shareName");

            int result;
            // The last argument is reserved and must be zero.
            result = UnsafeNativeMethods.NetShareDel(serverName, shareName, 0);
            if (result != 0)
            {
                // This message is used only when the code is access denied. For other codes the
                // COM exception ignores it.
                string AccessDeniedMessage = string.Format(
                    CultureInfo.CurrentCulture,
                    AdsiStrings.ErrorDeleteShareTemplate,
                    shareName, serverName);
                throw CreateExceptionFromWinErrorCode(result, AccessDeniedMessage);
            }
        }

        /// <summary>
        /// Gets information about a specified share.
        /// </summary>
        /// <param name="serverName">
        /// The name of computer on which the new share shall be created.
        /// </param>
        /// <param name="shareName">
        /// The name of the share.
        /// </param>
        /// <returns>
        /// The information about a specified share.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// <paramref name="serverName"/> is <see langword="null"/> or empty string.
        /// </exception>
        /// <exception cref="DirectoryComException">
        /// An error has occurred while calling WinAPI function.
        /// </exception>
        /// <exception cref="UnauthorizedAccessException">
        /// Access to the directory is denied.
        /// </exception>
        public static SHARE_INFO_WITH_SECURITY_DESCRIPTOR GetShareInfo(
            string serverName, string shareName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(serverName, "serverName");
            ExceptionHelper.ThrowIfNullOrEmpty(shareName, "shareName");

            IntPtr buffer = IntPtr.Zero;

            try
            {
                // Level 502 includes the security descriptor, so the caller needs rights that
                // allow reading the share's security.
                int result = UnsafeNativeMethods.NetShareGetInfo(serverName, shareName, 502, out buffer);
                if (result != 0)
                {
                    string accessDeniedMessage = string.Format(
                        CultureInfo.CurrentCulture,
                        AdsiStrings.ErrorGetInfoAboutShareTemplate,
                        shareName, serverName);

                    throw CreateExceptionFromWinErrorCode(result, accessDeniedMessage);
                }

                SHARE_INFO_WITH_SECURITY_DESCRIPTOR shareInfoWithSecurityDescriptor;
                shareInfoWithSecurityDescriptor = new SHARE_INFO_WITH_SECURITY_DESCRIPTOR();

                shareInfoWithSecurityDescriptor.shareInfo = (SHARE_INFO_502)Marshal.PtrToStructure(
                    buffer, typeof(SHARE_INFO_502));

                // Copy a security descriptor to managed memory if there is it.
                if (shareInfoWithSecurityDescriptor.shareInfo.shi502_security_descriptor != IntPtr.Zero)
                {
                    int securityDescriptorSize = UnsafeNativeMethods.GetSecurityDescriptorLength(
                        shareInfoWithSecurityDescriptor.shareInfo.shi502_security_descriptor);
                    shareInfoWithSecurityDescriptor.securityDescriptorBinaryForm = new byte[securityDescriptorSize];
                    Marshal.Copy(shareInfoWithSecurityDescriptor.shareInfo.shi502_security_descriptor,
                        shareInfoWithSecurityDescriptor.securityDescriptorBinaryForm, 0, securityDescriptorSize);

                    // The pointer is cleared so callers never hold an address into memory that has
                    // already been freed. They use securityDescriptorBinaryForm instead.
                    shareInfoWithSecurityDescriptor.shareInfo.shi502_security_descriptor = IntPtr.Zero;
                }

                return shareInfoWithSecurityDescriptor;
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    UnsafeNativeMethods.NetApiBufferFree(buffer);
                }
            }
        }

        /// <summary>
        /// Creates a new exception from Win32 error code.
        /// </summary>
        /// <param name="winErrorCode">The Win32 error code.</param>
        /// <param name="accessDeniedMessage">
        /// The message that will be used as exception's message if the Win32 error code
        /// indicates about access denied. May be <see langword="null"/>
        /// if the Win32 error code indicates absolutely other problem.
        /// </param>
        /// <returns>The exception created from a Win32 error code.</returns>
        private static Exception CreateExceptionFromWinErrorCode(int winErrorCode, string accessDeniedMessage)
        {
            // Only ERROR_ACCESS_DENIED (5) is mapped to a managed type. Every other code keeps its
            // Win32 meaning inside an HRESULT.
            if (winErrorCode == 0x5)
            {
                return new UnauthorizedAccessException(accessDeniedMessage);
            }

            return new ComExceptionBuilder(ComHresult.FromWin32(winErrorCode), null).CreateException();
        }
    }

    /// <summary>
    /// Represents a path in Universal Naming Convention.
    /// </summary>
    internal class UncPath
    {
        /// <summary>
        /// The prefix of a path in UNC format.
        /// </summary>
        private const string prefix = @"\\";

        /// <summary>
        /// The separating character of UNC path's components.
        /// </summary>
        private const char separator = '\\';

        /// <summary>
        /// The name of computer on which the share is located.
        /// </summary>
        private string serverName;

        /// <summary>
        /// The name of share.
        /// </summary>
        private string shareName;

        /// <summary>
        /// Relative path in a share.
        /// </summary>
        private string path;

        #region Constructors

        public UncPath(string serverName, string shareName, string path)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(serverName, "serverName");
            ExceptionHelper.ThrowIfNullOrEmpty(shareName, "shareName");

            this.serverName = serverName;
            this.shareName = shareName;
            // A null path stays null, which marks the share root. Separators at both ends are
            // trimmed, so "\a\b\" is stored as "a\b".
            if (path != null)
            {
                this.path = path.Trim(separator);
            }
        }

        #endregion

        #region Public members

        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append(prefix);
            builder.Append(serverName);
            builder.Append(separator);
            builder.Append(shareName);
            // The separator is added only when there is a path, so a root renders as
            // "\\server\share" with no trailing backslash.
            if (!String.IsNullOrEmpty(path))
            {
                builder.Append(separator);
                builder.Append(path);
            }
            return builder.ToString();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (this == obj)
            {
                return true;
            }
            UncPath other = obj as UncPath;
            if (other == null)
            {
                return false;
            }

            // All three parts ignore case. A null path and an empty path are treated as different
            // here, although IsRoot treats both as root.
            return (StringComparer.OrdinalIgnoreCase.Equals(serverName, other.serverName)
                && StringComparer.OrdinalIgnoreCase.Equals(shareName, other.shareName)
                && StringComparer.OrdinalIgnoreCase.Equals(path, other.path));
        }

        public override int GetHashCode()
        {
            // The hash uses XOR of case-insensitive hashes so it stays consistent with Equals. An
            // empty path is skipped, which only adds collisions, never mismatches.
            int hash = unchecked((int)0xfd9e823f) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(serverName)
                ^ StringComparer.OrdinalIgnoreCase.GetHashCode(shareName);
            if (!String.IsNullOrEmpty(path))
            {
                hash ^= StringComparer.OrdinalIgnoreCase.GetHashCode(path);
            }
            return hash;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether this instance of <see cref="UncPath"/>
        /// is refers to a share root directory.
        /// </summary>
        public bool IsRoot
        {
            get { return String.IsNullOrEmpty(path); }
        }

        /// <summary>
        /// Gets the name of computer on which the share is located.
        /// </summary>
        public string ServerName
        {
            get { return serverName; }
        }

        /// <summary>
        /// Gets the name of share.
        /// </summary>
        public string ShareName
        {
            get { return shareName; }
        }

        /// <summary>
        /// The relative path in a share to which an instance of <see cref="UncPath"/> points.
        /// </summary>
        public string Path
        {
            get { return path; }
        }

        #endregion

        #region Static members

        /// <summary>
        /// Converts a string to UncPath.
        /// </summary>
        /// <param name="str">A string that represents a path in UNC format.</param>
        /// <param name="uncPath">
        /// This parameter will contain the <see cref="UncPath"/> built from <paramref name="str"/>
        /// in the case of successful conversion. When the conversion fails, it will contain
        /// <see langword="null"/>. The conversion fails when <paramref name="str"/> is not a valid
        /// path in UNC format.
        /// </param>
        /// <returns>
        /// <see langword="True"/> if <paramref name="str"/> converted
        /// to <see cref="UncPath"/> successfully; otherwise, <see langword="false"/>.
        /// </returns>
        public static bool TryParse (string str, out UncPath uncPath)
        {
            uncPath = null;
            if (String.IsNullOrEmpty(str))
            {
                return false;
            }
            // Trailing separators are removed first, so "\\srv\share\" parses as a root and not
            // with an empty path.
            str = str.TrimEnd(separator);
            if (!str.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            str = str.Substring(prefix.Length);

            // The split limit is 3, so everything after the share name, including further
            // separators, stays together as the relative path.
            string[] splittedPath = str.Split(new char[] { separator }, 3);
            if (splittedPath.Length >= 2)
            {
                string serverName = splittedPath[0];
                string shareName = splittedPath[1];
                string path = null;
                if (splittedPath.Length > 2)
                {
                    path = splittedPath[2];
                }

                // This rejects forms such as "\\\share" or "\\srv\\x", where the split produces an
                // empty server or share name.
                if (String.IsNullOrEmpty(serverName) || String.IsNullOrEmpty(shareName))
                {
                    return false;
                }

                uncPath = new UncPath(serverName, shareName, path);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines whether the string is path in UNC format.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <param name="validatePath">
        /// If <see langword="true"/> then <paramref name="str"/> shall be validated
        /// is it a valid path in UNC format.
        /// If <see langword="false"/> then it only shall be checked is
        /// a starting of <paramref name="str"/> equals to the prefix
        /// of UNC path.
        /// </param>
        /// <returns>
        /// <see langword="True"/> if the string is path in UNC format; otherwise,
        /// <see langword="false"/>.
        /// </returns>
        public static bool IsUncPath(string str, bool validatePath)
        {
            if (String.IsNullOrEmpty(str))
            {
                return false;
            }
            if (validatePath)
            {
                UncPath temp;
                return TryParse(str, out temp);
            }
            // Without validation only the "\\" prefix is checked, so "\\x" counts as a UNC path
            // here even though TryParse would reject it.
            return str.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }

    /// <summary>
    /// Allows to create a home directory for a user.
    /// </summary>
    internal class AdmUserCreateHomeDirectoryOperation : AdmUserHomeDirectoryOperation
    {
        /// <summary>
        /// The directory name to be created.
        /// </summary>
        private string directoryPath;

        /// <summary>
        /// The letter of drive to which the directory shall be mapped.
        /// </summary>
        private string driveLetter;

        /// <summary>
        /// The access permissions that user has.
        /// </summary>
        private ADM_USERACCESSPERMISSION_ENUM userAccessPermissions;

        /// <summary>
        /// <see langword="True"/> if permissions for a new directory inherit
        /// from its parent directory; otherwise, <see langword="false"/>.
        /// </summary>
        private bool inheritPermissionsFromParent;

        /// <summary>
        /// <see langword="True"/> if user shall become as the owner
        /// of the new directory; otherwise, <see langword="false"/>.
        /// </summary>
        private bool setUserAsOwner;

        /// <summary>
        /// Initializes a new instance of a <see cref="AdmUserCreateHomeDirectoryOperation"/> class.
        /// </summary>
        /// <param name="user">The user that owns the directory.</param>
        /// <param name="directoryPath">The directory path.</param>
        /// <param name="driveLetter">The name of the drive.</param>
        /// <param name="userAccessPermissions">The user access permissions.</param>
        /// <param name="inheritPermissionsFromParent"><see langword="true"/> if the permission
        /// inherits from the parent directory; otherwise, <see langword="false"/>.</param>
        /// <param name="setUserAsOwner">A value indicating whether to set the user as the owner.</param>
        /// <param name="credentialProvider">The credential provider.</param>
        /// <exception cref="ArgumentException">
        /// <LI><paramref name="directoryPath"/> is <see langword="null"/> or
        /// empty string.</LI>
        /// <LI><paramref name="directoryPath"/> is UNC-path and
        /// <paramref name="driveLetter"/> is <see langword="null"/>
        /// or empty string.</LI>
        /// <LI><paramref name="driveLetter"/> is not <see langword="null"/>
        /// and not empty string and <paramref name="directoryPath"/> is not UNC-path.</LI>
        /// </exception>
        public AdmUserCreateHomeDirectoryOperation(AdmUser user, string directoryPath,
            string driveLetter, ADM_USERACCESSPERMISSION_ENUM userAccessPermissions,
            bool inheritPermissionsFromParent, bool setUserAsOwner,
            IAdmObjectOperationCredentialProvider credentialProvider)
            : base(user, credentialProvider)
        {
            HomeDirectoryArgumentValidator.CheckHomeDirectoryArg(directoryPath, "directoryPath", false);

            // A drive letter is required only for UNC home directories, because only those are
            // mapped to a drive.
            if (UncPath.IsUncPath(directoryPath, false))
            {
                HomeDirectoryArgumentValidator.CheckHomeDriveArg(driveLetter, "driveLetter");
            }

            // A local path combined with a drive letter is rejected, because a drive mapping
            // applies only to network paths.
            if (!String.IsNullOrEmpty(driveLetter) && !UncPath.IsUncPath(directoryPath, false))
            {
                throw new ArgumentException(Strings.ErrorHomeDirectoryPathHasInvalidFormat);
            }

            this.directoryPath = directoryPath;
            this.driveLetter = driveLetter;
            this.userAccessPermissions = userAccessPermissions;
            this.inheritPermissionsFromParent = inheritPermissionsFromParent;
            this.setUserAsOwner = setUserAsOwner;
        }

        /// <summary>
        /// Makes the changes of home directory made for the user.
        /// </summary>
        public override object Execute()
        {
            // The directory is created on disk only for UNC paths. For local paths only the
            // attribute is written and no folder is created.
            if (UncPath.IsUncPath(directoryPath, false))
            {
                // The SID is read from the directory before any file system work, so a failure
                // here leaves the account unchanged.
                SecurityIdentifier userSid = new SecurityIdentifier((byte[])User.Get("objectSid"), 0);

                // The previous value is captured before homeDirectory is overwritten below, so the
                // operation can detect a different existing folder.
                string userCurrentHomeDirectory = GetUserCurrentHomeDirectory();
                CreateDirectoryOperation fsOperation = new CreateDirectoryOperation(
                    userSid, userCurrentHomeDirectory, directoryPath,
                    userAccessPermissions, inheritPermissionsFromParent, setUserAsOwner);
                // The folder is created before the attributes are written. If creation throws, the
                // account is not updated to point at a missing folder.
                ExecuteIOOperation(fsOperation);

                User.Put("homeDirectory", directoryPath);
                User.Put("homeDrive", driveLetter);

                // Both attributes are committed in one call, so the directory and the drive are
                // saved together.
                User.SetInfoEx(new string[] { "homeDirectory", "homeDrive" });
            }
            else
            {
                User.Put("homeDirectory", directoryPath);

                User.SetInfoEx(new string[] { "homeDirectory" });
            }

            return null;
        }

        /// <summary>
        /// Gets the current home directory of the user.
        /// </summary>
        /// <returns>The current home directory.</returns>
        private string GetUserCurrentHomeDirectory()
        {
            try
            {
                return User.HomeDirectory;
            }
            catch (COMException ex)
            {
                // E_ADS_PROPERTY_NOT_FOUND
                if (ex.ErrorCode != unchecked((int)0x8000500D))
                {
                    throw;
                }
                return null;
            }
        }

        /// <summary>
        /// Provides work with creation a directory using Windows Network Shares technology.
        /// </summary>
        private class CreateDirectoryOperation : IOOperation
        {
            /// <summary>
            /// The directory name to be created.
            /// </summary>
            private string directoryPath;

            /// <summary>
            /// The access permissions that user has.
            /// </summary>
            private ADM_USERACCESSPERMISSION_ENUM userAccessPermissions;

            /// <summary>
            /// <see langword="True"/> if permissions for a new directory inherit from
            /// its parent directory; otherwise, <see langword="false"/>.
            /// </summary>
            private bool inheritPermissionsFromParent;

            /// <summary>
            /// <see langword="True"/> if user shall become as a owner
            /// of a new directory; otherwise, <see langword="false"/>.
            /// </summary>
            private bool setUserAsOwner;

            /// <summary>
            /// The SID of user for whom the home directory has been created.
            /// </summary>
            private SecurityIdentifier userSid;

            /// <summary>
            /// The path to current user's home directory.
            /// </summary>
            private string userCurrentHomeDirectory;

            /// <summary>
            /// Initializes a new instance of the <see cref="CreateDirectoryOperation"/> class.
            /// </summary>
            /// <param name="userSid">The user SID.</param>
            /// <param name="userCurrentHomeDirectory">The user current home directory.</param>
            /// <param name="directoryPath">The directory path.</param>
            /// <param name="userAccessPermissions">The user access permissions.</param>
            /// <param name="inheritPermissionsFromParent">
            /// <see langword="true"/> if the permission inherits from the parent directory; otherwise,
            /// <see langword="false"/>.
            /// </param>
            /// <param name="setUserAsOwner">
            /// <see langword="true"/> to set the user as the owner; otherwise, <see langword="false"/>.
            /// </param>
            public CreateDirectoryOperation(SecurityIdentifier userSid, string userCurrentHomeDirectory, string directoryPath,
                ADM_USERACCESSPERMISSION_ENUM userAccessPermissions, bool inheritPermissionsFromParent, bool setUserAsOwner)
            {
                this.directoryPath = directoryPath;
                this.userAccessPermissions = userAccessPermissions;
                this.inheritPermissionsFromParent = inheritPermissionsFromParent;
                this.setUserAsOwner = setUserAsOwner;
                this.userSid = userSid;
                this.userCurrentHomeDirectory = userCurrentHomeDirectory;
            }

            public override bool CanExecuteUnderCurrentAccount()
            {
                // Checks whether the current account can reach the share in directoryPath before
                // running under it.
                return AdmUserHomeDirectoryOperation.IOOperation.CanAccessShare(directoryPath);
            }

            /// <summary>
            /// Executes the specified context.
            /// </summary>
            /// <param name="context">The context.</param>
            public override void Execute(ExecuteIOOperationContext context)
            {
                // Stops when the user already has a different home folder on disk, so the new one
                // does not replace it. 8205 travels as an HRESULT.
                if (IsAnotherHomeDirectoryAlreadySpecified())
                {
                    throw new DirectoryComException(Strings.ErrorCantCreateUserHomeDirectoryAnotherAlreadyExists,
                        ComHresult.FromWin32(8205));
                }

                DirectoryInfo directoryInfo = new DirectoryInfo(directoryPath);
                // An existing folder is left untouched, with no rights or owner changes, and only
                // a warning is logged.
                if (directoryInfo.Exists)
                {
                    AdmExecutionLogEntry logEntry = new AdmExecutionLogEntry(
                        ExecutionLogEntryCategories.FileSystem, MessageType.Warning,
                        Strings.WarningUserHomeDirectoryExists, null);
                    LogEntries.Add(logEntry);
                    return;
                }

                SecurityIdentifier currentAccountSid = context.GetCurrentAccountSid();

                // The owner is set inside the descriptor only when inheritance is off, because
                // Create(directorySecurity) applies it at creation time. With inheritance on,
                // ownership is set separately below.
                DirectorySecurity directorySecurity = CreateDirectorySecurity(true,
                    ADM_USERACCESSPERMISSION_ENUM.ADM_USERACCESSPERMISSION_NONE, userAccessPermissions,
                    userSid, currentAccountSid, setUserAsOwner && !inheritPermissionsFromParent);

                // Call is different because user expects that the created directory
                // shall follow the permissions inheritance from its parent directory.
                if (inheritPermissionsFromParent)
                {
                    // The folder is created without a descriptor, so it inherits its parent's
                    // rights. The explicit rules are merged afterwards.
                    directoryInfo.Create();

                    // With no user permissions there are no rules to add, so the merge step is
                    // skipped.
                    if (userAccessPermissions != ADM_USERACCESSPERMISSION_ENUM.ADM_USERACCESSPERMISSION_NONE)
                    {
                        try
                        {
                            DirectorySecurity currentSecurity = directoryInfo.GetAccessControl();
                            currentSecurity = ModifyDirectorySecuritySettings(currentSecurity, directorySecurity);
                            directoryInfo.SetAccessControl(currentSecurity);
                        }
                        catch (UnauthorizedAccessException)
                        {
                            AdmExecutionLogEntry logEntry = new AdmExecutionLogEntry(
                                ExecutionLogEntryCategories.FileSystem, MessageType.Warning,
                                AdsiStrings.ErrorFailedToDesignateUserAccessPermission, null);
                            LogEntries.Add(logEntry);
                            // Returns here, so the owner step is skipped when the rights could not
                            // be applied.
                            return;
                        }
                    }

                    if (setUserAsOwner)
                    {
                        try
                        {
                            // Only the owner section is read and written, so the access rules just
                            // applied are not disturbed.
                            DirectorySecurity ownerSecurity = directoryInfo.GetAccessControl(AccessControlSections.Owner);
                            ownerSecurity.SetOwner(userSid);
                            try
                            {
                                // InvalidOperationException is caught here on the path where the
                                // owner cannot be assigned to the user.
                                directoryInfo.SetAccessControl(ownerSecurity);
                            }
                            catch (InvalidOperationException)
                            {
                                AdmExecutionLogEntry logEntry = new AdmExecutionLogEntry(
                                    ExecutionLogEntryCategories.FileSystem, MessageType.Warning,
                                    AdsiStrings.ErrorFailedToDesignateAsDirectoryOwner, null);
                                LogEntries.Add(logEntry);

                                // Let the user take ownership of the directory later.
                                ownerSecurity = directoryInfo.GetAccessControl();
                                // The TakeOwnership grant lets the user claim ownership later.
                                // NoPropagateInherit limits inheritance to direct children.
                                FileSystemAccessRule takeOwnershipRule = new FileSystemAccessRule(
                                    userSid, FileSystemRights.TakeOwnership,
                                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                    PropagationFlags.NoPropagateInherit, AccessControlType.Allow);
                                ownerSecurity.AddAccessRule(takeOwnershipRule);
                                // A failure here is not caught by the inner handler. An
                                // UnauthorizedAccessException is logged by the outer catch.
                                directoryInfo.SetAccessControl(ownerSecurity);
                            }
                        }
                        catch (UnauthorizedAccessException)
                        {
                            AdmExecutionLogEntry logEntry = new AdmExecutionLogEntry(
                                ExecutionLogEntryCategories.FileSystem, MessageType.Warning,
                                AdsiStrings.ErrorFailedToDesignateUserAsDirectoryOwner, null);
                            LogEntries.Add(logEntry);
                        }
                    }
                }
                else
                {
                    // Rights and owner are applied atomically at creation, with no window in which
                    // the folder has default security.
                    directoryInfo.Create(directorySecurity);
                }
            }

            /// <summary>
            /// Validates user directory path for empty and another already exists.
            /// </summary>
            /// <returns><see langword="True"/> if another already exists; otherwise, <see langword="false"/>.</returns>
            private bool IsAnotherHomeDirectoryAlreadySpecified()
            {
                // With no recorded home directory there is nothing that could conflict.
                if (String.IsNullOrEmpty(userCurrentHomeDirectory))
                {
                    return false;
                }

                DirectoryInfo directoryInfo;
                try
                {
                    // Checks whether the user's another home directory is physically exists
                    directoryInfo = new DirectoryInfo(userCurrentHomeDirectory);
                }
                catch (ArgumentException)
                {
                    // An invalid or overlong stored path is treated as having no existing
                    // directory, not as an error.
                    return false;
                }
                catch (PathTooLongException)
                {
                    return false;
                }
                catch (System.Security.SecurityException)
                {
                    string messge = string.Format(CultureInfo.CurrentCulture, Strings.WarningNotEnoughPermToAccessCurrentHomeDirectoryTemplate, userCurrentHomeDirectory);
                    Logger.Log(MessageType.Warning, messge);
                    return false;
                }

                // A stored path whose folder is gone does not block creating the new one.
                if (!directoryInfo.Exists)
                {
                    return false;
                }

                // The same folder as the requested one is not a conflict, which lets the operation
                // be repeated. FilePathEqualityComparer decides how paths are matched.
                if (FilePathEqualityComparer.Instance.Equals(directoryPath, directoryInfo.FullName))
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Replaces all access and audit rules of a directory to be full equal with a settings of other directory.
            /// </summary>
            /// <param name="securitySettings">The security settings of a directory for which rules shall be replaced.</param>
            /// <param name="newSecuritySettings">The security settings which shall be a source for rules.</param>
            /// <returns>A result of replacement.</returns>
            private static DirectorySecurity ModifyDirectorySecuritySettings(
                DirectorySecurity securitySettings, DirectorySecurity newSecuritySettings)
            {
                // Inserts access rules in concentrate destination AccessRuleList
                foreach (FileSystemAccessRule accessRule in newSecuritySettings.GetAccessRules(true, true, typeof(SecurityIdentifier)))
                {
                    securitySettings.AddAccessRule(accessRule);
                }

                #region Ownership

                // The owner and group are copied only when the source sets them. A null keeps the
                // existing directory's values.
                IdentityReference owner = newSecuritySettings.GetOwner(typeof(SecurityIdentifier));
                if (owner != null)
                {
                    securitySettings.SetOwner(owner);
                }
                IdentityReference group = newSecuritySettings.GetGroup(typeof(SecurityIdentifier));
                if (group != null)
                {
                    securitySettings.SetGroup(group);
                }

                #endregion

                // Inserts audit rules in concentrate destination AuditRuleList
                foreach (FileSystemAuditRule auditRule in newSecuritySettings.GetAuditRules(true, true, typeof(SecurityIdentifier)))
                {
                    securitySettings.AddAuditRule(auditRule);
                }
                return securitySettings;
            }
        }
    }
}
