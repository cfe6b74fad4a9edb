using System;
using System.Web.Optimization;
using Daldalio.Adaxes.Web.Common.Utils;

namespace Daldalio.Adaxes.Web.Configurator
{
    /// <summary>
    /// Provides application bundles configuration.
    /// </summary>
    public static class BundleConfig
    {
        /// <summary>
        /// Adds javascript/css bundles to <paramref name="bundles"/> to use in application.
        /// </summary>
        public static void RegisterBundles(BundleCollection bundles)
        {
            if (bundles == null)
            {
                throw new ArgumentNullException(nameof(bundles));
            }

            // Bundle registration is delegated entirely to the shared common configuration, so
            // this application adds no bundles of its own.
            CommonBundleConfig.RegisterBundles(bundles);
        }
    }
}
