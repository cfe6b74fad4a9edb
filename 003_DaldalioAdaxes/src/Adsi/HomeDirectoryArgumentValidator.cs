namespace Daldalio.Adaxes.Adsi
{
    using System;
    using Resources;
    using Daldalio.Adaxes.Utils.ValueReferences;

    /// <summary>
    /// Provides methods to validate method arguments.
    /// </summary>
    internal static class HomeDirectoryArgumentValidator
    {
        #region Public methods
        /// <summary>
        /// Checks if the Home directory is correct.
        /// </summary>
        /// <param name="homeDirectory">Home directory.</param>
        /// <param name="argName">The name of the argument that contains the argument value.</param>
        /// <param name="areValueRefsAllowed">
        /// A Boolean value indicating whether value references in an argument value are allowed.
        /// </param>
        public static void CheckHomeDirectoryArg(string homeDirectory, string argName, bool areValueRefsAllowed)
        {
            // Home directories are checked as paths, so path separators are allowed; the asterisk
            // is still rejected.
            CheckFilePathOrNameArg(
                homeDirectory,
                argName,
                AdsiStrings.ErrorHomeDirectoryPathConatainsInvalidCharacters,
                false, areValueRefsAllowed);
        }

        /// <summary>
        /// Checks if the Home drive is correct.
        /// </summary>
        /// <param name="homeDrive">Home drive.</param>
        /// <param name="argName">The name of the argument that contains the argument value.</param>
        public static void CheckHomeDriveArg(string homeDrive, string argName)
        {
            // Unlike the path checks, an empty drive raises ArgumentNullException rather than
            // ArgumentException.
            if (string.IsNullOrEmpty(homeDrive))
            {
                throw new ArgumentNullException(argName);
            }

            if (!IsDriveLetterFormCorrect(homeDrive))
            {
                throw new ArgumentException(AdsiStrings.ErrorHomeDriverHasInvalidFormat, argName);
            }
        }

        /// <summary>
        /// Checks if the Destination folder path is correct.
        /// </summary>
        /// <param name="destinationFolderPath">Destination folder path.</param>
        /// <param name="argName">The name of the argument that contains the argument value.</param>
        /// <param name="areValueRefsAllowed">
        /// A Boolean value indicating whether value references in an argument value are allowed.
        /// </param>
        public static void CheckDestinationFolderPathArg(string destinationFolderPath, string argName, bool areValueRefsAllowed)
        {
            CheckFilePathOrNameArg(
                destinationFolderPath,
                argName,
                AdsiStrings.ErrorDestinationFolderPathConatainsInvalidCharacters,
                false, areValueRefsAllowed);
        }

        /// <summary>
        /// Checks if the Share name is correct.
        /// </summary>
        /// <param name="shareName">Share name.</param>
        /// <param name="argName">The name of the argument that contains the argument value.</param>
        /// <param name="areValueRefsAllowed">
        /// A Boolean value indicating whether value references in an argument value are allowed.
        /// </param>
        public static void CheckShareNameArg(string shareName, string argName, bool areValueRefsAllowed)
        {
            CheckFilePathOrNameArg(
                shareName,
                argName,
                AdsiStrings.ErrorShareNameConatainsInvalidCharacters,
                true, areValueRefsAllowed);
        }

        /// <summary>
        /// Checks if the User limit is correct.
        /// </summary>
        /// <param name="userLimit">User limit.</param>
        /// <param name="argName">The name of the argument that contains the argument value.</param>
        public static void CheckUserLimitArg(int userLimit, string argName)
        {
            // Only zero is rejected; negative values pass this check.
            if (userLimit == 0)
            {
                throw new ArgumentException(AdsiStrings.ErrorIvalidUserLimit, argName);
            }
        }

        /// <summary>
        /// Returns if the format of the specified drive string is correct.
        /// </summary>
        /// <param name="drive">Drive string.</param>
        public static bool IsDriveLetterFormCorrect(string drive)
        {
            if (drive.Length != 2)
            {
                return false;
            }

            char driveLetter = drive[0];

            if (!char.IsLetter(driveLetter) || !char.IsUpper(driveLetter))
            {
                return false;
            }

            if (drive[1] != ':')
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Private methods
        private static void CheckFilePathOrNameArg(
            string name,
            string argName,
            string msgForInvalidCharsException,
            bool checkFileName,
            bool areValueRefsAllowed)
        {
            if (name == null)
            {
                throw new ArgumentNullException(argName);
            }

            // Checked on the raw value, before value references are removed, so a value made up
            // only of references still passes this check.
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException(AdsiStrings.ErrorArgumentStringCannotBeEmpty, argName);
            }

            if (areValueRefsAllowed)
            {
                // References are removed before the character check, so characters inside a
                // reference do not count as invalid.
                name = ValueReferenceExpression.RemoveValueReferences(name);
            }

            // A share name is checked as a file name, which also rejects separators such as '\';
            // the other arguments are checked as paths.
            if ((checkFileName && ContainsInvalidFileNameChars(name, false)) ||
                (!checkFileName && ContainsInvalidPathChars(name, false)))
            {
                throw new ArgumentException(msgForInvalidCharsException, argName);
            }
        }

        /// <summary>
        /// Returns if a file path contains invalid chars.
        /// </summary>
        /// <param name="path">File path.</param>
        /// <param name="wildcardIsAllowed">Defines whether wildcard chars are allowed.</param>
        /// <returns>True if the file path contains invalid chars, otherwise false.</returns>
        public static bool ContainsInvalidPathChars(string path, bool wildcardIsAllowed)
        {
            return ContainsInvalidCharsImpl(path, System.IO.Path.GetInvalidPathChars(), wildcardIsAllowed);
        }

        /// <summary>
        /// Returns if a file name contains invalid chars.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <param name="wildcardIsAllowed">Defines whether wildcard chars are allowed.</param>
        /// <returns>True if the file name contains invalid chars, otherwise false.</returns>
        public static bool ContainsInvalidFileNameChars(string fileName, bool wildcardIsAllowed)
        {
            return ContainsInvalidCharsImpl(fileName, System.IO.Path.GetInvalidFileNameChars(), wildcardIsAllowed);
        }

        private static bool ContainsInvalidCharsImpl(string str, char[] invalidChars, bool wildcardIsAllowed)
        {
            if (!wildcardIsAllowed)
            {
                // Copies into a new array one element longer, so the array returned by
                // GetInvalidPathChars or GetInvalidFileNameChars is not modified when the asterisk
                // is added.
                char[] arrChars = new char[invalidChars.Length + 1];
                invalidChars.CopyTo(arrChars, 0);
                arrChars[arrChars.Length - 1] = '*';

                return str.IndexOfAny(arrChars) != -1;
            }

            return str.IndexOfAny(invalidChars) != -1;
        }
        #endregion
    }
}
