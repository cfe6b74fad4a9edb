using System;
using System.Globalization;
using Daldalio.Spml2Library.Resources;

namespace Daldalio.Spml2Library.Utils
{
    /// <summary>
    /// Contains common logic for exceptions verification.
    /// </summary>
    public static class ExceptionHelper
    {
        /// <summary>
        /// Throws <see cref="ArgumentNullException"/> or
        /// <see cref="ArgumentException"/> if
        /// <paramref name="value"/> is <c>null</c> or is an empty string.
        /// </summary>
        /// <param name="value">The string to verify.</param>
        /// <param name="valueName">The parameter name to verify.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="value"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// The <paramref name="value"/> parameter is an empty string.
        /// </exception>
        /// <remarks>
        /// Useful at the beginning of a method to check its preconditions.
        /// </remarks>
        public static void ThrowIfNullOrEmpty(string value, string valueName)
        {
            // Null and empty input are reported with different exception types, so callers can
            // tell them apart.
            if (value == null)
            {
                throw new ArgumentNullException(valueName);
            }
            if (value.Length == 0)
            {
                throw new ArgumentException(
                    Strings.ErrorParamStringCannotBeEmpty, valueName);
            }
        }

        /// <summary>
        /// Replaces the <paramref name="format"/>
        /// item in a specified <see cref="String"/> with the string representation
        /// of a corresponding value in a specified array.
        /// </summary>
        /// <param name="format">A format <see cref="String"/>.</param>
        /// <param name="args">An <see cref="Object"/> array containing zero or
        /// more objects to format.</param>
        /// <returns>A copy of <paramref name="format"/> in which the format items
        /// have been replaced by the string representation of the corresponding
        /// objects in <paramref name="args"/>.
        /// </returns>
        /// <remarks>
        /// Useful to build exception messages.
        /// </remarks>
        public static string FormatMessage(string format, params object[] args)
        {
            // A null or empty format is rejected before formatting. A format item beyond the
            // length of args makes string.Format throw FormatException.
            ThrowIfNullOrEmpty(format, "format");
            // Uses the current culture to build message like:
            //      "The following unexpected error occured : {0}"
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }
    }
}
