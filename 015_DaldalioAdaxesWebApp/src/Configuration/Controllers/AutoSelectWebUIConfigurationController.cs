/*
 * Chooses which web interface configuration to send a user to after the shared sign-in page, when
 * that page's selection mode is automatic. The POST action reads the active configuration from the
 * request state and the configuration list from a well-known directory container. It then hands
 * both to a selector that either takes the first interface available to the current user or walks
 * the configured rules in order. Availability checks, sorting and building the returned info come
 * from the base controller. An empty outcome ends in a not-found or access-denied response, and
 * every exception raised during selection is logged before it propagates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Http;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions;

namespace Daldalio.Adaxes.Web.App.Configuration.Controllers
{
   [AdmAuthorize]
   // Blocking unexpected access
   [ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.CommonSignInProvider)]
   public class AutoSelectWebUIConfigurationController : WebUIConfigurationsControllerBase
   {
      /// <summary>
      /// The base constructor validates the availability checker and request state; this one
      /// validates only its own three dependencies, so a null for any of them fails at construction
      /// rather than on the first request.
      /// </summary>
      public AutoSelectWebUIConfigurationController(
         IDirectoryObjectProvider admObjectProvider,
         ILogger logger,
         IResourceProvider resourceProvider,
         IWebUIConfigurationAvailabilityChecker configurationAvailabilityChecker,
         AppHttpRequestState requestState) : base(configurationAvailabilityChecker, requestState)
      {
         if (admObjectProvider == null)
            throw new ArgumentNullException(nameof(admObjectProvider));
         if (logger == null)
            throw new ArgumentNullException(nameof(logger));
         if (resourceProvider == null)
            throw new ArgumentNullException(nameof(resourceProvider));

         this.admObjectProvider = admObjectProvider;
         this.logger = logger;
         this.resourceProvider = resourceProvider;
      }

      [HttpPost]
      public WebUITypeConfigurationInfo SelectTargetAfterCommonSignIn()
      {
         // If the active configuration is missing or of another type, this yields null and the
         // request gets a 404, the same as a selection mode other than Auto below.
         var commonSignInConfig = RequestState.ActiveConfiguration as CommonSignInConfiguration;

         if (commonSignInConfig == null)
            throw new HttpResponseException(HttpStatusCode.NotFound);

         // The container supplies both the directory object used to evaluate rule conditions and
         // the full array of web interface configurations that candidates are picked from.
         var configurationContainer = admObjectProvider.GetWellKnownObject<IWebInterfaceConfigurationDirectoryContainer>
            (WellKnownDirectoryObject.WebInterfaceConfigurationContainerObject);
         var commonSignInDirectoryConfig = configurationContainer.GetCommonSignInConfiguration();
         var webUIConfigurations = configurationContainer.GetWebInterfaceConfigurations();
         var selectionSettings = commonSignInConfig.WebInterfaceSelection;

         if (selectionSettings.Type != WebInterfaceRedirectionType.Auto)
            throw new HttpResponseException(HttpStatusCode.NotFound);

         var autoSelectionSettings = selectionSettings.AutoSelection;

         // The catch logs every exception raised here, including the selector's WebApiException
         // errors and the 404 below, then rethrows it unchanged with its original stack.
         try
         {
            var selectedWebIntface = SelectWebUITypeBySettings(commonSignInDirectoryConfig, webUIConfigurations, autoSelectionSettings);

            if (selectedWebIntface == null)
               throw new HttpResponseException(HttpStatusCode.NotFound);

            return selectedWebIntface;
         }
         catch (Exception ex)
         {
            logger.Error("Failed WebUI auto-selection.", ex);
            throw;
         }
      }

      #region Private methods

      /// <summary>
      /// Dispatches on the auto-selection type. AllowedForCurrentUser takes the top of the sorted
      /// available list; TargetByRules tries the rules and, if none yields a usable interface,
      /// applies the configured fallback. It never returns null: an unhandled type, or a fallback
      /// that still finds nothing, ends in the access-denied exception at the bottom.
      /// </summary>
      private WebUITypeConfigurationInfo SelectWebUITypeBySettings(
         ICommonSignInConfigurationDirectoryObject commonSignInConfig,
         IWebInterfaceConfigurationDirectoryObject[] configurations,
         WebInterfaceSelectionSettingsAutoDto selectionSettings)
      {
         WebUITypeConfigurationInfo selectedWebIntface = null;

         switch (selectionSettings.AutoSelectionType)
         {
            case AutoRedirectionType.AllowedForCurrentUser:
               selectedWebIntface = SelectFirstAvailableWebUIType(configurations);

               break;

            case AutoRedirectionType.TargetByRules:
               selectedWebIntface = SelectWebUITypeByRules(commonSignInConfig, configurations, selectionSettings.Rules);

               if (selectedWebIntface is null)
               {
                  // A fallback value not listed here leaves the result null and drops through to
                  // the final access-denied exception.
                  switch (selectionSettings.WhenAutoSelectionFails)
                  {
                     case RedirectionFallbackType.ToFirstAllowedForCurrentUser:
                        selectedWebIntface = SelectFirstAvailableWebUIType(configurations);
                        break;

                     case RedirectionFallbackType.ShowErrorScreen:
                        var errorMessage = selectionSettings.AutoSelectionErrorMessage;

                        // A null or empty custom message is replaced by the localized
                        // access-denied text.
                        errorMessage = string.IsNullOrEmpty(errorMessage) ? resourceProvider.GetString("Common.AccessIsDenied") : errorMessage;

                        throw new WebApiException(
                            errorMessage,
                            HttpStatusCode.NotFound,
                            string.Empty,
                            fallbackType: WebUIAutoSelectionFallback.ShowErrorScreen);

                     // Uses the same message and status as the default error case; only the
                     // fallback marker carried by the exception differs.
                     case RedirectionFallbackType.NoRedirect:
                        throw new WebApiException(
                            resourceProvider.GetString("Common.AccessIsDenied"),
                            HttpStatusCode.NotFound,
                            string.Empty,
                            fallbackType: WebUIAutoSelectionFallback.NoRedirect);
                  }
               }
               break;
         }

         // Reached when the first-available path finds nothing, when the
         // ToFirstAllowedForCurrentUser fallback finds nothing, or when the selection type is not
         // handled above.
         if (selectedWebIntface is null)
         {
            throw new WebApiException(
                  resourceProvider.GetString("Common.AccessIsDenied"),
                  HttpStatusCode.NotFound,
                  string.Empty,
                  fallbackType: WebUIAutoSelectionFallback.ShowErrorScreen);
         }

         return selectedWebIntface;
      }

      /// <summary>
      /// Relies on the base class sorting, so the result is the available interface with the
      /// smallest priority value, with ties broken by display name, or null if none is available.
      /// </summary>
      private WebUITypeConfigurationInfo SelectFirstAvailableWebUIType(IWebInterfaceConfigurationDirectoryObject[] configurations)
      {
         var availableWebUITypeInfos = CreateAvailableWebUITypes(configurations);

         WebUITypeConfigurationInfo webUITypeConfigurationInfo = availableWebUITypeInfos.FirstOrDefault();

         return webUITypeConfigurationInfo;
      }

      /// <summary>
      /// Rules are tried in enumeration order, and the first rule whose conditions hold and whose
      /// target exists and is available wins. A rule whose target is missing, disabled or otherwise
      /// unavailable is skipped rather than treated as a failure, so a later rule can still match;
      /// null means no rule produced a target.
      /// </summary>
      private WebUITypeConfigurationInfo SelectWebUITypeByRules(
         ICommonSignInConfigurationDirectoryObject commonSignInConfig,
         IWebInterfaceConfigurationDirectoryObject[] configurations,
         IEnumerable<WebInterfaceSelectionRuleDto> rules)
      {
         WebUITypeConfigurationInfo webUITypeConfigurationInfo = null;

         foreach (WebInterfaceSelectionRuleDto rule in rules)
         {
            if (!AreRuleConditionsMet(rule, commonSignInConfig))
               continue;

            IWebInterfaceConfigurationDirectoryObject configuration = configurations
               .FirstOrDefault(x =>
               {
                  // Only id and name are read for matching, and the cast assumes every
                  // configuration object also implements the DTO reader interface.
                  var idName = (WebInterfaceConfigurationDto)((IWebInterfaceConfigurationDtoReader)x).GetConfiguration("id", "name");

                  return rule.WebInterface != Guid.Empty && rule.WebInterface == idName.Id
                        || StringComparer.Ordinal.Equals(idName.Name, rule.WebInterface);
               });

            if (configuration == null)
            {
               logger.Warning("Failed to get '{0}' configuration defined in SignIn target WebUI selection rule", rule.WebInterface);

               continue;
            }

            WebUITypeAvailability availability = GetWebUITypeAvailability(configuration);

            // Only a disabled target is logged; a target denied for this server or user is skipped
            // silently.
            if (availability != WebUITypeAvailability.Available)
            {
               if (availability == WebUITypeAvailability.Disabled)
                  logger.Warning("'{0}' configuration defined in SignIn target WebUI selection rule is disabled", configuration.ConfigurationName);

               continue;
            }

            webUITypeConfigurationInfo = CreateConfigurationInfo(configuration);

            break;
         }

         return webUITypeConfigurationInfo;
      }

      /// <summary>
      /// OR returns true on the first met condition, and AND returns false on the first unmet one.
      /// With no conditions, OR gives false and AND gives true; any other operator value gives
      /// false. Example: conditions evaluating true then false stop after the first under OR and
      /// return true, but under AND they stop at the second and return false.
      /// </summary>
      private static bool AreRuleConditionsMet(WebInterfaceSelectionRuleDto rule, ICommonSignInConfigurationDirectoryObject commonSignConfig)
      {
         var conditionsMetAndOperation = false;
         var logicalOperator = rule.LogicalOperator;

         if (logicalOperator == Daldalio.Adaxes.Interop.Adsi.BusinessRules.ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR)
         {
            foreach (RedirectionConditionDtoBase condition in rule.Conditions)
            {
               if (IsConditionMet(condition, commonSignConfig))
               {
                  conditionsMetAndOperation = true;

                  break;
               }
            }
         }
         else if (logicalOperator == Daldalio.Adaxes.Interop.Adsi.BusinessRules.ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND)
         {
            conditionsMetAndOperation = true;

            foreach (RedirectionConditionDtoBase condition in rule.Conditions)
            {
               if (!IsConditionMet(condition, commonSignConfig))
               {
                  conditionsMetAndOperation = false;

                  break;
               }
            }
         }

         return conditionsMetAndOperation;
      }

      private static bool IsConditionMet(RedirectionConditionDtoBase condition, ICommonSignInConfigurationDirectoryObject commonSignInConfig)
      {
         // Any exception while checking a condition means that the condition is not met
         try
         {
            return commonSignInConfig.IsConditionMet(condition);
         }
         catch (Exception) { }

         return false;
      }
      #endregion

      #region Private fields
      /// <summary>
      /// Source of the well-known configuration container that each request reads from.
      /// </summary>
      private readonly IDirectoryObjectProvider admObjectProvider;
      private readonly ILogger logger;
      private readonly IResourceProvider resourceProvider;
      #endregion
   }
}
