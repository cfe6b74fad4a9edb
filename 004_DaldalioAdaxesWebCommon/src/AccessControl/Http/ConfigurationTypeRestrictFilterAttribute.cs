using System;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using System.Net;
using System.Net.Http;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Common.Resources;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Http
{
    /// <summary>
    /// Provides procedures for restrict action execution by configuration type.
    /// </summary>
    public sealed class ConfigurationTypeRestrictFilterAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// A match against any entry allows the action; an empty array blocks every call.
        /// </summary>
        private readonly WebInterfaceConfigurationType[] allowedConfigurationTypes;

        /// <summary>
        /// Initializes a new instance of the filter.
        /// </summary>
        /// <param name="allowedConfigurationType">
        /// Allowed configuration type for action executing.
        /// </param>
        public ConfigurationTypeRestrictFilterAttribute(WebInterfaceConfigurationType allowedConfigurationType)
        {
            allowedConfigurationTypes = new[]
            {
                allowedConfigurationType
            };
        }

        /// <summary>
        /// Initializes a new instance of the filter.
        /// </summary>
        /// <param name="allowedConfigurationTypes">
        /// Allowed configuration types for action executing.
        /// </param>
        public ConfigurationTypeRestrictFilterAttribute(WebInterfaceConfigurationType[] allowedConfigurationTypes)
        {
            this.allowedConfigurationTypes = allowedConfigurationTypes;
        }

        /// <summary>
        /// Occurs before a controller action is executed.
        /// </summary>
        /// <param name="actionContext">The controller context.</param>
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            if (actionContext == null)
            {
                throw new ArgumentNullException("actionContext");
            }
                        
            // The active configuration comes from the per-request dependency scope, so each
            // request is checked against its own portal type.
            WebInterfaceConfigurationBase configuration = GetService<AppHttpRequestState>(actionContext).ActiveConfiguration;
            if (configuration == null)
            {
                // Reported as 404 rather than 403, so the endpoint looks absent to portal types
                // that may not use it.
                throw new WebApiException(Strings.ErrorEndointNotExist, HttpStatusCode.NotFound);
            }

            bool isConfigurationAllow = false;
            for (int i = 0; i < allowedConfigurationTypes.Length; ++i)
            {
                if (configuration.Type == allowedConfigurationTypes[i])
                {
                    isConfigurationAllow = true;
                    break;
                }
            }

            if (!isConfigurationAllow)
            {
                throw new WebApiException(Strings.ErrorEndointNotExist, HttpStatusCode.NotFound);
            }

            // Runs only after the type check passes; any failure throws before the action
            // executes.
            base.OnActionExecuting(actionContext);
        }

        private static T GetService<T>(HttpActionContext actionContext)
        {
            return (T)actionContext.Request.GetDependencyScope().GetService(typeof(T));
        }
    }
}
