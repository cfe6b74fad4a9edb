using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.Adsi.Utils;

using DirectoryObjectTypeAttribute = Daldalio.Adaxes.Adsi.Metadata.DirectoryObjectTypeAttribute;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Utils.Json;
using Daldalio.Adaxes.Management.WebInterface.TopLevelElements;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.CommandPipeline;

namespace Daldalio.Adaxes.Management
{
    using IADs = Daldalio.Adaxes.Interop.Adsi.IADs;
    /// <summary>	
    /// Client app container Administration Manager.
    /// </summary>
    [DirectoryObjectType("adm-ClientAppsContainer")]
    [Description("Client app container Administration Manager.")]
    [CLSCompliant(false)]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Daldalio.AdmClientAppContainer")]
    [Guid("93842db2-cbd8-4f1a-8634-4c7c5dc478c2")]
    [ComDefaultInterface(typeof(IAdmClientAppContainer))]
    public class AdmClientAppContainer : AdmContainer, IAdmClientAppContainer
    {
        /// <summary>
        /// Ads path to the client apps container
        /// </summary>
        public static readonly AdsPath ContainerPath = BackendInfo.GetContainerPath("ClientAppsContainer");
        /// <summary>
        /// Ads path to the web interface configurator
        /// </summary>
        public static readonly AdsPath WebUIConfiguratorPath = ContainerPath.CreateChildPath("CN=Web Interface Configurator");
        /// <summary>
        /// Ads path to the Rest Api
        /// </summary>
        public static readonly AdsPath RestApiPath = ContainerPath.CreateChildPath("CN=REST API");

        /// <summary>
        /// Ads path to the Admc configurator
        /// </summary>
        public static readonly AdsPath AdmcPath = ContainerPath.CreateChildPath("CN=Admc");
        #region Public Constants

        #region Default Properties

        /// <summary>
        /// Constant holding default name of the Web UI configurator
        /// </summary>
        public const string WebUIConfiguratorName = "Web Interface Configurator"; 

        /// <summary>
        /// Constant holding default name of the Rest Api client app
        /// </summary>
        public const string RestApiName = "REST API"; 

        /// <summary>
        /// Constant holding default description of the Rest Api client app
        /// </summary>
        public const string RestApiDescription = "Configuration.DescriptionBuiltinRestApi";

        /// <summary>
        /// Constant holding default name of the Admc configurator
        /// </summary>
        public const string AdmcName = "Admc";

        #endregion // Default Properties

        #endregion // Public Constants
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="Daldalio.Adaxes.Management.AdmClientAppContainer" /> class.
        /// </summary>
        public AdmClientAppContainer() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Daldalio.Adaxes.Management.AdmClientAppContainer" /> class.
        /// </summary>
        /// <param name="objectInfo">The <see cref="Daldalio.Adaxes.Adsi.AdmObjectInfo" /> instance providing generic information about the AD object.</param>
        /// <param name="entry">The <see cref="Daldalio.Adaxes.Adsi.Search.AdmSearchResult" /> instance providing information about search result where this object has been found.</param>
        public AdmClientAppContainer(AdmObjectInfo objectInfo, AdmSearchResult entry) : base(objectInfo, entry)
        {
        }
        #endregion // Constructors
        #region Methods

        /// <summary>
        /// Method sending ping request to the target directory object.
        /// </summary>
        public void PingIAdmClientAppContainer()
        {
        }

        #endregion // Methods
        #region Properties

        /// <summary>
        /// Gets data manager interface of the Rest Api client app object.
        /// </summary>
        public IAdmRestApiConfiguration RestApi
        {
            get
            {
                // Binds on each read, so every call returns a fresh object under the caller's
                // client context; the result is not cached.
                return (IAdmRestApiConfiguration)AdmObjectBinder.BindToObject(RestApiPath, ObjectInfo.ClientContext, Pipelined);
            }
        }


        /// <summary>
        /// Gets data manager interface of the Admc object.
        /// </summary>
        public IAdmTop Admc
        {
            get
            {
                return AdmObjectBinder.BindToObject(AdmcPath, ObjectInfo.ClientContext, Pipelined);
            }
        }
        #endregion // Properties

        /// <summary>
        /// Creates pipelined version of the DirectoryObject.
        /// </summary>
        /// <returns>Pipelined version of the directory object.</returns>
        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            // Pipelined callers receive this wrapper, whose properties return pipelined versions
            // of the child client apps.
            return new AdmClientAppContainerPipelined(this);
        }

