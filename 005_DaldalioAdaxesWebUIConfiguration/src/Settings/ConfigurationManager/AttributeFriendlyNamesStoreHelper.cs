/*
 * Copies the files whose names start with AttributeFriendlyNames between the shared application
 * data folder and an "{internal}\AttributeFriendlyNames" subfolder of a backup root. SaveTo copies
 * from the store to the backup, and LoadFrom copies from the backup to the store. Both build the
 * same relative path, so a root written by SaveTo can later be passed to LoadFrom.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.ConfigurationManager
{
	using Directory = System.IO.Directory;

	[SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "", Scope = "member", Target = "Daldalio.Adaxes.Web.UI.Configuration.Settings.ConfigurationManager.WebInterfaceConfigurationManager+AttributeFriendlyNamesStoreHelper.#SaveTo(System.String)")]
	[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "", Scope = "member", Target = "Daldalio.Adaxes.Web.UI.Configuration.Settings.ConfigurationManager.WebInterfaceConfigurationManager+AttributeFriendlyNamesStoreHelper.#LoadFrom(System.String)")]
	internal static class AttributeFriendlyNamesStoreHelper
	{
		private const string internalFolderName = "{internal}";
		private const string attributeFriendlyNames = "AttributeFriendlyNames";

		internal static void SaveTo(string rootBackupFolder)
		{
			string backFolder = Path.Combine(rootBackupFolder, internalFolderName);
			backFolder = Path.Combine(backFolder, attributeFriendlyNames);
			// The backup subfolder is created even when the store folder is missing, so it exists,
			// possibly empty, after the call.
			if (!Directory.Exists(backFolder))
			{
				Directory.CreateDirectory(backFolder);
			}

			string storeFolder = AdaxesEnvironment.GetCommonApplicationDataDirectory();
			if (!Directory.Exists(storeFolder))
				return;

			string[] names = Directory.GetFiles(storeFolder, "AttributeFriendlyNames*");
			foreach (string path in names)
			{
				string fileName = Path.GetFileName(path);
				if (fileName != null)
				{
					string destPath = Path.Combine(backFolder, fileName);
					// This copy doesn't overwrite, so a file of the same name already in the
					// backup subfolder makes File.Copy throw and stops the remaining copies.
					File.Copy(path, destPath);
				}
			}
		}

		internal static void LoadFrom(string rootBackupFolder)
		{
			string storeFolder = AdaxesEnvironment.GetCommonApplicationDataDirectory();
			{
				// The store folder is created before the backup is checked, so it exists
				// afterwards even when the backup holds no friendly-name folder.
				if (!Directory.Exists(storeFolder))
				{
					Directory.CreateDirectory(storeFolder);
				}
			}

			string sourceFolder = Path.Combine(rootBackupFolder, internalFolderName);
			sourceFolder = Path.Combine(sourceFolder, attributeFriendlyNames);
			if (!Directory.Exists(sourceFolder))
			{
				return;
			}

			string[] names = Directory.GetFiles(sourceFolder, "AttributeFriendlyNames*");
			foreach (string path in names)
			{
				string fileName = Path.GetFileName(path);
				if (fileName != null)
				{
					string destPath = Path.Combine(storeFolder, fileName);
					// Existing store files are overwritten, so the backed-up names replace the
					// current ones.
					File.Copy(path, destPath, true);
				}
			}
		}
	}
}
