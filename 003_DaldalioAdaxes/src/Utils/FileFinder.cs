using System;
using System.IO;

using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// This class encloses file finding functionality.
    /// </summary>
    internal class FileFinder
    {
        #region Public Methods

        /// <summary>
        /// Finds the specified file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>The path of the file found or null if file was not found.</returns>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="fileName"/> is <see langword="null"/>.
        /// </exception>
        public static string FindFile(string fileName)
        {
            // The application's base directory is searched first, so a file there takes precedence
            // over one in common application data.
            string result = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            if (File.Exists(result))
            {
                return result;
            }

            // Path.Combine throws on null, and an absolute fileName replaces the base directory
            // entirely.
            result = Path.Combine(AdaxesEnvironment.GetCommonApplicationDataDirectory(), fileName);
            if (File.Exists(result))
            {
                return result;
            }

            return null;
        }

        #endregion
    }
}