        /// <summary>
        /// Runs at service start. The web interface configurator is ensured on every call, while
        /// the REST API and Admc apps are created only when absent.
        /// </summary>
        public static void EnsureClientAppsCreated()
        {
            AdsPath webuiConfiguratorPath = WebUIConfiguratorPath; 
            AdsiHelper.EnsureObjectExists(webuiConfiguratorPath, "adm-ClientApp", BackendStrings.BackendWebUIConfiguratorDescription); 

            // The existence check is the only guard, so deleting either app is permanent: it is
            // never recreated on a later start.
            if(!AdsiHelper.DoesObjectExist(RestApiPath)) CreateRestApiApplication(); //Allow creating it once but don't create it again if it was deleted
            if(!AdsiHelper.DoesObjectExist(AdmcPath)) CreateAdmcApplication(); //Allow creating it once but don't create it again if it was deleted
        }
        #region Internal Helper Methods

        /// <summary>
        /// Builds the default REST API settings, creates the app, applies the settings, then
        /// enables every operation not in the excluded set. Any failure is logged and swallowed, so
        /// service start continues and the app may be left partly configured.
        /// </summary>
        static void CreateRestApiApplication()
        {
            // Throttling is on with a response delay after 3 failed attempts. The warning limit of
            // 10000 effectively keeps lockout warnings from firing for API callers.
            var brute = new BruteForceProtectionSettingsDto()
            {
                Enabled = true,
                CaptchaEnabled = false,
                DelayResponseEnabled = true,
                SecurityQuestionEnabled = false,
                DelayResponseAttemptsCount = 3,
                ShowGenericErrorMessageEnabled = true, 
                InvalidLoginWarningLimit = 10000
            };

            // Object types shown when browsing through the API; types not listed here are filtered
            // out.
            var browsingParams = new BrowsingFilterSettingsDto
            {
                ObjectTypes = new[] { 
                    new BrowsingObjectTypeSettingsDto{ ObjectType = "organizationalUnit"}, 
                    new BrowsingObjectTypeSettingsDto{ ObjectType = "container" }, 
                    new BrowsingObjectTypeSettingsDto{ ObjectType = "builtinDomain" }, 
                    new BrowsingObjectTypeSettingsDto{ ObjectType = "computer" }, 
                    new BrowsingObjectTypeSettingsDto{ ObjectType = "contact" }, 
                    new BrowsingObjectTypeSettingsDto{ ObjectType = "group" }, 
                    new BrowsingObjectTypeSettingsDto{ ObjectType = "user" }, 
                    new BrowsingObjectTypeSettingsDto{ ObjectType = "printQueue" },
                    new BrowsingObjectTypeSettingsDto{ ObjectType = "adm-LinkedMailbox" },
                    new BrowsingObjectTypeSettingsDto{ ObjectType = "adm-RoomMailbox" },
                    new BrowsingObjectTypeSettingsDto{ ObjectType = "adm-EquipmentMailbox" }
                }
            };

            //Operations that are not enabled; all other operations get enabled.
            var operations = new HashSet<OperationType>
            {
                OperationType.Delete, 
                OperationType.ResetPassword,
                OperationType.ChangePassword,
                OperationType.UnlockAccount,
                OperationType.EnableAccount, 
                OperationType.DisableAccount, 
                OperationType.Move, 
                OperationType.Rename,
            };


            // Request signing is turned off for the REST API by default.
            AdvancedParameters advancedParameters = new AdvancedParameters();
            advancedParameters.SetParameter(new AdvancedParameter("Security.RequestSigningEnabled", new object[] { false }));

            // All users may use the app, approvals are on, and custom commands start enabled. The
            // per-operation switches are set afterwards by EnableOperations, because that list
            // only exists once the object has been created.
            var settings = new WebInterfaceConfigurationDto
            {
                BruteForceProtection = brute,
                AccessControlForUsers = new AccessControlSettingsDto { Type = AccessControlType.AllowAll },
                Components = new ComponentsSettingsDto
                {
                    ApprovalsEnabled = true
                },
                BrowsingFilter = browsingParams,
                Operations = new OperationsSettingsDto
                {
                    CustomCommands = new CustomCommandsSettingsDto
                    {
                        DefaultEnabledState = true
                    }
                },
                AdvancedParameters = advancedParameters.ToDto(),
            };

            IADs restApiApp;
            try
            {
                // Binds with the service's own client context and without pipelining, so creation
                // does not depend on any caller's rights.
                var container = (IAdmContainer)AdmObjectBinder.BindToObject(ContainerPath, PipelineProcessor.ServiceClientContext, false);
                restApiApp = (IADs)container.Create("adm-RestApiClientApp", "CN=" + RestApiName);

                restApiApp.Put("description", RestApiDescription);
                // SetInfo must commit the object before FromJson, because the JSON configuration
                // is applied to an existing directory object.
                restApiApp.SetInfo();

                string json = JsonSerializationHelper.Serialize(settings);
                IAdmConfigObjectJson configApp = (IAdmConfigObjectJson)restApiApp;
                configApp.FromJson(null, json);

                // Must follow FromJson: EnableOperations reads back the operations list the app
                // now holds and rewrites it.
                EnableOperations(configApp, operations);
            }
            catch (Exception ex)
            {
                Logger.Log(Utils.SystemLog.LogMessagesService.UnhandledExceptionId, new LogMessageOptions { Exception = ex });
            }
        }

