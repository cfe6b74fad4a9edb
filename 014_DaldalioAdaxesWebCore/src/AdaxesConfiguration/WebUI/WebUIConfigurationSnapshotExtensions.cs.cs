namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    using System;

    /// <summary>
    /// Extensions for <see cref="WebUIConfigurationSnapshot"/>.
    /// </summary>
    public static class WebUIConfigurationSnapshotExtensions
    {
        /// <summary>
        /// Determines if this instance is REST APP.
        /// </summary>
        /// <param name="configuration">The <see cref="WebUIConfigurationSnapshot" />.</param>
        /// <returns>
        ///   <para><b>true</b> if this Web UI configuration is the rest api type configuration; otherwise, <b>false</b>.</para>
        /// </returns>
        public static bool IsRestApiApp(this WebUIConfigurationSnapshot configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            // Only the configuration Name is checked, using a case-insensitive exact match. The
            // configuration type plays no part.
            return StringComparer.OrdinalIgnoreCase.Equals(configuration.Name, "<REST API>");
        }
    }
}
