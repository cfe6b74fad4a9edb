/*
 * Abstract base for converters that copy one part of the Web UI configuration between the
 * management object and the web parameters. Subclasses implement both directions and reach the
 * shared services through Context.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{
    public abstract class ConfigurationConverter : IConfigurationConverter
    {
        private ConfigurationConverterContext context;

        protected ConfigurationConverterContext Context
        {
            get
            {
                return context;
            }
        }

        public abstract void ConvertFromAdmConfiguration(IAdmWebUIConfiguration source, WebUIConfigurationParameters target);

        public abstract void ConvertToAdmConfiguration(WebUIConfigurationParameters source, IAdmWebUIConfiguration target);

        /// <summary>
        /// Null is rejected here, so subclasses can use Context without checking it.
        /// </summary>
        protected ConfigurationConverter(ConfigurationConverterContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            this.context = context;
        }
    }
}
