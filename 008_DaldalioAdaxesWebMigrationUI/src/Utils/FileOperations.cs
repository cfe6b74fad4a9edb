/*
 * Deletes a file or a directory tree while ignoring any failure, and creates a new, uniquely named
 * folder under the user's temporary path.
 */
using System;
using System.Globalization;
using System.IO;

namespace Daldalio.Adaxes.Web.Migration.UI.Utils
{
    internal static class FileOperations
    {
        internal static void SafeDelete(string path)
        {
            // Both checks always run; a path that is neither a folder nor a file is ignored, and a
            // locked item stays where it is.
            if (System.IO.Directory.Exists(path))
            {
                try
                {
                    System.IO.Directory.Delete(path, true);
                }
                catch
                {
                }
            }

            if (File.Exists(path))
            {
                try
                {
                    File.Delete(path);
                }
                catch
                {
                }
            }
        }

        internal static string CreateTmpDirectory()
        {
            // With an empty format string, the GUID uses its default hyphenated form, so each call
            // creates a new folder and returns its full path.
            string tempDir =
                System.IO.Directory.CreateDirectory(Path.Combine(Path.GetTempPath(),
                        Guid.NewGuid().ToString(string.Empty, CultureInfo.InvariantCulture))).FullName;

            return tempDir;
        }
    }
}
