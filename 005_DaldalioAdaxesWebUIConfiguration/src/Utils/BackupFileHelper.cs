/*
 * Reads, writes and checks zip backups of web interface configurations using SharpZipLib. A backup
 * holds one folder per configuration type, each with a Web.config directly inside, plus an
 * optional backup info entry that maps types to site IDs and virtual directory names. Dearchive
 * unpacks an archive into a folder, Archive packs a folder recursively, and GetConfigurationTypes
 * lists the types for the restore wizard's map. Validate rejects files that are neither an
 * application configuration file nor such an archive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.RestoreConfiguration;
using System.Configuration;
using Microsoft.Web.Administration;
using System.DirectoryServices;
using System.Security.Principal;
using System.Globalization;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
    using Directory = System.IO.Directory;

	internal static class BackupFileHelper
	{
		private static readonly StringComparer ordinalIgnoreCaseComparer = StringComparer.OrdinalIgnoreCase;

		public static void Dearchive (string fileName, string destinationFolder)
		{
			var fsInput = File.OpenRead (fileName);

			// Entry paths are compared against this full root, which ends with a separator so that
			// a sibling such as C:\TmpX does not match the root C:\Tmp.
			var destinationRoot = Path.GetFullPath (String.IsNullOrEmpty (destinationFolder) ? "." : destinationFolder);
			if (!destinationRoot.EndsWith (Path.DirectorySeparatorChar.ToString (), StringComparison.Ordinal))
				destinationRoot += Path.DirectorySeparatorChar;

			using (var zipInput = new ZipInputStream (fsInput))
			{
				ZipEntry entry;
				while ((entry = zipInput.GetNextEntry ()) != null)
				{
					var destinationPath = MakePathAbsolute (entry.Name, destinationFolder);
					// An entry whose combined path resolves outside the destination, for example
					// ..\x.txt, is skipped without error.
					if (!IsWithinFolder (destinationPath, destinationRoot))
						continue;

					if (entry.IsDirectory)
					{
						Directory.CreateDirectory (destinationPath);
						continue;
					}
					var directoryPath = Path.GetDirectoryName (destinationPath);

					// Parent folders are created on demand, since a zip archive need not contain
					// separate directory entries.
					if (!String.IsNullOrEmpty (directoryPath) && !Directory.Exists (directoryPath))
					{
						Directory.CreateDirectory (directoryPath);
					}

					using (var fsOut = File.Create (destinationPath))
					{
						var data = new byte[2048];
						while (true)
						{
							var size = zipInput.Read (data, 0, data.Length);
							if (size <= 0) break;
							fsOut.Write (data, 0, size);
						}
					}
				}
			}
		}

		/// <summary>
		/// Packs every file under sourceFolder with entry names relative to it and writes a
		/// directory entry for each subfolder before descending into it. Entry names assume
		/// sourceFolder has no trailing separator, because MakePathRelative strips its length plus
		/// one.
		/// </summary>
		public static void Archive (string fileName, string sourceFolder)
		{
			var fsOut = File.Create (fileName);

			using (var zipOut = new ZipOutputStream (fsOut))
			{
				zipOut.SetLevel (9);	// best result

				var factory = new ZipEntryFactory ();
				CompressDirectory (sourceFolder, zipOut, factory, sourceFolder);
				zipOut.Finish ();
			}
		}

		/// <summary>
		/// Opens the archive's entry list and adds one unchecked item per Web.config exactly one
		/// folder deep, named after that folder, with site fields set to -1 and names set to empty.
		/// If a backup info entry is found, its site map then fills SrcSiteId and SrcVDirName.
		/// Errors are logged, and whatever items were collected so far are returned, possibly none.
		/// </summary>
		public static IList<ConfigurationTypeMapItem> GetConfigurationTypes (string fileName)
		{
			var map = new List<ConfigurationTypeMapItem> ();
			BackupInfo backupInfo = null;

			try
			{
				using (var zipFile = new ZipFile (fileName))
				{
					foreach (var zipEntry in zipFile.Cast<ZipEntry> ().Where (entry => entry.IsFile))
					{
						if (ordinalIgnoreCaseComparer.Equals (BackupInfo.BackupInfoFileName, zipEntry.Name))
						{
							var stream = zipFile.GetInputStream (zipEntry);

							using (var readStream = new StreamReader (stream, System.Text.Encoding.UTF8, false, 8192))
							{
								var configData = readStream.ReadToEnd ();
								backupInfo = new BackupInfo (configData);
							}
							continue;
						}
						
						if (IsOneLevelNested (zipEntry.Name) && IsConfigurationFileName (zipEntry.Name))
						{
							var dirName = Path.GetDirectoryName (zipEntry.Name);

							map.Add (
								new ConfigurationTypeMapItem
								{
									Checked = false,
									SrcId = dirName,
									SrcDesignation = dirName,
									SrcSiteId = -1,
									SrcVDirName = String.Empty,
									DstId = String.Empty,
									DstSiteId = -1
								});
						}
					}
				}

				System.Tuple<long, string> configSite;
				// Applied after the loop because the info entry may appear before or after the
				// configuration folders in the archive.
				if (backupInfo != null && backupInfo.ConfigSiteMap.Count > 0)
				{
					foreach (var item in map)
					{
						if (backupInfo.ConfigSiteMap.TryGetValue (item.SrcId, out configSite))
						{
							item.SrcSiteId = configSite.Item1;
							// A null virtual directory name is stored as an empty string.
							item.SrcVDirName = configSite.Item2 ?? String.Empty;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Log (Daldalio.Adaxes.MessageType.Error, ex);
			}
			return map;
		}

		/// <summary>
		/// Returns silently for a valid file and otherwise throws
		/// WebInterfaceConfigurationException. Read errors are wrapped with their own message,
		/// while a readable zip with no Web.config one level deep gets the plain invalid-format
		/// message.
		/// </summary>
		public static void Validate (string fileName)
		{
			if (IsApplicationConfigurationFile (fileName))
				return;

			var validBackup = false;

			try
			{
				var fsInput = File.OpenRead (fileName);

				using (var zipInput = new ZipInputStream (fsInput))
				{
					ZipEntry entry;
					while ((entry = zipInput.GetNextEntry ()) != null)
					{
						// Entries are streamed in order and the scan stops at the first matching
						// Web.config.
						if (!entry.IsFile)
							continue;

						if (IsOneLevelNested (entry.Name) && IsConfigurationFileName (entry.Name))
						{
							validBackup = true;
							break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				throw new WebInterfaceConfigurationException (
					String.Format (
						CultureInfo.CurrentCulture,
						Resources.Strings.InvalidBackupFileFormatTemplate, ex.Message), ex);
			}

			if (!validBackup)
			{
				throw new WebInterfaceConfigurationException (Resources.Strings.InvalidBackupFileFormatMessage);
			}
		}

		/// <summary>
		/// True when the .NET configuration system opens the file as an exe configuration; any
		/// exception yields false.
		/// </summary>
		public static bool IsApplicationConfigurationFile (string fileName)
		{
			System.Configuration.Configuration config = null;
			try
			{
				var map = new ExeConfigurationFileMap () {ExeConfigFilename = fileName};
				config = ConfigurationManager.OpenMappedExeConfiguration (map, ConfigurationUserLevel.None);
			}
			catch (Exception)
			{
			}

			return (config != null);
		}

		/// <summary>
		/// For example, Portal\Web.config has directory "Portal", so true; Web.config has an empty
		/// directory, so false; A\B\Web.config has "A\B", which contains a separator, so false.
		/// </summary>
		static bool IsOneLevelNested (string fileName)
		{
			var dirName = Path.GetDirectoryName (fileName);

			return !String.IsNullOrEmpty (dirName) && dirName.IndexOf (Path.DirectorySeparatorChar) == -1;
		}

		static bool IsConfigurationFileName (string fileName)
		{
			return ordinalIgnoreCaseComparer.Equals (Path.GetFileName (fileName), "Web.config");
		}

		/// <summary>
		/// Files of a folder are written before its subfolders, and each subfolder gets a directory
		/// entry before its own contents.
		/// </summary>
		static void CompressDirectory (string path, ZipOutputStream zipStream, ZipEntryFactory factory, string rootPath)
		{
			var files = Directory.GetFiles (path);
			foreach (var filename in files)
			{
				CompressFile (filename, zipStream, factory, rootPath);
			}

			var folders = Directory.GetDirectories (path);
			foreach (var folder in folders)
			{
				var entry = factory.MakeDirectoryEntry (MakePathRelative (folder, rootPath), true);
				entry.IsUnicodeText = true;
				zipStream.PutNextEntry (entry);
				CompressDirectory (folder, zipStream, factory, rootPath);
			}
		}

		static void CompressFile (string filePath, ZipOutputStream zipStream, ZipEntryFactory factory, string rootPath)
		{
			var entry = factory.MakeFileEntry (MakePathRelative (filePath, rootPath), useFileSystem: false);
			entry.IsUnicodeText = true;

			var fileInfo = new FileInfo (filePath);
			entry.Size = fileInfo.Length;

			entry.DateTime = DateTime.Now;	// to reflect archiving time

			zipStream.PutNextEntry (entry);

			using (var fsInput = File.OpenRead (filePath))
			{
				var buffer = new byte [4096];
				int read;
				do
				{
					read = fsInput.Read (buffer, 0, buffer.Length);
					zipStream.Write (buffer, 0, read);
				}
				while (read > 0);
			}
		}

		static string MakePathRelative (string fullPath, string rootPath)
		{
			// For example, root C:\Src with C:\Src\Portal\Web.config gives Portal\Web.config; the
			// +1 drops the separator after the root.
			return fullPath.Substring (rootPath.Length + 1);
		}

		static string MakePathAbsolute (string relativePath, string rootPath)
		{
			return Path.Combine (rootPath, relativePath);
		}

		static bool IsWithinFolder (string path, string folderFullPath)
		{
			var fullPath = Path.GetFullPath (path);
			// A case-insensitive prefix match; folderFullPath must already end with a separator,
			// which Dearchive ensures before calling.
			return fullPath.StartsWith (folderFullPath, StringComparison.OrdinalIgnoreCase);
		}

	}
}
