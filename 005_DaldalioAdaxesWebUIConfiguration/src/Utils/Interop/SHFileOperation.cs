/*
 * Wraps the shell file operation function so that a single file or folder can be moved or copied
 * without any dialog, and turns failure codes into readable exception messages. MoveFile and
 * CopyFile follow the same path. They normalize the destination and check that its parent folder
 * exists. They then fill an SHFILEOPSTRUCT with double-null-terminated paths and silent flags, and
 * call the native function. A nonzero result or a set abort flag goes to ConvertErrorToMessage,
 * which splits the code into a destination bit and a low-byte error and picks a localized string
 * or a system text, using BuildErrorMessage for codes whose text comes from the system.
 */
using System;
using System.Globalization;
using System.IO;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils.Interop
{
    /// <summary>
    /// Provides copy and/or move operations for the file system objects.
    /// </summary>
    /// <remarks>
    /// This class is a wrapper over shell32 SHFileOperation function
    /// </remarks>
    internal class SHFileOperation
    {
        /// <summary>
        /// Moves the file or folder to the specified location.
        /// </summary>
        /// <param name="sourceName">The source file or folder name.</param>
        /// <param name="destinationName">The destination file or folder name.</param>
        /// <exception cref="DirectoryNotFoundException">The parent of <paramref name="destinationName"/> does not exist.</exception>
        /// <exception cref="IOException">Moving cannot be performed.</exception>
        public static void MoveFile(string sourceName, string destinationName)
        {
            DirectoryInfo directory;
            // A null or empty destination skips normalization and the parent check and is passed
            // to the shell as a null path.
            if (string.IsNullOrEmpty(destinationName) == false)
            {
                // Trailing separators are stripped, but a drive root keeps one: "C:\" trims to
                // "C:", which is shorter than the input and ends with the volume separator, so it
                // becomes "C:\" again, while "D:\Data\" becomes "D:\Data".
                string trimmedName = destinationName.TrimEnd(Path.DirectorySeparatorChar);
                destinationName = trimmedName.Length < destinationName.Length && trimmedName.EndsWith(Path.VolumeSeparatorChar.ToString(), StringComparison.Ordinal) ? trimmedName + Path.DirectorySeparatorChar : trimmedName;
                directory = new DirectoryInfo(destinationName);
                // A drive root such as "C:\" has no parent, so a root destination fails the check
                // below as well.
                DirectoryInfo parent = directory.Parent;
                // The destination's parent folder must already exist before the shell is called;
                // 0x10003 carries the destination bit 0x10000 and low byte 3, so
                // ConvertErrorToMessage reports it as a destination error.
                if (parent == null || parent.Exists == false)
                {
                    // Path not found on the destination.
                    throw new DirectoryNotFoundException(ConvertErrorToMessage(0x10003, false));
                }
            }

            SHFILEOPSTRUCT shFileOpStruct = new SHFILEOPSTRUCT();
            // An empty source is passed on as null rather than as an empty list.
            if (string.IsNullOrEmpty(sourceName))
            {
                shFileOpStruct.pFrom = null;
            }
            else
            {
                // The shell reads each path field as a list of null-terminated strings closed by
                // an extra null, so appending two nulls makes a list with exactly one entry.
                shFileOpStruct.pFrom = sourceName + "\0\0";
            }

            // The destination is checked after normalization, so a trimmed path is what reaches
            // the shell.
            if (string.IsNullOrEmpty(destinationName))
            {
                shFileOpStruct.pTo = null;
            }
            else
            {
                shFileOpStruct.pTo = destinationName + "\0\0";
            }

            // No owner window is given; together with the flags below, the call shows no user
            // interface.
            shFileOpStruct.hwnd = IntPtr.Zero;
            shFileOpStruct.wFunc = FILE_OPERATION_ENUM.FO_MOVE;
            shFileOpStruct.fAnyOperationsAborted = false;
            shFileOpStruct.hNameMappings = IntPtr.Zero;
            shFileOpStruct.lpszProgressTitle = "";
            // Silent, no-confirmation and no-error-UI flags keep the call from waiting on a
            // prompt; on a move, a name clash at the destination makes the shell give the moved
            // item a new name instead of asking to overwrite.
            shFileOpStruct.fFlags = FILE_OPERATION_FLAGS.FOF_SILENT | FILE_OPERATION_FLAGS.FOF_RENAMEONCOLLISION |
                                    FILE_OPERATION_FLAGS.FOF_NOCONFIRMMKDIR | FILE_OPERATION_FLAGS.FOF_NOCONFIRMATION
                                    | FILE_OPERATION_FLAGS.FOF_NOERRORUI;

            // Zero means success; fAnyOperationsAborted is written back through the ref struct and
            // is checked as well, since the shell sets it when part of the work was stopped before
            // completion.
            int hr = UnsafeNativeMethods.SHFileOperation(ref shFileOpStruct);
            if (hr != 0 || shFileOpStruct.fAnyOperationsAborted)
            {
                // The abort flag is passed along so that an abort takes precedence over the
                // returned code in the message.
                string message = ConvertErrorToMessage(hr, shFileOpStruct.fAnyOperationsAborted);
                throw new IOException(message);
            }
        }

        /// <summary>
        /// Copies the file or folder to the specified location.
        /// </summary>
        /// <param name="sourceName">The source file or folder name.</param>
        /// <param name="destinationName">The destination file or folder name. If <paramref name="destinationName"/> specifies 
        /// a folder then all  subfolders and files are copied to the destination folder. If the folder specified 
        /// by <paramref name="destinationName"/> does not exist then it is created and all source files are 
        /// copied to it.
        /// </param>
        /// <exception cref="DirectoryNotFoundException">The parent of <paramref name="destinationName"/> does not exist.</exception>
        /// <exception cref="IOException">Copying cannot be performed.</exception>
        public static void CopyFile(string sourceName, string destinationName)
        {
            DirectoryInfo directory;
            // Same destination normalization and parent check as in MoveFile, so "D:\Data\" is
            // copied to "D:\Data" and a root destination is rejected with a
            // DirectoryNotFoundException.
            if (string.IsNullOrEmpty(destinationName) == false)
            {
                string trimmedName = destinationName.TrimEnd(Path.DirectorySeparatorChar);
                destinationName = trimmedName.Length < destinationName.Length && trimmedName.EndsWith(Path.VolumeSeparatorChar.ToString(), StringComparison.Ordinal) ? trimmedName + Path.DirectorySeparatorChar : trimmedName;
                directory = new DirectoryInfo(destinationName);
                DirectoryInfo parent = directory.Parent;
                if (parent == null || parent.Exists == false)
                {
                    // Path not found on the destination.
                    throw new DirectoryNotFoundException(ConvertErrorToMessage(0x10003, false));
                }

                bool singleFile = directory.Exists;
            }

            SHFILEOPSTRUCT shFileOpStruct = new SHFILEOPSTRUCT();

            if (string.IsNullOrEmpty(sourceName))
            {
                shFileOpStruct.pFrom = null;
            }
            else
            {
                // A single path with a double null terminator forms a one-entry list for the
                // shell.
                shFileOpStruct.pFrom = sourceName + "\0\0";
            }

            if (string.IsNullOrEmpty(destinationName))
            {
                shFileOpStruct.pTo = null;
            }
            else
            {
                // The normalized destination is used here, never the caller's original string.
                shFileOpStruct.pTo = destinationName + "\0\0";
            }

            shFileOpStruct.hwnd = IntPtr.Zero;
            shFileOpStruct.wFunc = FILE_OPERATION_ENUM.FO_COPY;
            shFileOpStruct.fAnyOperationsAborted = false;
            shFileOpStruct.hNameMappings = IntPtr.Zero;
            shFileOpStruct.lpszProgressTitle = "";
            // Unlike MoveFile, no rename-on-collision flag is set, so with confirmations
            // suppressed an item already at the destination is overwritten rather than renamed.
            shFileOpStruct.fFlags = FILE_OPERATION_FLAGS.FOF_SILENT | FILE_OPERATION_FLAGS.FOF_NOCONFIRMMKDIR
                | FILE_OPERATION_FLAGS.FOF_NOCONFIRMATION | FILE_OPERATION_FLAGS.FOF_NOERRORUI;


            // A nonzero result or an abort becomes an IOException carrying the text built by
            // ConvertErrorToMessage.
            int hr = UnsafeNativeMethods.SHFileOperation(ref shFileOpStruct);
            if (hr != 0 || shFileOpStruct.fAnyOperationsAborted)
            {
                string message = ConvertErrorToMessage(hr, shFileOpStruct.fAnyOperationsAborted);
                throw new IOException(message);
            }
        }

        /// <summary>
        /// The checks run in a fixed order: an abort wins over any code, then a plain cancelled
        /// code, and only then is the code split into parts. For example, 0x10003 gives
        /// operationOnDestinationError true and errorValue 3.
        /// </summary>
        internal static string ConvertErrorToMessage(int error, bool operationAborted)
        {
            if (operationAborted)
            {
                // An aborted operation is reported with the system text for a cancelled operation,
                // whatever code was returned.
                return ErrorHelper.FormatSystemMessage(Win32Error.ERROR_CANCELLED, IntPtr.Zero);
            }

            // A cancelled code with no abort flag set gets its own localized string instead of the
            // system text.
            if (error == Win32Error.ERROR_CANCELLED)
            {
                return SHFileOperationStrings.ErrorOperationWasCanceledDueToUnspecifiedError;
            }

            // Bit 0x10000 marks an error on the destination; only the low byte selects the case,
            // so 0x10012 and 0x12 reach the same branch and differ only in the destination prefix.
            bool operationOnDestinationError = (error & 0x10000) == 0x10000;
            byte errorValue = (byte)(error & 0xFF);

            // Low bytes that are not known codes fall back to the system text for the full,
            // unmasked code.
            if (Enum.IsDefined(typeof(SHFileOperationError), (int)errorValue) == false)
            {
                return ErrorHelper.FormatSystemMessage(error, IntPtr.Zero);
            }

            SHFileOperationError errorCode = (SHFileOperationError)errorValue;
            // Cases up to DE_NODISKSPACE take their text from the system through
            // BuildErrorMessage; the later cases return fixed localized strings, and most of them
            // ignore the destination bit.
            switch (errorCode)
            {
                case SHFileOperationError.DE_INVFUNCTION:
                    return BuildErrorMessage(SHFileOperationError.DE_INVFUNCTION, operationOnDestinationError);

                case SHFileOperationError.DE_FILENOTFOUND:
                    return BuildErrorMessage(SHFileOperationError.DE_FILENOTFOUND, operationOnDestinationError);

                case SHFileOperationError.DE_PATHNOTFOUND:
                    return BuildErrorMessage(SHFileOperationError.DE_PATHNOTFOUND, operationOnDestinationError);

                case SHFileOperationError.DE_NOHANDLES:
                    return BuildErrorMessage(SHFileOperationError.DE_NOHANDLES, operationOnDestinationError); 

                case SHFileOperationError.DE_ACCESSDENIED:
                    return BuildErrorMessage(SHFileOperationError.DE_ACCESSDENIED, operationOnDestinationError);

                case SHFileOperationError.DE_INVHANDLE:
                    return BuildErrorMessage(SHFileOperationError.DE_INVHANDLE, operationOnDestinationError);
                    
                case SHFileOperationError.DE_INSMEM:
                    return BuildErrorMessage(SHFileOperationError.DE_INSMEM, operationOnDestinationError);
                
                case SHFileOperationError.DE_INVFILEACCESS:
                    return BuildErrorMessage(SHFileOperationError.DE_INVFILEACCESS, operationOnDestinationError);

                case SHFileOperationError.DE_DELCURDIR:
                    return BuildErrorMessage(SHFileOperationError.DE_DELCURDIR, operationOnDestinationError);

                case SHFileOperationError.DE_NOTSAMEDEVICE:
                    return BuildErrorMessage(SHFileOperationError.DE_NOTSAMEDEVICE, operationOnDestinationError);

                case SHFileOperationError.DE_NODIRENTRY:
                    return BuildErrorMessage(SHFileOperationError.DE_NODIRENTRY, operationOnDestinationError);

                case SHFileOperationError.DE_WRITEPROTECTED:
                    return BuildErrorMessage(SHFileOperationError.DE_WRITEPROTECTED, operationOnDestinationError);

                case SHFileOperationError.DE_DRIVENOTREADY:
                    return BuildErrorMessage(SHFileOperationError.DE_DRIVENOTREADY, operationOnDestinationError);

                case SHFileOperationError.DE_CRCDATAERROR:
                    return BuildErrorMessage(SHFileOperationError.DE_CRCDATAERROR, operationOnDestinationError);

                case SHFileOperationError.DE_SEEKERROR:
                    return BuildErrorMessage(SHFileOperationError.DE_SEEKERROR, operationOnDestinationError);

                case SHFileOperationError.DE_SECTORNOTFOUND:
                    return BuildErrorMessage(SHFileOperationError.DE_SECTORNOTFOUND, operationOnDestinationError);

                case SHFileOperationError.DE_WRITEFAULT:
                    return BuildErrorMessage(SHFileOperationError.DE_WRITEFAULT, operationOnDestinationError);

                case SHFileOperationError.DE_READFAULT:
                    return BuildErrorMessage(SHFileOperationError.DE_READFAULT, operationOnDestinationError);

                case SHFileOperationError.DE_GENERALFAILURE:
                    return BuildErrorMessage(SHFileOperationError.DE_GENERALFAILURE, operationOnDestinationError);

                case SHFileOperationError.DE_SHARINGVIOLATION:
                    return BuildErrorMessage(SHFileOperationError.DE_SHARINGVIOLATION, operationOnDestinationError);

                case SHFileOperationError.DE_NOLOCNETPATH:
                    return BuildErrorMessage(SHFileOperationError.DE_NOLOCNETPATH, operationOnDestinationError);

                case SHFileOperationError.DE_ACCESSDENIEDNET:
                    return BuildErrorMessage(SHFileOperationError.DE_ACCESSDENIEDNET, operationOnDestinationError);

                case SHFileOperationError.DE_TOOMANYREDIRS:
                    // Uses a localized string instead of the system text, but still adds the
                    // destination prefix when the bit is set.
                    if (operationOnDestinationError == false)
                    {
                        return SHFileOperationStrings.ErrorTooManyRedirections;
                    }
                    else
                    {
                        return string.Format(
                            CultureInfo.CurrentCulture,
                            "{0} {1}",
                            SHFileOperationStrings.ErrorOccurredOnDestination,
                            SHFileOperationStrings.ErrorTooManyRedirections);
                    }

                case SHFileOperationError.DE_INVALPASSWD:
                    return BuildErrorMessage(SHFileOperationError.DE_INVALPASSWD, operationOnDestinationError);
                
                case SHFileOperationError.DE_NETNAMENOTFOUND:
                    return BuildErrorMessage(SHFileOperationError.DE_NETNAMENOTFOUND, operationOnDestinationError);

                case SHFileOperationError.DE_NODISKSPACE:
                    return BuildErrorMessage(SHFileOperationError.DE_NODISKSPACE, operationOnDestinationError);

                case SHFileOperationError.DE_SAMEFILE:
                    return SHFileOperationStrings.ErrorSourceAndDestinationFilesAreTheSame;

                case SHFileOperationError.DE_MANYSRC1DEST:
                    return SHFileOperationStrings.ErrorMultiplePathsWereSpecifiedInSourceButOnlyOneDest;

                case SHFileOperationError.DE_DIFFDIR:
                    return SHFileOperationStrings.ErrorRenameOperationWasSpecifiedButDestPathIsDifferentDir;

                case SHFileOperationError.DE_ROOTDIR:

                    // The destination bit chooses between the source message and the destination
                    // message.
                    if (operationOnDestinationError == false)
                    {
                        return SHFileOperationStrings.ErrorSourceIsRootDirectoryCannotBeMovedOrRenamed;
                    }

                    return SHFileOperationStrings.ErrorDestinationIsRootDirectoryCannotBeRenamed;

                case SHFileOperationError.DE_OPCANCELLED:
                    return SHFileOperationStrings.ErrorOperationWasCancelledByUser;

                case SHFileOperationError.DE_DESTSUBTREE:
                    return SHFileOperationStrings.ErrorDestinationIsSubtreeOfSource;

                case SHFileOperationError.DE_ACCESSDENIEDSRC:
                    return SHFileOperationStrings.ErrorSecurityProblemsOnSource;

                case SHFileOperationError.DE_PATHTOODEEP:
                    return SHFileOperationStrings.ErrorSourceOrDestPathExceedOrWouldExceedMaxPath;

                case SHFileOperationError.DE_MANYDEST:
                    return SHFileOperationStrings.ErrorOperationInvolvedMultipleDestPathsWhichCanFailOnMove;

                case SHFileOperationError.DE_INVALIDFILES:
                    return SHFileOperationStrings.ErrorPathInSourceOrDestinationWereInvalid;

                case SHFileOperationError.DE_DESTSAMETREE:
                    return SHFileOperationStrings.ErrorSourceAndDestHaveTheSameParentFolder;

                case SHFileOperationError.DE_FLDDESTISFILE:
                    return SHFileOperationStrings.ErrorDestinationPathIsToExistingFile;

                case SHFileOperationError.DE_FILEDESTISFLD:
                    return SHFileOperationStrings.ErrorDestinationPathIsToExistingFolder;

                case SHFileOperationError.DE_FILENAMETOOLONG:
                    return SHFileOperationStrings.ErrorNameOfFileExceedsMaxPath;

                case SHFileOperationError.DE_DEST_IS_CDROM:
                    return SHFileOperationStrings.ErrorDestinationIsReadOnlyCDRom;

                case SHFileOperationError.DE_DEST_IS_DVD:
                    return SHFileOperationStrings.ErrorDestinationIsReadOnlyDVD;

                case SHFileOperationError.DE_DEST_IS_CDRECORD:
                    return SHFileOperationStrings.ErrorDestinationIsRecordableCDRom;

                case SHFileOperationError.DE_FILE_TOO_LARGE:
                    return SHFileOperationStrings.ErrorFileInvolvedInOperationIsTooLargeForDestMediaOrFileSystem;

                case SHFileOperationError.DE_SRC_IS_CDROM:
                    return SHFileOperationStrings.ErrorSourceIsReadOnlyCDRom;

                case SHFileOperationError.DE_SRC_IS_DVD:
                    return SHFileOperationStrings.ErrorSourceIsReadOnlyDVD;

                case SHFileOperationError.DE_SRC_IS_CDRECORD:
                    return SHFileOperationStrings.ErrorSourceIsRecordableCDRom;

                case SHFileOperationError.DE_ERROR_MAX:
                    return SHFileOperationStrings.ErrorMaxPathWasExceededDuringOperation;

                default:
                    // Values that are defined but have no case get the system text for the low
                    // byte alone, so the destination bit is dropped here.
                    return ErrorHelper.FormatSystemMessage(errorValue, IntPtr.Zero);
            }
        }

        /// <summary>
        /// Looks up the system text for the enum's numeric value and, for destination errors, puts
        /// the localized destination notice in front as "&lt;notice&gt; &lt;system text&gt;"; the
        /// result passes through EnsureAccuracy before it is returned.
        /// </summary>
        private static string BuildErrorMessage(SHFileOperationError error, bool errorOnDestinatoin)
        {
            string errorMessage = ErrorHelper.FormatSystemMessage((int)error, IntPtr.Zero);
            string resultMessage;
            if (errorOnDestinatoin == false)
            {
                resultMessage = errorMessage;
            }
            else
            {
                resultMessage = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0} {1}",
                    SHFileOperationStrings.ErrorOccurredOnDestination,
                    errorMessage);
            }

            return resultMessage.EnsureAccuracy();
        }
    }
}
