using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using System;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    #region WebUITypeConfigurationConverter

    /// <summary>
    /// The base class to use to create converters which converts Web UI configuration 
    /// between physical representation and logical representation corresponding to the
    /// configuration type(Modern, Classic, etc).
    /// </summary>
    public abstract class WebUITypeConfigurationConverter : ConfigurationConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WebUITypeConfigurationConverter"/> class with the specified context.
        /// </summary>
        /// <param name="context">The <see cref="ConfigurationConverterContext"/> associated with the converter.</param>
        /// <exception cref="ArgumentNullException">The <paramref name="context"/> parameter is <see langword="null"/>.</exception>
        protected WebUITypeConfigurationConverter(ConfigurationConverterContext context) : base(context) { }

        #region ConfigurationConverter Members

        /// <summary>
        /// Converts from a Web UI configuration between physical representation (ADM) to 
        /// logical representation (Modern) based on Web UI configuration type.
        /// </summary>
        /// <param name="source">The object that represents an ADM ADSI Web UI configuration object.</param>
        /// <param name="target">The object that represents a Web UI configuration parameters to convert to.</param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="source"/> or <paramref name="target"/> parameter is <see langword="null"/>.
        /// </exception>
        public sealed override void ConvertFromAdmConfiguration(IAdmWebUIConfiguration source, WebUIConfigurationParameters target)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (target == null)
                throw new ArgumentNullException("target");
            // Configurations that are not type configurations are skipped without any error, so a
            // converter can be called on every configuration.
            IAdmWebUITypeConfiguration admConfiguration = source as IAdmWebUITypeConfiguration;
            if (admConfiguration == null)
                return;
            // This cast is not checked; a target that is not WebUITypeConfigurationParameters
            // throws an InvalidCastException.
            ConvertFromAdmConfiguration(admConfiguration, (WebUITypeConfigurationParameters)target);
        }

        /// <summary>
        /// Converts from a Web UI configuration between logical representation (Modern)
        /// to physical representation (ADM) based on Web UI configuration type.
        /// </summary>
        /// <param name="source">The object that represents a Web UI configuration parametes to convert from.</param>
        /// <param name="target">The object that represents an ADM ADSI Web UI configuration object.</param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="source"/> or <paramref name="target"/> parameter is <see langword="null"/>.
        /// </exception>
        public override void ConvertToAdmConfiguration(WebUIConfigurationParameters source, IAdmWebUIConfiguration target)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (target == null)
                throw new ArgumentNullException("target");
            // Skips any source that is not WebUITypeConfigurationParameters, matching the reverse
            // direction.
            WebUITypeConfigurationParameters configuration = source as WebUITypeConfigurationParameters;
            if (configuration == null)
                return;
            // This cast is not checked; a target that does not implement
            // IAdmWebUITypeConfiguration throws an InvalidCastException.
            ConvertToAdmConfiguration(configuration, (IAdmWebUITypeConfiguration)target);
        }

        #endregion

        #region Protected virtual methods

        /// <summary>
        /// Converts from a Web UI configuration between physical representation (ADM) to 
        /// logical representation (Modern) based on Web UI configuration type.
        /// </summary>
        /// <param name="source">The object that represents an ADM ADSI Web UI configuration object.</param>
        /// <param name="target">The object that represents a Web UI configuration parameters to convert to.</param>
        protected abstract void ConvertFromAdmConfiguration(IAdmWebUITypeConfiguration source, WebUITypeConfigurationParameters target);
        /// <summary>
        /// Converts from a Web UI configuration between logical representation (Modern)
        /// to physical representation (ADM) based on Web UI configuration type.
        /// </summary>
        /// <param name="source">The object that represents a Web UI configuration parametes to convert from.</param>
        /// <param name="target">The object that represents an ADM ADSI Web UI configuration object.</param>
        protected abstract void ConvertToAdmConfiguration(WebUITypeConfigurationParameters source, IAdmWebUITypeConfiguration target);

        #endregion

        #region Protected static methods

        /// <summary>
        /// Returns null when the second interface is not there or does not answer the ping. Callers
        /// must treat null as "this feature is not available".
        /// </summary>
        protected static IAdmWebUITypeConfiguration2 GetAdmConfiguration2(IAdmWebUITypeConfiguration configuration)
        {
            if (configuration == null)
                throw new ArgumentNullException("configuration");

            IAdmWebUITypeConfiguration2 admConfiguration2 = configuration as IAdmWebUITypeConfiguration2;

            if (admConfiguration2 == null)
                return null;

            try
            {
                // Casting a COM proxy to an interface can succeed even when the call fails, so a
                // cheap call checks that the interface really works. Any exception counts as "not
                // available".
                admConfiguration2.PingIAdmWebUITypeConfiguration2();
            }
            catch (Exception)
            {
                return null;
            }

            return admConfiguration2;
        }

        #endregion
    }

    #endregion
}
