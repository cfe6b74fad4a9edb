/*
 * Gives the base forms-and-views normalizer its Adaxes service. Each time the base class asks, it
 * returns the nearest available service from the provider, with default options.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    public class NormalizeFormsAndViewsModifier : NormalizeFormsAndViewsModifierBase
    {
        private readonly IAdaxesServiceProvider serviceProvider;


        public NormalizeFormsAndViewsModifier(NormalizeFormsAndViewsOptions options,
                                                    IAdaxesServiceProvider serviceProvider,
                                                    ILogger logger)
            : base(options, logger)
        {
            this.serviceProvider = serviceProvider;
        }


        protected override IAdaxesService GetAdaxesService()
        {
            // Passing no options means the provider's availability cache is not bypassed.
            return serviceProvider.GetNearestAvailableService();
        }
    }
}
