/*
 * Holds the logger and the ADSI converter used by adapters for exception normalization and
 * operation results; both are required and fixed at construction.
 */
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using Daldalio.Adaxes.Web.Infrastructure.Utils;
using System;

namespace Daldalio.Adaxes.Web.Infrastructure.Common
{
    public class AdsiAdapterContext
    {
        private readonly ILogger logger;
        private readonly IAdsiConvert adsiConvert;

        public AdsiAdapterContext(
            ILogger logger,
            IAdsiConvert adsiConvert)
        {
            if (logger is null)
                throw new ArgumentNullException(nameof(logger));
            if (adsiConvert is null)
                throw new ArgumentNullException(nameof(adsiConvert));

            this.logger = logger;
            this.adsiConvert = adsiConvert;
        }

        public ILogger Logger => logger;
        public IAdsiConvert AdsiConvert => adsiConvert;
    }
}
