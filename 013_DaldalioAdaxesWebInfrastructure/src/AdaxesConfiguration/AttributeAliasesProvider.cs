/*
 * Reads the attribute aliases held by the Adaxes service and returns them as AttributeAlias
 * models, one per alias, each keeping the alias name and its attribute names.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration
{
    [ServiceRegistration(typeof(IAttributeAliasesProvider))]
    public class AttributeAliasesProvider : IAttributeAliasesProvider
    {
        private readonly IAdaxesService adaxesService;

        public AttributeAliasesProvider(IAdaxesService adaxesService)
        {
            if (adaxesService == null)
            {
                throw new ArgumentNullException(nameof(adaxesService));
            }

            this.adaxesService = adaxesService;
        }

        public IList<AttributeAlias> GetAliasesAttributes()
        {
            // Array.ConvertAll keeps the order and length of the service's array, so an empty
            // array from the service gives an empty list.
            return Array.ConvertAll(
                adaxesService.GetAttributeAliases(),
                x => new AttributeAlias(x.AliasName, x.AttributeNames));
        }
    }
}
