/*
 * Builds an AdaxesServiceDto from a service. It copies the service's identity fields and keeps
 * only the managed domains that have a default naming context. It also turns a fixed list of
 * configuration container aliases into localized DTOs through the resource provider. Subclasses
 * can override the two virtual properties to change the alias list and the empty-GUID setting
 * passed to the lookup.
 */
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using System.Linq;

namespace Daldalio.Adaxes.Web.Infrastructure.Common
{
    [ServiceRegistration(typeof(IAdaxesServiceDtoFactory))]
    public class AdaxesServiceDtoFactory : IAdaxesServiceDtoFactory
    {
        private readonly IResourceProvider resourceProvider;
        /// <summary>
        /// Create resolves the aliases in this order, so ConfigContainers follows the same order:
        /// five aliases give five entries.
        /// </summary>
        protected virtual string[] ConfigContainerAliases { get; } = new string[] { "BusinessUnits", "Reports", "ReportOverviews", "ReportSchedule", "CustomCommands" };
        protected virtual bool ConfigContainerAllowedEmptyGuid { get; } = true;

        public AdaxesServiceDtoFactory(IResourceProvider resourceProvider)
        {
            Adaxes.Utils.ExceptionHelper.ThrowIfNull(resourceProvider, nameof(resourceProvider));

            this.resourceProvider = resourceProvider;
        }

        #region IAdaxesServiceDtoFactory

        public virtual AdaxesServiceDto Create(IAdaxesService service)
        {
            Adaxes.Utils.ExceptionHelper.ThrowIfNull(service, nameof(service));

            // ToArray runs one lookup per alias right away, so the DTO holds finished values
            // rather than a deferred query over the service.
            var configContainers = ConfigContainerAliases
                .Select(alias => service.GetWellKnowObjectInfo(alias, ConfigContainerAllowedEmptyGuid).ToDto(resourceProvider))
                .ToArray();
            return new AdaxesServiceDto
            {
                Id = service.Id,
                ConfigSetId = service.ConfigurationSetId,
                Version = service.Version,
                Domains = service.ManagedDomains.Where(x => x.DefaultNamingContext != null).Select(x => x.ToDto()).ToArray(),
                ConfigContainers = configContainers,
                WebInterfaceSpecified = service.WebInterfaceSpecified(),
            };
        }

        #endregion
    }
}
