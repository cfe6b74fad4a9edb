using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using IAbstractAdmWebUIConfigurationContainer = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.IAdmWebUIConfigurationContainer;
using IAbstractAdmWebUIConfiguration = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.IAdmWebUIConfiguration;
using IAbstractAdmWebUITypeConfiguration = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.IAdmWebUITypeConfiguration;
using IAbstractAdmWebUICommonSignInConfiguration = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.IAdmWebUICommonSignInConfiguration;
using IAdmDirectoryChangesTracker = Daldalio.Adaxes.Interop.Adsi.Utils.IAdmDirectoryChangesTracker;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Exceptions;

namespace Daldalio.Adaxes.Management.WebUI
{
    /// <summary>
    /// Represents a folder that contains objects used to manage User Interface of Adaxes Web Application.
    /// </summary>
    public class AdmWebUIConfigurationContainer : AdmContainer, IAdmWebUIConfigurationContainer2
    {
        #region Creation.

        /// <summary>
        /// Initializes a new instance of the <see creg="AdmWebUIConfigurationContainer"/> class.
        /// </summary>
        public AdmWebUIConfigurationContainer()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see creg="AdmWebUIConfigurationContainer"/> class
        /// from existing <see creg="AdmObjectInfo"/> and search result.
        /// </summary>
        /// <param name="objectInfo">The object info to create new instance from.</param>
        /// <param name="entry">A search result row to create new instance from.</param>
        public AdmWebUIConfigurationContainer(AdmObjectInfo objectInfo, AdmSearchResult entry)
            : base(objectInfo, entry)
        {
        }

        #endregion

        #region IAbstractAdmWebUIConfigurationContainer Members

        /// <summary>
        /// See <see cref="IAbstractAdmWebUIConfigurationContainer.GetChangesTracker"/> method.
        /// </summary>
        public IAdmDirectoryChangesTracker GetChangesTracker()
        {
            return AdmWebUIConfigurationContainerHelper.GetCangesTracker(this);
        }

        /// <summary>
        /// See <see cref="IAbstractAdmWebUIConfigurationContainer.GetCommonSignInPage"/> method.
        /// </summary>
        public IAbstractAdmWebUICommonSignInConfiguration GetCommonSignInPage()
        {
            return AdmWebUIConfigurationContainerHelper.GetCommonSignInPage(this);
        }

        /// <summary>
        /// See <see cref="IAbstractAdmWebUIConfigurationContainer.GetWebUITypes"/> method.
        /// </summary>
        public IAbstractAdmWebUITypeConfiguration[] GetWebUITypes()
        {
            return AdmWebUIConfigurationContainerHelper.GetWebUITypes(this);
        }

        /// <summary>
        /// See <see cref="IAbstractAdmWebUIConfigurationContainer.GetConfiguration(string)"/> method.
        /// </summary>
        public IAbstractAdmWebUIConfiguration GetConfiguration(string configurationNameArg)
        {
            // A null or empty name is rejected before the helper is called.
            ExceptionHelper.ThrowIfNullOrEmpty(configurationNameArg, "configurationNameArg");

            return AdmWebUIConfigurationContainerHelper.GetConfiguration(this, configurationNameArg);
        }

        /// <summary>
        /// See <see cref="IAbstractAdmWebUIConfigurationContainer.GetBuiltInConfiguration(string)"/> method.
        /// </summary>
        public IAbstractAdmWebUIConfiguration GetBuiltInConfiguration(string configurationIdArg)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(configurationIdArg, "configurationIdArg");
            Guid builtinId;

            try
            {
                // The identifier must parse as a GUID. A malformed string is reported as the same
                // not-found error as an unknown GUID, so callers see a single failure for both
                // cases.
                builtinId = new Guid(configurationIdArg);
            }
            catch (FormatException)
            {
                throw new DirectoryObjectNotFoundException(
                    string.Format(CultureInfo.CurrentCulture, Resources.ManagementStrings.ErrorWebUIConfigIdNotBuiltInTemplate, configurationIdArg));
            }

