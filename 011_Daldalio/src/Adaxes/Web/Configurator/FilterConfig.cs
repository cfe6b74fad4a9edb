using System;
using System.Web.Mvc;

namespace Daldalio.Adaxes.Web.Configurator
{
    /// <summary>
    /// Provides configuration of HTTP filters used in the application.
    /// </summary>
    public static class FilterConfig
    {
        /// <summary>
        /// Initializes global filters and registers them in <paramref name="filters"/> collection.
        /// </summary>
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            if (filters == null)
            {
                throw new ArgumentNullException(nameof(filters));
            }

            // HandleErrorAttribute only renders the error view when custom errors are enabled in
            // configuration; otherwise exceptions pass through unchanged.
            filters.Add(new HandleErrorAttribute());
        }
    }
}
