/*
 * Reads localized strings from the web application's global .resx files on disk and object type
 * icons from its image folder. The constructor checks that the given folder looks like a web
 * application root. GetResource resolves "File, Key" references through GetParsedFile, which
 * caches each parsed file by name; ParseFile loads the culture-specific file or falls back to the
 * neutral one. References that cannot be resolved come back unchanged, and image reads return null
 * instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.IO;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
    using Directory = System.IO.Directory;

    internal class ReadFileGlobalResourceRetriever : GlobalResourceRetriever
    {
        private const string globalResourcesDirName = @"App_GlobalResources";

        private const string globalImagesDirName = @"Images";

        private const string globalObjectTypeImagesDirName = @"ObjectTypeIcons";

        private const string resourceFileExtension = ".resx";

        private readonly string globalResourcesDir;

        private readonly string globalObjectTypeImagesDir;

        /// <summary>
        /// Cache of parsed files keyed by file name, ignoring case; files that fail to load are
        /// never stored, so they are read from disk again on the next request.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> parsedFiles
            = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Throws ArgumentException when the folder is missing or has no App_GlobalResources
        /// subfolder; the icons folder is not checked here, because GetImageBinary returns null for
        /// a missing file.
        /// </summary>
        public ReadFileGlobalResourceRetriever(string webApplicationDir)
        {
            if (Directory.Exists(webApplicationDir) == false)
            {
                string errorString = string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.DirectoryNotExistTemplate,
                    webApplicationDir);

                throw new ArgumentException(errorString, "webApplicationDir");
            }

            this.globalResourcesDir = Path.Combine(webApplicationDir, globalResourcesDirName);
            if (Directory.Exists(globalResourcesDir) == false)
            {
                string errorString = string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.DirectoryNotWebAppRootTemplate,
                    webApplicationDir);

                throw new ArgumentException(errorString, "webApplicationDir");
            }

            this.globalObjectTypeImagesDir = Path.Combine(Path.Combine(webApplicationDir, globalImagesDirName), globalObjectTypeImagesDirName);
        }

        public override string GetResource(string resourceKey)
        {
            Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(resourceKey, "resourceKey");

            // The key must contain exactly one comma: "Strings, Title" gives file "Strings" and
            // key "Title", while "Title" or "A, B, C" are returned as given.
            string[] keyParts = resourceKey.Split(',');
            if (keyParts.Length != 2)
            {
                return resourceKey;
            }

            // Spaces around each part are dropped; a part that is empty after trimming makes the
            // whole reference come back unchanged.
            string filename = (keyParts[0] ?? "").Trim();
            string key = (keyParts[1] ?? "").Trim();

            if (string.IsNullOrEmpty(filename) || string.IsNullOrEmpty(key))
            {
                return resourceKey;
            }

            Dictionary<string, string> fileResources = GetParsedFile(filename);
            // Key matching ignores case, because each parsed dictionary uses an ordinal
            // ignore-case comparer.
            if (fileResources == null || !fileResources.ContainsKey(key))
            {
                return resourceKey;
            }

            return fileResources[key];
        }

        public Image GetImage(string fileName)
        {
            byte[] imageBinary = GetImageBinary(fileName);
            return ImageHelper.GetImage(ref imageBinary);
        }

        public byte[] GetImageBinary(string fileName)
        {
            Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(fileName, "fileName");

            // Names are resolved under Images\ObjectTypeIcons of the web application; a missing
            // file and a read error both yield null.
            string fullImageFileName = Path.Combine(this.globalObjectTypeImagesDir, fileName);
            if (File.Exists(fullImageFileName) == false)
            {
                return null;
            }

            try
            {
                return File.ReadAllBytes(fullImageFileName);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private Dictionary<string, string> GetParsedFile(string filename)
        {
            Dictionary<string, string> resources;
            lock (this.parsedFiles)
            {
                // Check if the file has already been previously parsed.
                if (this.parsedFiles.TryGetValue(filename, out resources))
                    return resources;
            }

            // Parse the file
            resources = this.ParseFile(filename);
            // A failed parse is returned without being cached, so the next lookup tries the disk
            // again.
            if (resources == null)
            {
                return null;
            }

            // Store parsed file
            lock (this.parsedFiles)
            {
                // Parsing runs outside the lock so that a slow read does not block other lookups;
                // if two threads parse the same file, the first stored result is kept and returned
                // to both.
                if (this.parsedFiles.ContainsKey(filename))
                {
                    resources = this.parsedFiles[filename];
                }
                else
                {
                    this.parsedFiles.Add(filename, resources);
                }
            }

            return resources;
        }

        private Dictionary<string, string> ParseFile(string filename)
        {
            // Check if the required localized file exists, fallback to non-localized file
            // if it does not.
            string resourceFile = Path.Combine(globalResourcesDir, filename + "." + CultureInfo.CurrentUICulture.TwoLetterISOLanguageName + resourceFileExtension);
            // With UI culture German, "Strings" is first looked up as Strings.de.resx and then as
            // Strings.resx; null is returned when neither exists.
            string neutralResourceFile = Path.Combine(globalResourcesDir, filename + resourceFileExtension);
            if (File.Exists(resourceFile) == false)
            {
                if (File.Exists(neutralResourceFile) == false)
                {
                    return null;
                }

                // Use neutral language resource file
                resourceFile = neutralResourceFile;
            }
            
            // Try to read the specified resource file
            try
            {
                Dictionary<string, string> resources = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                using (ResXResourceReader rr = new ResXResourceReader(resourceFile))
                {
                    foreach (DictionaryEntry entry in rr)
                    {
                        var key = entry.Key as string;
                        if (key != null)
                        {
                            var value = entry.Value as string;
                            // Only string values are kept and the first occurrence of a key wins;
                            // since keys ignore case, "Title" and "TITLE" collapse into one entry.
                            if (value != null && resources.ContainsKey(key) == false)
                            {
                                resources.Add(key, value);
                            }
                        }
                    }
                }
                return resources;
            }
            catch (Exception)
            {
                // Any read or parse failure yields null, so GetResource returns the raw reference
                // for every key of that file.
                return null;
            }
        }
    }
}
