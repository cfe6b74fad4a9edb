/*
 * Moves a file or folder through the shell's SHFileOperation call and turns its numeric result
 * into a readable message. MoveFile first rejects a destination whose parent folder is missing or
 * which already exists. It then fills an SHFILEOPSTRUCT for a silent move and throws IOException
 * on a non-zero result or an aborted operation. ConvertErrorToMessage splits a result into a
 * destination flag and a primary code, then either returns a dedicated resource string or lets
 * BuildErrorMessage format the system text, with a prefix when the error concerns the destination.
 */
using System;
using System.IO;
using System.Globalization;

using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Utils
{
	// SHFileOperation. Windows Vista will deprecate existing SHFileOperation API 
	// and will introduce new methods to replace this function. 
	// While SHFileOperation is supported in Vista, the function has been 
	// reimplemented to use the new functions and is a lot slower

    /// <summary>
    /// This class is an implementation detail, consumers of the Adaxes server library should not use this class.
    /// </summary>
    /// <exclude />
	internal class SHFileOperation
    {
        /// <summary>
        /// Either name may be null or empty. The destination checks are then skipped and the
        /// matching structure field is left null.
        /// </summary>
        public static void MoveFile(string sourceName, string destinationName)
        {
            if (!string.IsNullOrEmpty(destinationName))
            {
                // SHFileOperation(...) can return success after renaming file,
                // so we check the destination beforehand

                destinationName = destinationName.TrimEnd(Path.DirectorySeparatorChar);

                DirectoryInfo destinationDir = new DirectoryInfo(destinationName);
                // Fails before calling the shell when the folder that would hold the destination
                // is missing. The code passed here goes through the same decoding as a shell
                // result.
                if (!destinationDir.Parent.Exists)
                {
                    throw new DirectoryNotFoundException(ConvertErrorToMessage(65539, false));
                }
                // An existing destination is refused up front, so the move is reported as an error
                // rather than left to the shell.
                if (destinationDir.Exists)
                    throw new IOException(ConvertErrorToMessage(128, false));
            }

            SHFILEOPSTRUCT SHFileOpStruct;
            SHFileOpStruct = new SHFILEOPSTRUCT();
            if (!string.IsNullOrEmpty(sourceName))
            {
                // The shell reads a list of names ended by an empty name, so the appended nulls
                // end a list with this one entry.
                SHFileOpStruct.pFrom = sourceName + "\0\0";
            }
            else
            {
                SHFileOpStruct.pFrom = null;
            }

            if (!string.IsNullOrEmpty(destinationName))
            {
                SHFileOpStruct.pTo = destinationName + "\0\0";
            }
            else
            {
                SHFileOpStruct.pTo = null;
            }

            // There is no owner window, and the flags suppress progress, confirmations and error
            // dialogs, so the call never waits for user input.
            SHFileOpStruct.hwnd = IntPtr.Zero;
            SHFileOpStruct.wFunc = FILE_OPERATION_ENUM.FO_MOVE;
            SHFileOpStruct.fAnyOperationsAborted = false;
            SHFileOpStruct.hNameMappings = IntPtr.Zero;
            SHFileOpStruct.lpszProgressTitle = "";
            SHFileOpStruct.fFlags = FILE_OPERATION_FLAGS.FOF_SILENT |
                         FILE_OPERATION_FLAGS.FOF_NOCONFIRMATION |
                         FILE_OPERATION_FLAGS.FOF_NOCONFIRMMKDIR |
                         FILE_OPERATION_FLAGS.FOF_NOERRORUI;

            // The structure is passed by reference so that the shell can set
            // fAnyOperationsAborted, which is read right after.
            int error = UnsafeNativeMethods.SHFileOperation(ref SHFileOpStruct);

            // An abort counts as a failure even when the return code is 0; the message then
            // reports cancellation.
            if (error != 0 || SHFileOpStruct.fAnyOperationsAborted)
            {
                throw new IOException(ConvertErrorToMessage(error, SHFileOpStruct.fAnyOperationsAborted));
            }
        }


        /// <summary>
        /// Checks run in order. An abort wins over any code, then a plain cancellation code is
        /// handled, and only then is the value split into a destination flag at bit 0x10000 and a
        /// primary code in the low byte.
        /// </summary>
        internal static string ConvertErrorToMessage(int error, bool operationAborted)
        {
            if (operationAborted)
            {
                // An abort is reported with the system text for ERROR_CANCELLED, whatever error
                // value came back.
                return ErrorHelper.FormatSystemMessage(Win32Error.ERROR_CANCELLED, IntPtr.Zero);
            }

            // A plain ERROR_CANCELLED result without the abort flag gets its own resource string
            // instead.
            if (error == Win32Error.ERROR_CANCELLED)
            {
                return SHFileOperationStrings.ErrorOperationWasCanceledDueToUnspecifiedError;
            }

            // For example, 0x10005 gives errorOnDestinatoin true and a primary code of 5. The byte
            // cast drops bits 8 through 15 and every bit above 16.
            bool errorOnDestinatoin = (0x10000 == (error & 0x10000));
            byte thePrimaryError = (byte)(error & 0xFF);

            // A primary code outside the enum is formatted as a system message from the full
            // original value, destination bit included.
            if (!Enum.IsDefined(typeof(SHFileOperationError), (int)thePrimaryError))
            {
                return ErrorHelper.FormatSystemMessage(error, IntPtr.Zero);
            }

            // Cases routed through BuildErrorMessage use the system text for that code and honour
            // the destination flag. Cases with dedicated resource strings ignore the flag, except
            // the redirection and root directory cases.
            switch ((SHFileOperationError)thePrimaryError)
            {
                case SHFileOperationError.DE_INVFUNCTION:
                    return BuildErrorMessage(SHFileOperationError.DE_INVFUNCTION, errorOnDestinatoin);

                case SHFileOperationError.DE_FILENOTFOUND:
                    return BuildErrorMessage(SHFileOperationError.DE_FILENOTFOUND, errorOnDestinatoin);

                case SHFileOperationError.DE_PATHNOTFOUND:
                    return BuildErrorMessage(SHFileOperationError.DE_PATHNOTFOUND, errorOnDestinatoin);

                case SHFileOperationError.DE_NOHANDLES:
                    return BuildErrorMessage(SHFileOperationError.DE_NOHANDLES, errorOnDestinatoin);

                case SHFileOperationError.DE_ACCESSDENIED:
                    return BuildErrorMessage(SHFileOperationError.DE_ACCESSDENIED, errorOnDestinatoin);

                case SHFileOperationError.DE_INVHANDLE:
                    return BuildErrorMessage(SHFileOperationError.DE_INVHANDLE, errorOnDestinatoin);

                case SHFileOperationError.DE_INSMEM:
                    return BuildErrorMessage(SHFileOperationError.DE_INSMEM, errorOnDestinatoin);

                case SHFileOperationError.DE_INVFILEACCESS:
                    return BuildErrorMessage(SHFileOperationError.DE_INVFILEACCESS, errorOnDestinatoin);

                case SHFileOperationError.DE_DELCURDIR:
                    return BuildErrorMessage(SHFileOperationError.DE_DELCURDIR, errorOnDestinatoin);

                case SHFileOperationError.DE_NOTSAMEDEVICE:
                    return BuildErrorMessage(SHFileOperationError.DE_NOTSAMEDEVICE, errorOnDestinatoin);

                case SHFileOperationError.DE_NODIRENTRY:
                    return BuildErrorMessage(SHFileOperationError.DE_NODIRENTRY, errorOnDestinatoin);

                case SHFileOperationError.DE_WRITEPROTECTED:
                    return BuildErrorMessage(SHFileOperationError.DE_WRITEPROTECTED, errorOnDestinatoin);

                case SHFileOperationError.DE_DRIVENOTREADY:
                    return BuildErrorMessage(SHFileOperationError.DE_DRIVENOTREADY, errorOnDestinatoin);

                case SHFileOperationError.DE_CRCDATAERROR:
                    return BuildErrorMessage(SHFileOperationError.DE_CRCDATAERROR, errorOnDestinatoin);

                case SHFileOperationError.DE_SEEKERROR:
                    return BuildErrorMessage(SHFileOperationError.DE_SEEKERROR, errorOnDestinatoin);

                case SHFileOperationError.DE_SECTORNOTFOUND:
                    return BuildErrorMessage(SHFileOperationError.DE_SECTORNOTFOUND, errorOnDestinatoin);

                case SHFileOperationError.DE_WRITEFAULT:
                    return BuildErrorMessage(SHFileOperationError.DE_WRITEFAULT, errorOnDestinatoin);

                case SHFileOperationError.DE_READFAULT:
                    return BuildErrorMessage(SHFileOperationError.DE_READFAULT, errorOnDestinatoin);

                case SHFileOperationError.DE_GENERALFAILURE:
                    return BuildErrorMessage(SHFileOperationError.DE_GENERALFAILURE, errorOnDestinatoin);

                case SHFileOperationError.DE_SHARINGVIOLATION:
                    return BuildErrorMessage(SHFileOperationError.DE_SHARINGVIOLATION, errorOnDestinatoin);

                case SHFileOperationError.DE_NOLOCNETPATH:
                    return BuildErrorMessage(SHFileOperationError.DE_NOLOCNETPATH, errorOnDestinatoin);

                case SHFileOperationError.DE_ACCESSDENIEDNET:
                    return BuildErrorMessage(SHFileOperationError.DE_ACCESSDENIEDNET, errorOnDestinatoin);

                case SHFileOperationError.DE_NETNAMENOTFOUND:
                    return BuildErrorMessage(SHFileOperationError.DE_NETNAMENOTFOUND, errorOnDestinatoin);

                // No system text is used here; the destination prefix is joined by hand to the
                // dedicated string.
                case SHFileOperationError.DE_TOOMANYREDIRS:
                    if (!errorOnDestinatoin)
                        return SHFileOperationStrings.ErrorTooManyRedirections;
                    return string.Format(CultureInfo.CurrentCulture, "{0} {1}",
                        SHFileOperationStrings.ErrorOccurredOnDestination,
                        SHFileOperationStrings.ErrorTooManyRedirections);

                case SHFileOperationError.DE_INVALPASSWD:
                    return BuildErrorMessage(SHFileOperationError.DE_INVALPASSWD, errorOnDestinatoin);

                case SHFileOperationError.DE_NODISKSPACE:
                    return BuildErrorMessage(SHFileOperationError.DE_NODISKSPACE, errorOnDestinatoin);

                case SHFileOperationError.DE_SAMEFILE:
                    return SHFileOperationStrings.ErrorSourceAndDestinationFilesAreTheSame;

                case SHFileOperationError.DE_MANYSRC1DEST:
                    return SHFileOperationStrings.ErrorMultiplePathsWereSpecifiedInSourceButOnlyOneDest;

                case SHFileOperationError.DE_DIFFDIR:
                    return SHFileOperationStrings.ErrorRenameOperationWasSpecifiedButDestPathIsDifferentDir;

                // The destination flag chooses between two separate strings instead of adding a
                // prefix.
                case SHFileOperationError.DE_ROOTDIR:
                    if (!errorOnDestinatoin)
                        return SHFileOperationStrings.ErrorSourceIsRootDirectoryCannotBeMovedOrRenamed;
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

                // Reached only for enum values not listed above. Unlike the check before the
                // switch, it formats the primary byte, not the full code.
                default:
                    return ErrorHelper.FormatSystemMessage(thePrimaryError, IntPtr.Zero);
            } // switch (error)
        }

        /// <summary>
        /// The enum value is used as a system error code to fetch the base text. Only these
        /// messages, not the dedicated strings, pass through FormattedMessageUtils.EnsureAccuracy.
        /// </summary>
        private static string BuildErrorMessage(SHFileOperationError error, bool errorOnDestinatoin)
        {
            string baseMessage = ErrorHelper.FormatSystemMessage((int)error, IntPtr.Zero);
            string message;
            if (!errorOnDestinatoin)
            {
                message = baseMessage;
            }
            else
            {
                // For a code with bit 0x10000 set, the result is the destination notice, a space,
                // then the system text.
                message = String.Format(CultureInfo.CurrentCulture, "{0} {1}",
                    SHFileOperationStrings.ErrorOccurredOnDestination, baseMessage);
            }

            return FormattedMessageUtils.EnsureAccuracy(message);
        }
    }
}