        /// <summary>
        /// Creates the Admc app and stores its default settings; failures are logged and swallowed,
        /// just as for the REST API app.
        /// </summary>
        private static void CreateAdmcApplication()
        {
            try
            {
                var container = (IAdmContainer)AdmObjectBinder.BindToObject(ContainerPath, PipelineProcessor.ServiceClientContext, false);
                IADs admcApp = (IADs)container.Create("adm-AdmcClientApp", "CN=" + AdmcName);
                admcApp.Put("description", BackendStrings.BackendAdmcDescription);
                admcApp.SetInfo();


                IAdmConfigObjectJson configApp = (IAdmConfigObjectJson)admcApp;
                // Requests the default settings through ToJson and writes them back, so the
                // defaults are saved on the object itself.
                string json = configApp.ToJson(new Daldalio.Adaxes.Models.ServiceConfiguration.AdmcSettings.AdmcSettingsJsonParams { Default = true }.ToJson());
                configApp.FromJson(null, json);
            }
            catch (Exception ex)
            {
                Logger.Log(Utils.SystemLog.LogMessagesService.UnhandledExceptionId, new LogMessageOptions { Exception = ex });
            }
        }

        /// <summary>
        /// The set holds operations to disable: each listed operation ends up disabled, and every
        /// other operation enabled.
        /// </summary>
        private static void EnableOperations(IAdmConfigObjectJson restApiApp, HashSet<Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations.OperationType> operationsToDisable)
        {
            WebInterfaceConfigurationDto configurationSettings;
            // Only the "operations" element is read. If deserialization fails, or the list is
            // missing, the app is left unchanged.
            if (!JsonSerializationHelper.TryDeserialize(restApiApp.ToJson(new WebInterfaceConfigJsonParams { Elements = new[] { "operations" } }.ToJson()), out configurationSettings))
                return;
            if (configurationSettings.Operations == null || configurationSettings.Operations.Operations == null)
                return;

            foreach (var operation in configurationSettings.Operations.Operations)
            {
                operation.Enabled = !operationsToDisable.Contains(operation.Type);
                // Creation is not restricted to specific object types. The cast relies on
                // CreateObject entries always being CreateOperationDto.
                if (operation.Type == OperationType.Create)
                    ((CreateOperationDto)operation).AllowSpecificTypesOnly = false;
            }
            // Writes the whole DTO back, which holds only the operations element read above.
            restApiApp.FromJson(null, JsonSerializationHelper.Serialize(configurationSettings));
        }

        #endregion // Internal Helper Methods

    }


    /// <summary>	
    /// Client app container Administration Manager.
    /// </summary>
    [CLSCompliant(false)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class AdmClientAppContainerPipelined : AdmContainerPipelined, IAdmClientAppContainer
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Daldalio.Adaxes.Management.AdmClientAppContainer" />.
        /// </summary>
        /// <param name="nonPipelinedObject"> Non-pipelined version of the object.</param>
        public AdmClientAppContainerPipelined(AdmClientAppContainer nonPipelinedObject) : base(nonPipelinedObject)
        {
        }
        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Method sending ping request to the target directory object.
        /// </summary>
        public void PingIAdmClientAppContainer()
        {
        }

        #endregion // Methods
        #region Properties

        /// <summary>
        /// Gets data manager interface of the Rest Api client app object.
        /// </summary>
        public IAdmRestApiConfiguration RestApi
        {
            get
            {
                // Wraps the non-pipelined child so the caller gets a pipelined interface.
                return AdsiHelper.GetPipelined<IAdmRestApiConfiguration>(((IAdmClientAppContainer)NonPipelinedObject).RestApi, true);
            }
        }


        /// <summary>
        /// Gets data manager interface of the Admc object.
        /// </summary>
        public IAdmTop Admc
        {
            get
            {
                return AdsiHelper.GetPipelined<IAdmTop>(((IAdmClientAppContainer)NonPipelinedObject).Admc, true);
            }
        }
        #endregion // Properties
    }

    /// <summary>	
    /// Client application Administration Manager.
    /// </summary>
    [CLSCompliant(false)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class AdmClientAppPipelined : AdmContainerPipelined
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Daldalio.Adaxes.Management.AdmClientApp" />.
        /// </summary>
        /// <param name="nonPipelinedObject"> Non-pipelined version of the object.</param>
        public AdmClientAppPipelined(AdmContainer nonPipelinedObject) : base(nonPipelinedObject)
        {
        }
        #endregion // Constructors
    }
}
