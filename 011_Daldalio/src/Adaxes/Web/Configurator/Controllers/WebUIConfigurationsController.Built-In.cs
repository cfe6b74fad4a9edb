/*
 * Adds read-only endpoints to the configurations controller for built-in configurations and
 * translations, plus an action lookup dispatched through the mediator. Listing the built-ins
 * returns four fixed entries. A given id is resolved through the shared configuration provider,
 * and any not-found case becomes ItemNotFoundException. Translations lay a language's items over
 * the default translation's keys, so the result always follows the default key set.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Models.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Configurator.Configuration.Api;
using Daldalio.Adaxes.Web.Configurator.Configuration.Dto;
using Daldalio.Adaxes.Web.Configurator.Resources;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Localization;

namespace Daldalio.Adaxes.Web.Configurator.Controllers;

// Built-In
public partial class WebUIConfigurationsController
{
	[HttpGet("builtIn")]
	[ProducesResponseType(typeof(IList<WebInterfaceConfigurationInfoDto>), 200)]
	[ProducesResponseType(typeof(WebInterfaceConfigurationBase), 200)]
	public async Task<IActionResult> GetBuiltInConfigurations([FromQuery] string configurationId)
	{
		if (string.IsNullOrEmpty(configurationId))
		{
			var builtInConfigurations = new List<WebInterfaceConfigurationInfoDto>();

			// Priorities step by 10 in list order: administrator 0, help desk 10, self-service 20,
			// common sign-in 30.
			int orderCounter = 0;
			// Built-in entries carry no id; the constant GUID, formatted as hyphenated D text
			// without braces, serves as the name instead.
			builtInConfigurations.Add(new WebInterfaceConfigurationInfoDto(
				id: null,
				name: WebInterfaceConstants.AdminBuiltInConfigurationId.ToString("D"),
				displayName: Strings.BuiltInAdministratorDisplayName,
				defaultDisplayName: null,
				priority: orderCounter,
				enabled: true,
				configurationType: WebInterfaceConfigurationType.User));

			orderCounter += 10;
			builtInConfigurations.Add(new WebInterfaceConfigurationInfoDto(
				id: null,
				name: WebInterfaceConstants.HelpDeskBuiltInConfigurationId.ToString("D"),
				displayName: Strings.BuiltInHelpDeskDisplayName,
				defaultDisplayName: null,
				priority: orderCounter,
				enabled: true,
				configurationType: WebInterfaceConfigurationType.User));

			orderCounter += 10;
			builtInConfigurations.Add(new WebInterfaceConfigurationInfoDto(
				id: null,
				name: WebInterfaceConstants.SelfServiceBuiltInConfigurationId.ToString("D"),
				displayName: Strings.BuiltInSelfServiceDisplayName,
				defaultDisplayName: null,
				priority: orderCounter,
				enabled: true,
				configurationType: WebInterfaceConfigurationType.User));

			orderCounter += 10;
			// Only this entry is typed CommonSignIn; the other three are User configurations.
			builtInConfigurations.Add(new WebInterfaceConfigurationInfoDto(
				id: null,
				name: WebInterfaceConstants.CommonSignInPageBuiltInConfigurationId.ToString("D"),
				displayName: Strings.BuiltInCommonSignInDisplayName,
				defaultDisplayName: null,
				priority: orderCounter,
				enabled: true,
				configurationType: WebInterfaceConfigurationType.CommonSignIn));

			return Ok(builtInConfigurations);
		}

		WebInterfaceConfigurationBase builtInConfiguration;
		try
		{
			// A missing directory object and a null result both end as ItemNotFoundException. The
			// first keeps the directory's message, and the second formats the requested id into
			// the not-found text.
			builtInConfiguration = await webUIConfigurationProvider.GetBuiltInConfigurationAsync(configurationId);
		}
		catch (DirectoryObjectNotFoundException ex)
		{
			throw new ItemNotFoundException(ex.Message);
		}
		if (builtInConfiguration == null)
		{
			string errorMessage = string.Format(CultureInfo.CurrentCulture, Strings.ErrorConfigurationNotFound, configurationId);
			throw new ItemNotFoundException(errorMessage);
		}

		return Ok(builtInConfiguration);
	}
	[HttpGet("translations")]
	public ResourceItemDto[] GetTranslation(string configurationName, string language, bool includeDefaultValues = false)
	{
		// Both arguments must be non-empty before any lookup. GetConfigurationCore then turns an
		// unknown name into a 404 WebApiException.
		ExceptionHelper.ThrowIfNullOrEmpty(configurationName, nameof(configurationName));
		ExceptionHelper.ThrowIfNullOrEmpty(language, nameof(language));

		var configuration = GetConfigurationCore(configurationName);
		var translation = configuration.Translations[language];
		// A null translation means nothing is stored for that language, so every default key is
		// returned with a null value and comment.
		if (translation == null)
		{
			var defaultTranslation = configuration.Translations.DefaultTranslation;
			// The array is sized from the default item count and filled in enumeration order
			// through the manual index.
			var items = new ResourceItemDto[defaultTranslation.Items.Count];

			int index = 0;
			foreach (var defaultDto in defaultTranslation.Items)
			{
				// includeDefaultValues only decides whether the fourth, DefaultValue, argument is
				// passed.
				if (includeDefaultValues)
					items[index] = new ResourceItemDto(defaultDto.Value.Key, null, null, defaultDto.Value.DefaultValue);
				else
					items[index] = new ResourceItemDto(defaultDto.Value.Key, null, null);
				index++;
			}

			return items;
		}
		else
		{
			// Capacity comes from the translation's count, but one item is added per default key.
			// Keys found only in the translation are dropped, and default keys it lacks appear
			// with a null value.
			List<ResourceItemDto> items = new List<ResourceItemDto>(translation.Items.Count);
			foreach (var item in configuration.Translations.DefaultTranslation.Items)
			{
				ResourceItemDto targetDto;

				string targetValue = null;
				string targetComment = null;

				string defaultValue = item.Value.DefaultValue;
				if (translation.Items.TryGetValue(item.Key, out targetDto))
				{
					targetValue = targetDto.Value;
					targetComment = targetDto.Comment;
					// A default value stored with the translation overrides the one from the
					// default translation; for example, default Save with a translated default of
					// Store yields Store.
					if (targetDto.DefaultValue != null)
						defaultValue = targetDto.DefaultValue;
				}

				if (includeDefaultValues)
					items.Add(new ResourceItemDto(item.Value.Key, targetValue, targetComment, defaultValue));
				else
					items.Add(new ResourceItemDto(item.Value.Key, targetValue, targetComment));
			}
			return items.ToArray();
		}
	}
	[HttpPost("utils/hasAction")]
	public Task<bool> FindActionNameInConfigurations(
		[FromBody]
		GetConfigurationHasActionRequest request)
	{
		// The request is answered by whichever mediator handler is registered for
		// GetConfigurationHasActionRequest.
		return Mediator.Send(request);
	}
}
