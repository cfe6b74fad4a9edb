/*
 * Carries an Exchange mail parameters key between requests in the Adm-Exchange-Mail-Parameters-Key
 * HTTP header. After an action returns an ExchangeMailParameters object, its ParametersKey is
 * copied into that response header. Before an action whose modifications argument is an
 * ExchangeMailParameters, the request's header value is copied back into that argument's
 * ParametersKey, so the key reaches the action only when the client sends the header.
 */
using System;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Http
{
    /// <summary>
    /// Provides procedures for restore Exchange Mail modification parameters by cached key in case of stateless server.
    /// </summary>
    public sealed class ExchangeMailParametersFilterAttribute : ActionFilterAttribute
    {
        /// <inheritdoc/>
        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            if (actionExecutedContext == null)
            {
                throw new ArgumentNullException("actionExecutedContext");
            }

            // Only object content whose value is an ExchangeMailParameters gets the header; a
            // missing response, other content types and other values pass through unchanged.
            if (actionExecutedContext.Response != null)
            {
                ObjectContent content = actionExecutedContext.Response.Content as ObjectContent;
                if (content != null)
                {
                    ExchangeMailParameters exMailParameters = content.Value as ExchangeMailParameters;
                    if (exMailParameters != null)
                    {
                        actionExecutedContext.Response.Headers.Add("Adm-Exchange-Mail-Parameters-Key", exMailParameters.ParametersKey);
                    }
                }
            }

            base.OnActionExecuted(actionExecutedContext);
        }

        /// <inheritdoc/>
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            if (actionContext == null)
            {
                throw new ArgumentNullException("actionContext");
            }

            object modificationsKey;
            // The argument is matched by the exact name modifications; actions that name their
            // parameter differently are left alone.
            if (actionContext.ActionArguments.TryGetValue("modifications", out modificationsKey))
            {
                ExchangeMailParameters exParameters = modificationsKey as ExchangeMailParameters;
                if (exParameters != null)
                {
                    System.Collections.Generic.IEnumerable<string> keys;
                    if (actionContext.Request.Headers.TryGetValues("Adm-Exchange-Mail-Parameters-Key", out keys))
                    {
                        // Only the first header value is used. If the header is absent, any
                        // ParametersKey already bound from the request body is kept.
                        exParameters.ParametersKey = System.Linq.Enumerable.FirstOrDefault(keys);

                        actionContext.ActionArguments["modifications"] = exParameters;
                    }
                }
            }

            base.OnActionExecuting(actionContext);
        }
    }
}
