/*
 * Wraps the service's web UI configuration container as a directory object and exposes lookup,
 * creation and configurator-settings operations over it. Lookups by name or built-in id turn the
 * service's not-found error into a null result, and any other normalized error propagates. Every
 * returned configuration passes through CreateConfiguration, which picks a common sign-in wrapper
 * or a web UI type wrapper. New type configurations are created as child objects, filled by
 * copying a prototype, adjusted, and then committed with SetInfoAsync. Configurator settings need
 * the extended container interface, which is probed before use and reported as an unsupported
 * feature when it is not available.
 */
using System;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Management.WebUI;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Infrastructure.Resources;
using Daldalio.Adaxes.Web.Infrastructure.Utils;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{
    [ServiceRegistration(typeof(IWebUIConfigurationContainer))]
    public class WebUIConfigurationContainer : DirectoryObject<IAdmWebUIConfigurationContainer>, IWebUIConfigurationContainer
    {
        /// <summary>
        /// Created on first access to DirectoryChangesTracker and reused for the lifetime of this
        /// wrapper.
        /// </summary>
        private DirectoryChangesTracker directoryChangesTracker;

        public WebUIConfigurationContainer(IAdmTop admTop, AdmTopAdapterContext context)
            : base(admTop, context)
        { }

        public IDirectoryChangesTracker DirectoryChangesTracker
        {
            get
            {
                if (this.directoryChangesTracker == null)
                {
                    this.directoryChangesTracker = new DirectoryChangesTracker(this.Adaptee.GetChangesTracker(), Context.Logger);
                }
                return this.directoryChangesTracker;
            }
        }

        /// <summary>
        /// Returns null for an unknown name. Any other failure is rethrown as the exception
        /// produced by AdsiConvert.NormalizeException, not as the original exception.
        /// </summary>
        public IWebUIConfiguration GetConfiguration(string configurationName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(configurationName, nameof(configurationName));
            IAdmWebUIConfiguration admConfiguration;
            try
            {
                admConfiguration = this.Adaptee.GetConfiguration(configurationName);
            }
            catch (Exception ex)
            {
                Exception normalizedException = this.Context.AdsiConvert.NormalizeException(ex);
                if (normalizedException is DirectoryObjectNotFoundException)
                {
                    return null;
                }
                throw normalizedException;
            }
            return this.CreateConfiguration(admConfiguration);
        }

        /// <summary>
        /// Same null-on-not-found contract as GetConfiguration, but the lookup is by built-in
        /// configuration id.
        /// </summary>
        public IWebUIConfiguration GetBuiltInConfiguration(string configurationId)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(configurationId, nameof(configurationId));

            IAdmWebUIConfiguration admConfiguration;
            try
            {
                admConfiguration = this.Adaptee.GetBuiltInConfiguration(configurationId);
            }
            catch (Exception ex)
            {
                Exception normalizedException = this.Context.AdsiConvert.NormalizeException(ex);
                if (normalizedException is DirectoryObjectNotFoundException)
                {
                    return null;
                }
                throw normalizedException;
            }
            return this.CreateConfiguration(admConfiguration);
        }

        /// <summary>
        /// Returns null when the service reports no common sign-in page.
        /// </summary>
        public IWebUICommonSignInConfiguration GetCommonSignInConfiguration()
        {
            IAdmWebUICommonSignInConfiguration admCommonSignInConfiguration = this.Adaptee.GetCommonSignInPage();
            if (admCommonSignInConfiguration == null)
            {
                return null;
            }

            return this.Context.ObjectCreator.Create<IWebUICommonSignInConfiguration>(admCommonSignInConfiguration, this.Context);
        }

        /// <summary>
        /// Wraps each service type configuration in order, so the result has the same length as the
        /// service's array.
        /// </summary>
        public IWebUITypeConfiguration[] GetWebUITypes()
        {
            return Array.ConvertAll(this.Adaptee.GetWebUITypes(),
                                    (configuration) => this.Context.ObjectCreator.Create<IWebUITypeConfiguration>(configuration, this.Context));
        }

        /// <summary>
        /// Creates a web UI type configuration named name by cloning a prototype. The call fails
        /// with 400 if the name is already taken and with 404 if the prototype is missing or is not
        /// a type configuration.
        /// </summary>
        public async Task<OperationResult> CreateWebUITypeConfigurationAsync(string name,
                                                                             string prototypeConfigurationId,
                                                                             string displayName,
                                                                             int priority,
                                                                             bool enabled)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));
            ExceptionHelper.ThrowIfNullOrEmpty(prototypeConfigurationId, nameof(prototypeConfigurationId));

            if (this.GetConfiguration(name) != null)
            {
                throw new WebApiException(Strings.CantCreateExistingConfiguration, HttpStatusCode.BadRequest);
            }

            IWebUIConfiguration prototypeConfiguration;
            // Only a GUID equal to one of the three built-in ids goes to the built-in lookup. Any
            // other value, such as a non-GUID name or an unrelated GUID, is looked up as a
            // configuration name.
            if (Guid.TryParse(prototypeConfigurationId, out Guid prototypeConfigurationGuid)
                && (prototypeConfigurationGuid == WebUIConfigurationConstants.HelpDeskBuiltInConfigurationId
                    || prototypeConfigurationGuid == WebUIConfigurationConstants.SelfServiceBuiltInConfigurationId
                    || prototypeConfigurationGuid == WebUIConfigurationConstants.AdminBuiltInConfigurationId))
            {
                prototypeConfiguration = this.GetBuiltInConfiguration(prototypeConfigurationId);
            }
            else
            {
                prototypeConfiguration = this.GetConfiguration(prototypeConfigurationId);
            }

            // A common sign-in configuration fails this test just like a missing one, so it is
            // reported as not found.
            if (!(prototypeConfiguration is IWebUITypeConfiguration prototypeTypeConfiguration))
            {
                throw new WebApiException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorWebUIConfigNotExistTemplate, prototypeConfigurationId),
                                          HttpStatusCode.NotFound);
            }
            IWebUITypeConfiguration newWebUITypeConfiguration = this.As<IDirectoryContainer>()
                .CreateHere(name, "adm-WebUITypeConfiguration").As<IWebUITypeConfiguration>();
            // The copy runs before the overrides below, so display name, priority and enabled
            // state come from the arguments and not from the prototype.
            prototypeTypeConfiguration.CopyTo(newWebUITypeConfiguration);

            if (!string.IsNullOrEmpty(displayName))
            {
                newWebUITypeConfiguration.DisplayName = displayName;
            }
            else
            {
                // A null or empty display name is stored as an empty string instead of keeping the
                // prototype's name.
                newWebUITypeConfiguration.DisplayName = "";
            }

            newWebUITypeConfiguration.Priority = priority;
            newWebUITypeConfiguration.Enabled = enabled;
            // Nothing is persisted until this call; the returned OperationResult reports the
            // outcome of the save.
            return await newWebUITypeConfiguration.SetInfoAsync();
        }

        public WebUIConfiguratorSettings GetConfiguratorSettings()
        {
            IAdmWebUIConfigurationContainer2 admConfigurationContainer2 = this.GetIAdmWebUIConfigurationContainer2();
            IAdmWebUIConfiguratorSettings admConfiguratorSettings = admConfigurationContainer2.ConfiguratorSettings;

            // Only the autologon flag is carried into the web model.
            return new WebUIConfiguratorSettings(admConfiguratorSettings.IsAutologonEnabled);
        }

        public async Task<OperationResult> SetConfiguratorSettingsAsync(WebUIConfiguratorSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            IAdmWebUIConfigurationContainer2 admConfigurationContainer2 = this.GetIAdmWebUIConfigurationContainer2();
            IAdmWebUIConfiguratorSettings admConfiguratorSettings = admConfigurationContainer2.ConfiguratorSettings;

            admConfiguratorSettings.IsAutologonEnabled = settings.IsAutologonEnabled;
            // The edited settings object is assigned back before the container save, which writes
            // the change.
            admConfigurationContainer2.ConfiguratorSettings = admConfiguratorSettings;

            return await this.SetInfoAsync();
        }

        /// <summary>
        /// Any failure of the cast or the Ping probe is reported as NotSupportedException naming
        /// the service host, with the original exception kept as the inner exception.
        /// </summary>
        private IAdmWebUIConfigurationContainer2 GetIAdmWebUIConfigurationContainer2()
        {
            try
            {
                var container2 = (IAdmWebUIConfigurationContainer2)this.Adaptee;
                container2.Ping();
                return container2;
            }
            catch (Exception ex)
            {
                throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, Strings.AdaxesServiceNotSupportFeatureTemplate, this.Context.Service.DnsHostName), ex);
            }
        }

        private IWebUIConfiguration CreateConfiguration(IAdmWebUIConfiguration admConfiguration)
        {
            // The common sign-in check runs first; every other configuration is wrapped as a web
            // UI type configuration.
            if (admConfiguration is IAdmWebUICommonSignInConfiguration)
            {
                return this.Context.ObjectCreator.Create<IWebUICommonSignInConfiguration>(admConfiguration, this.Context);
            }

            return this.Context.ObjectCreator.Create<IWebUITypeConfiguration>(admConfiguration, this.Context);
        }
    }
}
