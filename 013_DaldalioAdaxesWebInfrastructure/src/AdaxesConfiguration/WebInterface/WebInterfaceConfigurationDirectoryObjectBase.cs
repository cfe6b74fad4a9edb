using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Infrastructure.Resources;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebInterface
{
    /// <summary>
    /// Shared base for web interface and shared sign-in configurations: a type tag, DTO reading,
    /// and the name taken from the object's RDN.
    /// </summary>
    public abstract class WebInterfaceConfigurationDirectoryObjectBase<TAdaptee>
        : AdaxesConfigurationObject<TAdaptee>,
            IWebInterfaceConfigurationDirectoryObjectBase,
            IWebInterfaceConfigurationDtoReader
        where TAdaptee : class, IAdmTop
    {
        public abstract WebInterfaceConfigurationType Type { get; }

        /// <summary>
        /// Gets WebUI configuration (<see cref="WebInterfaceConfigurationDto"/>, no inner referenced objects like XSLTs or Resources, just a DTO).
        /// </summary>
        /// <param name="elements">Selected configuration elements to be retrieved.</param>
        /// <param name="includeReferencedObjects">
        /// <see langword="true"/> to include into the output additional referenced objects like XSLTs or Resources - this affects AdaxesWebExport/AdaxesWebImport shortcut,
        /// <see langword="false"/> for just a DTO.
        /// </param>
        public abstract WebInterfaceConfigurationDtoBase GetConfiguration(
            string[]? elements, bool includeReferencedObjects);

        protected IEmbeddedTranslationProvider EmbeddedTranslationProvider { get; }

        protected WebInterfaceConfigurationDirectoryObjectBase(
            IAdmTop admTop,
            AdmTopAdapterContext context,
            IEmbeddedTranslationProvider embeddedTranslationProvider)
            : base(admTop, context)
        {
            // The translation provider is required and checked here, so derived classes can use it
            // without null checks.
            EmbeddedTranslationProvider = embeddedTranslationProvider 
                ?? throw new System.ArgumentNullException(nameof(embeddedTranslationProvider));
        }

        /// <inheritdoc />
        public string? ConfigurationName => new Rdn(Adaptee.Name).Value;
    }
}
