using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Resources;

namespace Daldalio.Adaxes.Web.App.Configuration
{
	/// <summary>
	/// Restricts endpoint access based on configuration type.
	/// Place this attribute on Endpoint methods or classes to require a specific configuration, there is no other way to do it (because Client endpoints are used for Server).
	/// </summary>
	public sealed class ConfigurationTypeRestrictFilterAttribute : ActionFilterAttribute
	{
		/// <summary>
		/// Stored as an array, although the constructor accepts a single type.
		/// </summary>
		private readonly WebInterfaceConfigurationType[] allowedConfigurationTypes;

		public ConfigurationTypeRestrictFilterAttribute(WebInterfaceConfigurationType allowedConfigurationType)
		{
			this.allowedConfigurationTypes = new[] { allowedConfigurationType };
		}

		public override void OnActionExecuting(ActionExecutingContext context)
		{
			ExceptionHelper.ThrowIfNull(context, nameof(context));

			// The active configuration is read from per-request state. When none was resolved, the
			// endpoint answers 404.
			var requestState = context.HttpContext.RequestServices.GetService<AppHttpRequestState>();
			var activeConfiguration = requestState.ActiveConfiguration;

			if (activeConfiguration == null)
			{
				context.Result = new NotFoundObjectResult(Strings.ErrorEndointNotExist);
				return;
			}

			bool isConfigurationTypeAllowed = false;
			for (int i = 0; i < allowedConfigurationTypes.Length; i++)
			{
				if (activeConfiguration.Type == allowedConfigurationTypes[i])
				{
					isConfigurationTypeAllowed = true;
					break;
				}
			}

			// A type mismatch also returns 404, so the endpoint appears not to exist rather than
			// forbidden. Leaving Result unset lets the action run.
			if (!isConfigurationTypeAllowed)
			{
				context.Result = new NotFoundObjectResult(Strings.ErrorEndointNotExist);
			}
		}
	}
}
