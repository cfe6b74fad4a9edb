/*
 * Wraps the Web interface configuration container and turns its native objects into wrappers
 * through Context.AdmTopWrapperFactory. Lookups by name or by built-in id normalize errors through
 * Context.AdsiConvert and return null when the object is not found.
 * CreateWebUITypeConfigurationAsync builds on both lookups: it checks that the new name is free,
 * resolves a template, creates a child, copies the template into it and commits with SetInfoAsync.
 * Configurator settings go through a probed second container interface, so they fail with
 * NotSupportedException when the service lacks that interface. The changes tracker is built on
 * first use and cached in a field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Management.WebUI;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Web.Common.Utils.Http;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    public class AdmWebUIConfigurationContainerWrapper : AdmTopWrapper, IAdmWebUIConfigurationContainerWrapper
    {
        /// <summary>
        /// Cache for the tracker wrapper; it stays null until DirectoryChangesTracker is first read
        /// and is then reused by every later read on this instance.
        /// </summary>
        private DirectoryChangesTracker directoryChangesTracker;

        public AdmWebUIConfigurationContainerWrapper(IAdmTop admTop, AdmTopWrapperContext context)
            : base(admTop, context) {}

        public IDirectoryChangesTracker DirectoryChangesTracker 
        {
            get
            {
                // The first read asks the native container for its tracker and wraps it; later
                // reads return the same wrapper without another native call.
                if (this.directoryChangesTracker == null)
                {
                    var nativeTracker = ((IAdmWebUIConfigurationContainer)AdmTop).GetChangesTracker();
                    this.directoryChangesTracker = new DirectoryChangesTracker(nativeTracker);
                }

                return this.directoryChangesTracker;
            }
        }

        /// <summary>
        /// Looks up a configuration by name. A not-found error, once normalized, becomes a null
        /// result, which lets CreateWebUITypeConfigurationAsync use this method as an existence
        /// test. Any other failure is rethrown in its normalized form.
        /// </summary>
        public IAdmWebUIConfigurationWrapper GetConfigurationWrapper(string configurationName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(configurationName, "configurationName");

            IAdmWebUIConfiguration admWebUIConfiguration;
            try
            {
                admWebUIConfiguration = ((IAdmWebUIConfigurationContainer)AdmTop).GetConfiguration(configurationName);
            }

            catch (Exception exception)
            {
                var normalizedException = Context.AdsiConvert.NormalizeException(exception);
                if (normalizedException is DirectoryObjectNotFoundException)
                    return null;
                throw normalizedException;
            }

            // The factory picks the concrete wrapper type from the native object; the cast expects
            // that wrapper to implement IAdmWebUIConfigurationWrapper.
            return (IAdmWebUIConfigurationWrapper)
                Context.AdmTopWrapperFactory.CreateWrapper(admWebUIConfiguration, Context);
        }

        /// <summary>
        /// Same null-on-not-found contract as GetConfigurationWrapper, but resolves a built-in
        /// configuration by its id.
        /// </summary>
        public IAdmWebUIConfigurationWrapper GetBuiltInConfigurationWrapper(string configurationId)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(configurationId, "configurationId");

            IAdmWebUIConfiguration admWebUIConfiguration;
            try
            {
                admWebUIConfiguration = ((IAdmWebUIConfigurationContainer)AdmTop).GetBuiltInConfiguration(configurationId);
            }

            catch (Exception exception)
            {
                var normalizedException = Context.AdsiConvert.NormalizeException(exception);
                if (normalizedException is DirectoryObjectNotFoundException)
                    return null;
                throw normalizedException;
            }

            return (IAdmWebUIConfigurationWrapper)
                Context.AdmTopWrapperFactory.CreateWrapper(admWebUIConfiguration, Context);
        }

        public IAdmWebUICommonSignInConfigurationWrapper GetCommonSignInPageWrapper()
        {
            var admWebUICommonSignInConfiguration = ((IAdmWebUIConfigurationContainer)AdmTop).GetCommonSignInPage();
            // A null native page yields null, and the factory is not called.
            if (admWebUICommonSignInConfiguration == null)
            {
                return null;
            }

            return (IAdmWebUICommonSignInConfigurationWrapper)
                Context.AdmTopWrapperFactory.CreateWrapper(admWebUICommonSignInConfiguration, Context);
        }

        /// <summary>
        /// Each native type configuration is wrapped in order, so the result has the same length as
        /// the native array and an empty list gives an empty array.
        /// </summary>
        public IAdmWebUITypeConfigurationWrapper[] GetWebUITypeWrappers()
        {
            return Array.ConvertAll(
                ((IAdmWebUIConfigurationContainer)AdmTop).GetWebUITypes(),
                configuration =>
                    (IAdmWebUITypeConfigurationWrapper)Context.AdmTopWrapperFactory.CreateWrapper(configuration, Context));
        }

        public async Task<OperationResult> CreateWebUITypeConfigurationAsync(
            string name, string prototypeConfigurationId, string displayName, int priority, bool enabled)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
            ExceptionHelper.ThrowIfNullOrEmpty(prototypeConfigurationId, "prototypeConfigurationId");

            // The name must be free: if a configuration with this name already exists, the request
            // fails with 400 and no child is created.
            if (GetConfigurationWrapper(name) != null)
                throw new WebApiException(Strings.CantCreateExistingConfiguration, HttpStatusCode.BadRequest);

            // A GUID equal to one of the three built-in ids goes to the built-in lookup. Any other
            // GUID, or a non-GUID string such as a configuration name, goes to the ordinary lookup
            // with the raw string unchanged.
            IAdmWebUIConfigurationWrapper templateConfigurationWrapper = null;
            Guid prototypeConfigurationGuid;
            // Provided objectGUID?
            if (Guid.TryParse(prototypeConfigurationId, out prototypeConfigurationGuid))
            {
                // Provided Guid of a built-in configuration
                if (prototypeConfigurationGuid ==
                        WebUIConfigurationConstants.HelpDeskBuiltInConfigurationId ||
                    prototypeConfigurationGuid ==
                        WebUIConfigurationConstants.SelfServiceBuiltInConfigurationId ||
                    prototypeConfigurationGuid ==
                        WebUIConfigurationConstants.AdminBuiltInConfigurationId)
                {
                    templateConfigurationWrapper =
                        GetBuiltInConfigurationWrapper(prototypeConfigurationId);
                }

                // Provided Guid of a non-built-in configuration
                else
                {
                    templateConfigurationWrapper =
                        GetConfigurationWrapper(prototypeConfigurationId);
                }
            }

            // Provided name of an existing configuration
            else
            {
                templateConfigurationWrapper =
                    GetConfigurationWrapper(prototypeConfigurationId);
            }

            // The template must be a type configuration. A null lookup result and a wrapper of
            // another kind both fail this cast, and both end in 404 with the prototype id in the
            // message.
            var templateTypeConfigurationWrapper =
                templateConfigurationWrapper as IAdmWebUITypeConfigurationWrapper;
            if (templateTypeConfigurationWrapper == null)
                throw new WebApiException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.ErrorWebUIConfigNotExistTemplate,
                        prototypeConfigurationId),
                    HttpStatusCode.NotFound
                );

            // The child is created under this container with the given name and the
            // type-configuration object class.
            var newTypeConfigurationWrapper =
                (IAdmWebUITypeConfigurationWrapper)CreateChild(name, "adm-WebUITypeConfiguration");

            // Copying comes first, so the display name, priority and enabled values set next
            // replace whatever the template held.
            templateTypeConfigurationWrapper.CopyTo(newTypeConfigurationWrapper);

            // A null or empty displayName sets an empty display name instead of keeping the value
            // copied from the template.
            if (!string.IsNullOrEmpty(displayName))
                newTypeConfigurationWrapper.DisplayName = displayName;
            else
                newTypeConfigurationWrapper.DisplayName = "";
            newTypeConfigurationWrapper.Priority = priority;
            newTypeConfigurationWrapper.Enabled = enabled;

            // Writes the new child's properties and returns the result of that write.
            return await newTypeConfigurationWrapper.SetInfoAsync();
        }

        /// <summary>
        /// The probe runs first, so an older service fails here with NotSupportedException. The
        /// returned settings hold only a snapshot of the autologon flag.
        /// </summary>
        public WebUIConfiguratorSettings GetConfiguratorSettings()
        {
            IAdmWebUIConfigurationContainer2 configurationContainer2 = GetIAdmWebUIConfigurationContainer2();
            return new WebUIConfiguratorSettings(
                configurationContainer2.ConfiguratorSettings.IsAutologonEnabled);
        }

        public async Task<OperationResult> SetConfiguratorSettingsAsync(WebUIConfiguratorSettings settings)
        {
            IAdmWebUIConfigurationContainer2 configurationContainer2 = GetIAdmWebUIConfigurationContainer2();
            // The settings object is read, changed and assigned back to the property so the
            // container receives the new value; SetInfoAsync then commits the container itself.
            IAdmWebUIConfiguratorSettings configuratorSettings = configurationContainer2.ConfiguratorSettings;
            configuratorSettings.IsAutologonEnabled = settings.IsAutologonEnabled;
            configurationContainer2.ConfiguratorSettings = configuratorSettings;

            return await SetInfoAsync();
        }

        /// <summary>
        /// Reads uSNChanged, the directory's update sequence number for this object, as a 64-bit
        /// value; a different number means the container was modified. Only COM errors are
        /// normalized, and other exceptions, such as a failed cast, pass through unchanged.
        /// </summary>
        public long GetUsnNumber()
        {
            try
            {
                return AdsLargeInteger.ToInt64((IADsLargeInteger)((IADs)AdmTop).Get("uSNChanged"));
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                throw Context.AdsiConvert.NormalizeException(ex);
            }
        }

        /// <summary>
        /// Any failure, whether the cast to the second interface or its Ping, becomes a
        /// NotSupportedException that names the service host and keeps the original as its inner
        /// exception.
        /// </summary>
        private IAdmWebUIConfigurationContainer2 GetIAdmWebUIConfigurationContainer2()
        {
            try
            {
                IAdmWebUIConfigurationContainer2 configurationContainer2 =
                    (IAdmWebUIConfigurationContainer2)AdmTop;

                // check that server has this interface
                // if server is old it throws exception createing sure that customer
                // upgrade it or disable this functionality
                configurationContainer2.Ping();

                return configurationContainer2;
            }
            catch (Exception exc)
            {
                throw new NotSupportedException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.AdaxesServiceNotSupportFeatureTemplate,
                        Context.Service.DnsHostName),
                    exc);
            }
        }
    }
}
