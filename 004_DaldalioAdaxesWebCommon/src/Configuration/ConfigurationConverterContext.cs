using System;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Core;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    #region ConfigurationConverterContext

    /// <summary>
    /// A context associated with a <see cref="ConfigurationConverter"/> instance.
    /// </summary>
    public class ConfigurationConverterContext
    {
        private IAdsiConvert adsiConvert;
        private Core.IAdaxesServiceProvider serviceProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationConverterContext"/> class with the specified parameters.
        /// </summary>
        /// <param name="adsiConvert">The service which is used to access objects through ADSI.</param>
        /// <param name="serviceProvider">
        /// An object which provides access to services to which the web application connectd.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// If the <paramref name="adsiConvert"/> or <paramref name="serviceProvider"/> parameters are <see langword="null"/>.
        /// </exception>
        public ConfigurationConverterContext(IAdsiConvert adsiConvert, Core.IAdaxesServiceProvider serviceProvider)
        {
            if (adsiConvert == null)
                throw new ArgumentNullException("adsiConvert");
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");
            
            this.adsiConvert = adsiConvert;
            this.serviceProvider = serviceProvider;
        }

        #region Properties

        /// <summary>
        /// Gets an object which is used to access objects through ADSI.
        /// </summary>
        /// <value>
        /// The <see cref="IAdsiConvert"/> instance which is used to access objects through ADSI.
        /// </value>
        public IAdsiConvert AdsiConvert
        {
            get
            {
                return adsiConvert;
            }
        }

        /// <summary>
        /// Gets an object which is used connect to to the Adaxes service.
        /// </summary>
        /// <value>
        /// The <see cref="IAdaxesService"/> instance used to connect to the Adaxes service.
        /// </value>
        public IAdaxesService Service
        {
            get
            {
                return serviceProvider.GetNearestService();
            }
        }

        #endregion
    }

    #endregion
}
