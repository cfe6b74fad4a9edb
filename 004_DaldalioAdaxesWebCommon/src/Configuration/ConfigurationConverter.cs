using System;
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    #region ConfigurationConverter

    /// <summary>
    /// Base class for configuration converters.
    /// </summary>
    public abstract class ConfigurationConverter : IConfigurationConverter
    {
        private ConfigurationConverterContext context;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationConverter"/> class with the specified context.
        /// </summary>
        /// <param name="context">The <see cref="ConfigurationConverterContext"/> associated with the converter.</param>
        /// <remarks>
        /// If the <paramref name="context"/> parameter is <see langword="null"/>,
        /// the <see cref="ConfigurationConverter"/> throws an <see cref="ArgumentNullException"/>.
        /// </remarks>
        protected ConfigurationConverter(ConfigurationConverterContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            
            this.context = context;
        }

        #region Properties

        /// <summary>
        /// Gets the context associated with the converter.
        /// </summary>
        /// <value>
        /// The <see cref="ConfigurationConverterContext"/> associated with the converter.
        /// </value>
        protected ConfigurationConverterContext Context
        {
            get
            {
                return context;
            }
        }

        #endregion

        /// <summary>
        /// Converts from an ADM Web UI configuration object to a Web UI configuration parameters.
        /// </summary>
        /// <param name="source">The object that represents an ADM ADSI Web UI configuration object.</param>
        /// <param name="target">The object that represents a Web UI configuration parameters to convert to.</param>
        public abstract void ConvertFromAdmConfiguration(IAdmWebUIConfiguration source, WebUIConfigurationParameters target);

        /// <summary>
        /// Converts from a Web UI configuration parameters to an ADM Web UI configuration parameters.
        /// </summary>
        /// <param name="source">The object that represents a Web UI configuration parametes to convert from.</param>
        /// <param name="target">The object that represents an ADM ADSI Web UI configuration object.</param>
        public abstract void ConvertToAdmConfiguration(WebUIConfigurationParameters source, IAdmWebUIConfiguration target);
    }

    #endregion
}
