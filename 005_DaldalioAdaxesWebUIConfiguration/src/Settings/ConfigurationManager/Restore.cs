/*
 * Restores web interface configurations from a backup archive. RestoreConfigurations creates a
 * temp folder and calls RestoreConfigurationsImpl, which unpacks the backup and restores the
 * attribute friendly names. It then completes site and virtual-directory data on the map and
 * creates missing destinations through PrepareAbsentConfigs. For each checked item it swaps in the
 * packaged sample and applies the backed-up Web.config through RestoreConfiguration. Each entry
 * point wraps its body in a DisposableAction whose delegates add one to
 * GlobalFlags.RestoreStartCount and subtract one from it, so nested calls stack the count.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Web.UI.Configuration.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.RestoreConfiguration;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using System.Windows.Forms;
using DialogResult = System.Windows.Forms.DialogResult;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.ConfigurationManager
{
	using Directory = System.IO.Directory;

	[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We should process any occurred exceptions")]
	internal static class Restore
	{
		/// <summary>
		/// Returns false when the restore reports failure or throws. Exceptions are logged rather
		/// than passed on, and the temporary folder is deleted in every case.
		/// </summary>
		internal static bool RestoreConfigurations(List<ConfigurationTypeMapItem> map, string fileName, RunMode runMode)
		{
			using (new DisposableAction(
				delegate
				{
					GlobalFlags.RestoreStartCount += 1;
				},
				delegate
				{
					GlobalFlags.RestoreStartCount -= 1;
				}))
			{
				bool success = false;
				string tempDirectory = string.Empty;
				try
				{
					tempDirectory = FileOperations.CreateTmpDirectory();
					success = RestoreConfigurationsImpl(map, fileName, tempDirectory, runMode);
				}
				catch (Exception ex)
				{
					ConfiguratorLogger.Log(MessageType.Error, ex);
					return success;
				}
				finally
				{
					FileOperations.SafeDelete(tempDirectory);
				}

				return success;
			}
		}

		#region RestoreConfiguration

		[SuppressMessage("Microsoft.Design", "CA1502:AvoidExcessiveComplexity")]
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We should process any occurred exceptions")]
		internal static bool RestoreConfiguration(WebInterfaceConfigurationManager manager,
			string configurationType, string configFileName, RunMode runMode)
		{
			using (new DisposableAction(
				delegate
				{
					GlobalFlags.RestoreStartCount += 1;
				},
				delegate
				{
					GlobalFlags.RestoreStartCount -= 1;
				}))
			{
				WebInterfaceConfiguration sampleOldInstance = manager.GetConfiguration(configurationType);
				if (sampleOldInstance == null)
					return false;
				// These values are read before LoadConfiguration so they survive the load. The
				// instance fetched afterwards gets the old configuration object back, and the
				// default one only if there was one.
				bool oldAutologonSetting = sampleOldInstance.ConfigurationSettings.AutoLogon.Enabled;
				// save for the case of fallback:
				object oldConfigurationObject = sampleOldInstance.ConfigurationObject;
				object oldDefaultConfigurationObject = sampleOldInstance.DefaultConfigurationObject;

				// the work itself:
				if (!manager.LoadConfiguration(configurationType, configFileName))
				{
					return false;
				}

				WebInterfaceConfiguration oldInstance = manager.GetConfiguration(configurationType);
				if (oldInstance == null)
					return false;

				oldInstance.ConfigurationObject = oldConfigurationObject;
				if (oldDefaultConfigurationObject != null)
				{
					oldInstance.DefaultConfigurationObject = oldDefaultConfigurationObject;
				}

				WebInterfaceConfigurationManager.ApplyPostRestoreModifications(sampleOldInstance, oldInstance);

				if (!manager.SaveConfigurationSettings(oldInstance, null))
				{
					return false;
				}

				bool autologonEnabled = oldInstance.ConfigurationSettings.AutoLogon.Enabled;
				// Autologon taken from the backup needs this computer to be trusted for
				// delegation. If it isn't, console runs log an error and switch autologon off in
				// web.config. GUI runs ask the user, and any answer but Yes also switches it off.
				if (autologonEnabled && !AuthSettingIISHelper.GetTrustedForDelegation())
				{
					if (runMode == RunMode.Console)
					{
						ConfiguratorLogger.Log(MessageType.Error, Strings.RestoreInConsoleWarningNotSetTrustDelegationForThisComputer);
						AuthSettingIISHelper.SetAutologonInWebConfig(manager, oldInstance, false);
						return true;
					}

					DialogResult dr = MessageBox.Show(Strings.RestoreInGuiWarningNotSetTrustDelegationForThisComputer,
						Strings.ApplicationTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning,
						MessageBoxDefaultButton.Button1, MainForm.CurrentCultureMessageBoxOptions);
					if (dr != DialogResult.Yes)
					{
						AuthSettingIISHelper.SetAutologonInWebConfig(manager, oldInstance, false);
						return true;
					}
				}

				// If applying the authentication setting throws, the web.config autologon flag
				// goes back to its value from before the restore and the error is logged.
				try
				{
					AuthSettingIISHelper.SetAuthSetting(manager, oldInstance, autologonEnabled);
				}
				catch (Exception ex)
				{
					AuthSettingIISHelper.SetAutologonInWebConfig(manager, oldInstance, oldAutologonSetting);
					CultureInfo ci = CultureInfo.CurrentCulture;
					// The template is formatted twice: invariantly with the configuration type,
					// then in the current culture with the exception message.
					string fullTemplate = string.Format(ic, Strings.RestoreAutologonSettingsFailedTemplate, configurationType);
					string message = string.Format(ci, fullTemplate, ex.Message);
					ConfiguratorLogger.Log(MessageType.Error, message);
				}

				return true;
			}
		}

		#endregion

		#region RestoreConfigurationsImpl

		/// <summary>
		/// Throws before touching anything if the sample archive is missing. The backup is unpacked
		/// into tempDirectory, where each configuration's files sit in a folder named by its source
		/// id. An item that fails in the per-item loop is logged, its saved original is copied
		/// back, the loop continues and the method returns false. An exception from
		/// PrepareAbsentConfigs instead ends the whole restore.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1502:AvoidExcessiveComplexity")]
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We should process any occurred exceptions")]
		static bool RestoreConfigurationsImpl(List<ConfigurationTypeMapItem> map,
			string fileName, string tempDirectory, RunMode runMode)
		{
			using (new DisposableAction(
				delegate
				{
					GlobalFlags.RestoreStartCount += 1;
				},
				delegate
				{
					GlobalFlags.RestoreStartCount -= 1;
				}))
			{
				// true if everything is fine
				bool success = true;
				if (!File.Exists(SampleConfigZipPath))
				{
					throw new InvalidOperationException(
						string.Format(CultureInfo.InvariantCulture, Strings.RestoreFailedFileNotFoundTemplate, SampleConfigZipPath));
				}

				// dearchive into tmp folder:
				BackupFileHelper.Dearchive(fileName, tempDirectory);

				// A null map returns false only after the backup has been unpacked; the caller
				// still deletes tempDirectory.
				if (map == null)
				{
					return false;
				}

				// info may be null, and without it no site data or favicon is taken from the
				// backup.
				BackupInfo info = BackupInfo.LoadBackupInfo(tempDirectory);

				AttributeFriendlyNamesStoreHelper.LoadFrom(tempDirectory);
				AttributeFriendlyNamesCache.ResetCache();

				foreach (ConfigurationTypeMapItem item in map)
				{
					if (info != null && info.ConfigSiteMap.ContainsKey(item.SrcId))
					{
						var pair = info.ConfigSiteMap[item.SrcId];
						if (string.IsNullOrEmpty(item.SrcVDirName))
						{
							item.SrcVDirName = pair.Item2;
						}
						// Backup data only fill gaps. An empty SrcVDirName takes pair.Item2, and a
						// negative DstSiteId is treated as unset and takes pair.Item1; values
						// already set on the item are kept.
						if (item.DstSiteId < 0)
						{
							item.DstSiteId = pair.Item1;
						}
					}
				}
				// prepare the target environment:
				PrepareAbsentConfigs(map, tempDirectory, info, runMode);

				// dearchive config sample from adaxes webui installation directory to temp folder:
				string sampleConfigTempDir = FileOperations.CreateTmpDirectory();

				try
				{
					ICSharpCode.SharpZipLib.Zip.FastZip fastZip = new ICSharpCode.SharpZipLib.Zip.FastZip();
					// The sample archive is unpacked once and copied into every checked
					// destination. Failure here returns false before any destination folder is
					// replaced.
					fastZip.ExtractZip(SampleConfigZipPath, sampleConfigTempDir, null);
				}
				catch (Exception ex)
				{
					ConfiguratorLogger.Log(MessageType.Error, ex);
					return false;
				}

				// create Hidden-Temp folder:
				string hiddenTempFolderPath = FileOperations.CreateLocalTempDirectory(
					WebInterfaceConfigurationManager.WebInterfaceDirectory, "hidden-temp-", true);

				// for each configuration, that had been checked to store from file:
				foreach (ConfigurationTypeMapItem checkedItem in map.Where(i => i.Checked))
				{
					string dstFolderPath = null;
					string saveOrigFolderPath = null;

					try
					{
						// get configType folder path
						dstFolderPath = WebInterfaceConfigurationManager.GetConfigurationPath(checkedItem.DstId);

						// write App_Offline.htm
						FileOperations.WriteAppOffline(dstFolderPath);

						// form save destination for possibly coruptive conditions:
						saveOrigFolderPath = Path.Combine(hiddenTempFolderPath, checkedItem.DstId + "-save");

						// try to save orig folder if it is wrong
						FileOperations.TryMoveConfigFolder(checkedItem.DstId, dstFolderPath, saveOrigFolderPath, hiddenTempFolderPath);

						// restore folder and acl:
						Directory.CreateDirectory(dstFolderPath);
						// The folder is recreated empty after the move and made to inherit its
						// parent's access rules. It is then marked offline again, because the
						// first App_Offline.htm went away with the old contents.
						FileOperations.RestoreInheritedAcl(dstFolderPath);

						// WriteAppOffline
						FileOperations.WriteAppOffline(dstFolderPath);

						// copy sample config into its folder:
						Utils.Interop.SHFileOperation.CopyFile(sampleConfigTempDir + "\\*.*", dstFolderPath);

						// get path to web.cinfig to restore
						string srcConfigTempDir = Path.Combine(tempDirectory, checkedItem.SrcId);
						// The backup's Web.config comes from the folder named by the source id,
						// while everything else is keyed by the destination id, so a backup can be
						// restored under a different configuration.
						string webConfigPath = Path.Combine(srcConfigTempDir, "Web.config");
						//restore web.config
						if (!RestoreConfiguration(WebInterfaceConfigurationManager.Instance,
							checkedItem.DstId, webConfigPath, runMode))
						{
							// A false result becomes an exception so that the catch below brings
							// back the saved original.
							throw new InvalidOperationException(
								string.Format(CultureInfo.InvariantCulture, Strings.RestoreConfigurationFailTemplate, checkedItem.DstId));
						}

						// copy logo:
						FileOperations.SafeGuiCopyFile(Path.Combine(srcConfigTempDir, WebInterfaceConfigurationManager.LogoFileName),
							WebInterfaceConfigurationManager.GetLogoFilePath(checkedItem.DstId));
						// copy favicon
						if (info != null && info.Version >= new Version(3, 2))
						{
							// The favicon is copied only for backups reporting version 3.2 or
							// later. Logo and favicon copy failures are logged as warnings and
							// don't fail the item.
							FileOperations.SafeGuiCopyFile(Path.Combine(srcConfigTempDir, WebInterfaceConfigurationManager.FavIconFileName),
								WebInterfaceConfigurationManager.GetFavIconFilePath(checkedItem.DstId));
						}
					}
					catch (Exception ex)
					{
						// just report that the restore failed
						ConfiguratorLogger.Log(MessageType.Error, ex);

						// restore original on error:
						if (!string.IsNullOrEmpty(dstFolderPath))
						{
							Directory.CreateDirectory(dstFolderPath);
							if (Directory.Exists(dstFolderPath))
							{
								// The save folder holds what TryMoveConfigFolder moved or copied
								// out, so copying it back returns the original files to the
								// destination.
								Utils.Interop.SHFileOperation.CopyFile(saveOrigFolderPath + "\\*.*", dstFolderPath);
							}
						}

						// return false since at least one restore operation was missed due to exception:
						success = false;
						// the rest is executed in finally block
					}
					finally
					{
						// and remove App_Offline.htm in any case:
						FileOperations.SafeDeleteAppOffline(dstFolderPath);

						// delete saveOrigFolderPath since we have processed it : either 1) on error - restored; or 2) on success - no need more (needed by moving from previous processing) :
						FileOperations.SafeDelete(saveOrigFolderPath);
					}
				}

				// cleanup
				FileOperations.SafeDelete(sampleConfigTempDir);
				FileOperations.SafeDelete(hiddenTempFolderPath);

				return success;
			}
		}

		/// <summary>
		/// Makes sure every checked item has a destination configuration before any files are
		/// replaced. An existing one gets a virtual directory on the chosen site unless its folder
		/// is a site root. For a missing one, the site id is resolved from the backup; items that
		/// can't be placed are logged and unchecked. The rest are created from the sample archive,
		/// after which the manager is reloaded. A missing backup folder, or a configuration that
		/// still can't be found, throws.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1502:AvoidExcessiveComplexity")]
		static void PrepareAbsentConfigs(List<ConfigurationTypeMapItem> map, string tempDirectory, BackupInfo info, RunMode runMode)
		{
			// data are fetched in constructor: (may be rebuilded in any moment)
			WebInterfaceConfigurationManager wicm = WebInterfaceConfigurationManager.Instance;

			foreach (ConfigurationTypeMapItem item in map.Where(i => i.Checked))
			{
				string srcConfigTempDir = Path.Combine(tempDirectory, item.SrcId);
				if (!Directory.Exists(srcConfigTempDir))
				{
					throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
						Strings.WizardCouldntFindConfigurationTemplate, item.SrcId));
				}

				// check configuration exist:
				WebInterfaceConfiguration existManager = wicm.GetConfiguration(item.DstId);
				if (existManager != null)
				{
					// if exists - sure in site: need to check possiblely migration of site
					string guipath = item.SrcVDirName;
					// For example, restoring into the same site id keeps the virtual directory
					// name the folder already has. Another site gets SrcVDirName, or
					// ConfigurationType if that is empty.
					if (string.IsNullOrEmpty(guipath))
					{
						guipath = existManager.ConfigurationType;
					}
					string path = existManager.GetFolderPath();
					long siteId = AuthSettingIISHelper.GetSiteId(path);
					// if restoring into the same site - we can preserve original vdir name
					if (siteId == item.DstSiteId)
					{
						guipath = AuthSettingIISHelper.GetVDirName(path);
					}
					// if restore to root there is nothing to do - the configuration already presents:
					if (AuthSettingIISHelper.IsSiteRoot(path, siteId))
						continue;

					// there is always something to do:
					AuthSettingIISHelper.CreateVDir(item.DstSiteId, path, guipath, item.SrcVDirName, null);
				}
				else
				{
					if (item.DstSiteId < 0)
					{
						// try to determine by backup information
						if (info != null && info.ConfigSiteMap.ContainsKey(item.SrcId))
						{
							var pair = info.ConfigSiteMap[item.SrcId];
							item.DstSiteId = pair.Item1;
						}
						else
						{
							ConfiguratorLogger.Log(MessageType.Error, string.Format(CultureInfo.CurrentCulture,
									Strings.RestoreFailedSiteNotFoundTemplate, item.SrcId, item.DstSiteId));
							// The restore loop skips unchecked items, so these are only reported
							// here and are not restored.
							item.Checked = false;
							continue;
						}
					}
						
					// site exists - need to create
					string sampleConfigTempDir = string.Empty;
					try
					{
						if (!File.Exists(SampleConfigZipPath))
						{
							throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
								Strings.RestoreFailedFileNotFoundTemplate, item.DstId, SampleConfigZipPath));
						}

						// dearchive config sample from adaxes webui installation directory to temp folder:
						sampleConfigTempDir = FileOperations.CreateTmpDirectory();

						ICSharpCode.SharpZipLib.Zip.FastZip fastZip = new ICSharpCode.SharpZipLib.Zip.FastZip();
						fastZip.ExtractZip(SampleConfigZipPath, sampleConfigTempDir, null);

						Helper.AddConfig(item.DstId, item.SrcVDirName, item.DstSiteId, sampleConfigTempDir, runMode);

						// The manager is reinitialized so that the lookup below can see the
						// configuration just added.
						WebInterfaceConfigurationManager.Instance.Initialize(true);
						existManager = wicm.GetConfiguration(item.DstId);
					}
					finally
					{
						FileOperations.SafeDelete(sampleConfigTempDir);
					}

					if (existManager == null)
					{
						throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
							Strings.WizardCouldntFindConfigurationTemplate, item.DstId));
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Computed once, when the type is initialized, from WebInterfaceDirectory; both restore
		/// paths check that this file exists before unpacking it.
		/// </summary>
		internal static readonly string SampleConfigZipPath =
			Path.Combine(WebInterfaceConfigurationManager.WebInterfaceDirectory, "WebUI.default.zip");

		static readonly CultureInfo ic = CultureInfo.InvariantCulture;
	}
}