            BuiltinConfigObjectCreator creator;
            if (!BuiltinWebUIConfigurationCreator.GetBuiltinConfigurationCreators().TryGetValue(builtinId, out creator))
            {
                throw new DirectoryObjectNotFoundException(
                    string.Format(CultureInfo.CurrentCulture, Resources.ManagementStrings.ErrorWebUIConfigIdNotBuiltInTemplate, configurationIdArg));
            }

            // The object is built in memory under the container as a child named cn=<identifier>.
            // It passes no search result and marks itself as built-in, so the returned
            // configuration comes from the creator and not from the directory.
            var info = new AdmObjectInfo(
                this.ObjectInfo.Path.CreateChildPath(new Ldap.Rdn("cn", configurationIdArg).ToString()),
                false,
                this.ObjectInfo.ClientContext,
                Guid.Empty);

            AdmWebUIConfiguration configuration;

            // The common sign-in page is the only built-in identifier that yields a sign-in
            // configuration. Every other known identifier is built as a Web interface type.
            if (builtinId == WellKnownBuiltinConfigObjects.WebUICommonSignInPage)
            {
                configuration = new AdmWebUICommonSignInConfiguration(info, null, true);
                configuration.Put("objectClass", "adm-WebUICommonSignInConfiguration");
            }
            else
            {
                configuration = new AdmWebUITypeConfiguration(info, null, true);
                configuration.Put("objectClass", "adm-WebUITypeConfiguration");
            }

            ((BuiltinWebUIConfigurationCreator)creator).InitializeBuiltinObject(configuration);
            // The identifier is written after the creator runs. Any value the creator put in
            // adm-WebUITypeID is overwritten, so the returned object's identifier always matches
            // the requested GUID.
            configuration.Put("adm-WebUITypeID", builtinId.ToByteArray());

            return configuration;
        }

        /// <summary>
        /// See <see cref="IAbstractAdmWebUIConfigurationContainer.ConfiguratorSettings"/> property.
        /// </summary>
        public IAdmWebUIConfiguratorSettings ConfiguratorSettings
        {
            get { return AdmWebUIConfigurationContainerHelper.GetConfiguratorSettings(this); }
            set { AdmWebUIConfigurationContainerHelper.SetConfiguratorSettings(this, value); }
        }

        /// <summary>
        /// Does not do anything. Used to check that object is up-to-date.
        /// </summary>
        public void Ping()
        {
        }

        #endregion

        #region IAdmWebUIConfigurationContainer2 Members

        /// <summary>
        /// See <see cref="IAdmWebUIConfigurationContainer2.GetConfiguration(Func{IAdmWebUIConfiguration,bool})"/> method.
        /// </summary>
        public IAbstractAdmWebUIConfiguration GetConfiguration(Func<IAbstractAdmWebUIConfiguration, bool> predicateArg)
        {
            // A null predicate is rejected before the helper is called.
            ExceptionHelper.ThrowIfNull(predicateArg, "predicateArg");

            return AdmWebUIConfigurationContainerHelper.GetConfiguration(this, predicateArg);
        }

        #endregion
    
        /// <summary>
        /// Gets information about the type of this object.
        /// </summary>
        public override AdmObjectTypeInfo ObjectTypeInfo
        {
            get { return AdmWebUIConfigurationContainer.objectTypeInfo; }
        }

        /// <summary>
        /// Creates a pipelined object that this AdmObject represents in the management shell pipeline.
        /// </summary>
        /// <returns></returns>
        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            return new AdmWebUIConfigurationContainerPipelined(this);
        }

        #region Data members.

        private static AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(typeof(AdmWebUIConfigurationContainerPipelined),
            typeof(IAbstractAdmWebUIConfigurationContainer));

        #endregion
    }
}
