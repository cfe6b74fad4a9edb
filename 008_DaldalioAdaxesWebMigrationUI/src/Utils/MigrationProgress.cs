/*
 * Restores a single web interface configuration from an extracted backup folder into the service's
 * web interface configuration container, and fills the wizard's configuration map from a backup
 * file. RestoreConfiguration counts running restores in GlobalFlags, creates the destination
 * object first when the map item asks for it, and runs the migration. Errors are returned to the
 * caller instead of thrown, and an object created by a failed call is deleted again. The service
 * connection and credentials for every directory call come from the context's AdaxesServiceInfo.
 * The file also defines the exception type that BackupFileHelper.Validate throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration;
using RestoreProgressDialog = Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration.RestoreProgressDialog;
using Daldalio.Adaxes.Web.Migration.UI.Resources;
using Strings = Daldalio.Adaxes.Web.Migration.UI.Resources.Strings;
using Daldalio.Adaxes.Web.Migration.Utils;

namespace Daldalio.Adaxes.Web.Migration.UI.Utils
{
    static internal class MigrationProgress
    {
        #region Restore

        /// <summary>
        /// Receives progress as a percentage.
        /// </summary>
        internal delegate void PercentsReportDelegate(int percents);

        /// <summary>
        /// Returns null on success; an exception raised inside the try block is returned to the
        /// caller rather than thrown.
        /// </summary>
        internal static Exception RestoreConfiguration(ConfigurationMapItem item, RestoreProgressDialog.MigrateContext context, PercentsReportDelegate reportDelegate)
        {
            // Paired with the decrement in finally, so GlobalFlags.IsRestoring stays true while
            // any restore is running and the count returns to its earlier value even after a
            // failure.
            GlobalFlags.RestoreStartCount++;

            // Captured before the try block so the catch block knows whether this call is
            // responsible for the destination object.
            bool mustDeleteOnFail = item.DestinationConfig.MustBeCreated;
            IAdmWebUITypeConfiguration destConfig = null;

            try
            {
                // This is the only progress report the method makes.
                reportDelegate(10);

                if (mustDeleteOnFail)
                {
                    destConfig = CreateWebConfig(context, item.DestinationConfig.ConfigName, item.DestinationConfig.RawDisplayName, item.DestinationConfig.CurrentComputerOnly);
                }
                else
                {
                    destConfig = item.DestinationConfig.Config;
                }

                // Covers a map item that refers to an existing configuration but holds none.
                if (destConfig == null)
                {
                    throw new InvalidOperationException(Strings.ErrorDestConfigNotSpecified);
                }

                // Expects the backup to be extracted already: with BackupFolderPath "C:\Temp\X"
                // and SourceConfigName "Portal", the folder "C:\Temp\X\Portal" must exist.
                string sourcePath = Path.Combine(context.BackupFolderPath, item.SourceConfigName);
                if (!System.IO.Directory.Exists(sourcePath))
                {
                    throw new InvalidOperationException(Strings.ErrorSourceConfigPathNotExists);
                }

                var configContainer = GetWebUIConfigContainer(context);

                // All of the migration work happens in this call, and any exception it throws goes
                // to the catch block below.
                new MigrationProcessor(sourcePath, item.SourceConfigName, destConfig, configContainer).Migrate();
            }
            catch (Exception ex)
            {
                // Only an object created by this call is deleted, and existing configurations are
                // left alone; delete errors are ignored so that the original exception is the one
                // returned.
                if (mustDeleteOnFail && destConfig != null)
                {
                    try
                    {
                        ((IADsDeleteOps)destConfig).DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_AUTO);
                    }
                    catch (Exception)
                    {
                    }
                }

                return ex;
            }
            finally
            {
                GlobalFlags.RestoreStartCount--;
            }

            return null;
        }

        /// <summary>
        /// Opens the container with the stored credentials, using the same path lookup that
        /// CreateWebConfig uses.
        /// </summary>
        private static IAdmWebUIConfigurationContainer GetWebUIConfigContainer(RestoreProgressDialog.MigrateContext context)
        {
            IAdmService service = context.AdaxesServiceInfo.Service;
            string username = context.AdaxesServiceInfo.Username;
            string password = context.AdaxesServiceInfo.Password;
            string configPath = service.Backend.GetConfigurationContainerPath("WebUIConfigurationContainer");
            return (IAdmWebUIConfigurationContainer)service.OpenObject(configPath, username, password, 0);
        }
        #endregion

        #region Wizard Loading

        internal static void FillMap(string filePath, List<ConfigurationMapItem> map)
        {
            // Clears the map first, so loading another file replaces the entries instead of adding
            // to them; an unreadable file leaves the map empty, because GetConfigurationTypes does
            // not throw.
            map.Clear();

            var sourceConfigTypeNames = BackupFileHelper.GetConfigurationTypes(filePath);

            foreach (var configTypeName in sourceConfigTypeNames)
            {
                map.Add(configTypeName);
            }
        }

        #endregion        
             
        /// <summary>
        /// Creates and commits a new configuration object named configName in the web interface
        /// configuration container.
        /// </summary>
        private static IAdmWebUITypeConfiguration CreateWebConfig(
            RestoreProgressDialog.MigrateContext context,
            string configName,
            string configDisplayName,
            bool currentComputerOnly)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // An empty name is rejected with the same exception type as null.
            if (string.IsNullOrEmpty(configName))
            {
                throw new ArgumentNullException("configName");
            }

            IAdmService service = context.AdaxesServiceInfo.Service;
            string username = context.AdaxesServiceInfo.Username;
            string password = context.AdaxesServiceInfo.Password;
            string configPath = service.Backend.GetConfigurationContainerPath("WebUIConfigurationContainer");

            IADsContainer configContainer = (IADsContainer)service.OpenObject(configPath, username, password, 0);
            Rdn rdnCDp = new Rdn("CN", configName);
            // The new object exists only locally until SetInfo is called below.
            IAdmWebUITypeConfiguration webUITypeConfiguration = (IAdmWebUITypeConfiguration)configContainer.Create("adm-WebUITypeConfiguration", rdnCDp.ToString());

            // Without a display name, the object keeps whatever display name the directory gives
            // it by default.
            if (!string.IsNullOrEmpty(configDisplayName))
            {
                webUITypeConfiguration.DisplayName = configDisplayName;
            }

            // Restricts the configuration to this computer: access control is switched to
            // specified items, and the only allowed item is a reference built from the computer
            // name in UniqueId format.
            if (currentComputerOnly)
            {
                AdmObjectReference computerReference = new AdmObjectReference();
                computerReference.ObjectGuid = SafeNativeMethods.GetComputerName(ExtendedNameFormat.UniqueId);

                IAdmWebUIAccessControlSettings computerAccessSettings = webUITypeConfiguration.AccessControlForWebServers;
                computerAccessSettings.AccessControlType = ADM_WEBUI_ACCESSCONTROLTYPE_ENUM.ADM_WEBUI_ACCESSCONTROLTYPE_SPECIFIED_ITEMS;
                computerAccessSettings.AllowedSpecificItems = new IAdmObjectReference[] { computerReference };
                // The edited settings are assigned back to the property so that the change applies
                // to the configuration object.
                webUITypeConfiguration.AccessControlForWebServers = computerAccessSettings;
            }

            // Commits the object and all properties set above in a single write; if it fails,
            // nothing of the object is saved.
            webUITypeConfiguration.SetInfo();

            return webUITypeConfiguration;
        }
    }

    [Serializable]
    public class WebInterfaceConfigurationException : Exception
    {
        public WebInterfaceConfigurationException()
        {
        }

        public WebInterfaceConfigurationException(string message)
            : base(message)
        {
        }

        public WebInterfaceConfigurationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor that goes with the Serializable attribute.
        /// </summary>
        protected WebInterfaceConfigurationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
