/*
 * Shared base for web interface configuration controllers: it decides whether each configuration
 * may be offered in the current request and turns usable ones into info objects. Availability is
 * checked against the enabled flag, the web server restriction and the user restriction for the
 * request's principal, in that order, using the injected checker. The list builder filters by that
 * result and sorts what remains, so a derived controller can take the first entry as the preferred
 * one.
 */
using System;
using System.Collections.Generic;
using System.Web.Http;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.App.Configuration.Controllers
{
   public abstract class WebUIConfigurationsControllerBase : ApiController
   {
      protected WebUIConfigurationsControllerBase(
         IWebUIConfigurationAvailabilityChecker configurationAvailabilityChecker, 
         AppHttpRequestState requestState)
      {
         this.configurationAvailabilityChecker = configurationAvailabilityChecker 
            ?? throw new ArgumentNullException(nameof(configurationAvailabilityChecker));
         this.requestState = requestState ?? throw new ArgumentNullException(nameof(requestState));
      }

      protected AppHttpRequestState RequestState => requestState;
      
      /// <summary>
      /// Keeps only Available configurations, then sorts ascending by priority and, at equal
      /// priority, by display name ignoring case. Example: (2,'Zeta'), (1,'beta'), (1,'Alpha') come
      /// out as (1,'Alpha'), (1,'beta'), (2,'Zeta'). An empty array gives an empty list.
      /// </summary>
      protected List<WebUITypeConfigurationInfo> CreateAvailableWebUITypes(IWebInterfaceConfigurationDirectoryObject[] configurations)
      {
         if (configurations == null)
            throw new ArgumentNullException(nameof(configurations));

         var availableWebUITypeInfos = new List<WebUITypeConfigurationInfo>(configurations.Length);

         foreach (var configuration in configurations)
         {
            var availability = GetWebUITypeAvailability(configuration);

            if (availability == WebUITypeAvailability.Available)
            {
               var availableWebUITypeInfo = CreateConfigurationInfo(configuration);

               availableWebUITypeInfos.Add(availableWebUITypeInfo);
            }
         }

         availableWebUITypeInfos.Sort((webUIType1, webUIType2) =>
         {
            if (webUIType1.Priority != webUIType2.Priority)
               return webUIType1.Priority.CompareTo(webUIType2.Priority);

            return StringComparer.OrdinalIgnoreCase.Compare(webUIType1.DisplayName, webUIType2.DisplayName);
         });

         return availableWebUITypeInfos;
      }

      /// <summary>
      /// Returns the first restriction that fails, and a missing enabled value counts as enabled. A
      /// Selected user rule with no allowed items denies everyone, even without a principal.
      /// Otherwise the per-user check runs only when a principal is present, so a request without
      /// one passes the user restriction.
      /// </summary>
      protected WebUITypeAvailability GetWebUITypeAvailability(IWebInterfaceConfigurationDirectoryObject configDirectoryObject)
      {
         if (configDirectoryObject == null)
            throw new ArgumentNullException(nameof(configDirectoryObject));

         var configDto = (WebInterfaceConfigurationDto)
            ((IWebInterfaceConfigurationDtoReader)configDirectoryObject)
            .GetConfiguration("enabled",
                "accessControlForUsers",
                "accessControlForWebServers");

         if (configDto.Enabled.GetValueOrDefault(true) == false)
            return WebUITypeAvailability.Disabled;

         if (configDto.AccessControlForWebServers != null)
         {
            var isAvailableOnCurrentWebServer =
               configurationAvailabilityChecker.IsAvailableOnCurrentComputer(configDto.AccessControlForWebServers);

            if (isAvailableOnCurrentWebServer == false)
               return WebUITypeAvailability.NotAllowedOnCurrentComputer;
         }

         if (configDto.AccessControlForUsers != null)
         {
            if (configDto.AccessControlForUsers.Type == AccessControlType.Selected
               && configDto.AccessControlForUsers.AllowedSpecificItems.IsNullOrEmpty())
            {
               return WebUITypeAvailability.DenyAccessForAllUsers;
            }

            var principal = requestState.Principal;

            if (principal != null)
            {
               if (configurationAvailabilityChecker.IsAvailableForUser((AccountInfo)principal.AccountInfo,
                  configDto.AccessControlForUsers) == false)
               {
                  return WebUITypeAvailability.NotAllowedForAuthenticatedUser;
               }
            }
         }

         return WebUITypeAvailability.Available;
      }

      /// <summary>
      /// Reads only id, name, priority and display name. A missing id becomes Guid.Empty and a
      /// missing priority becomes the default value of its type.
      /// </summary>
      protected static WebUITypeConfigurationInfo CreateConfigurationInfo(
         IWebInterfaceConfigurationDirectoryObject configurationDirectoryObject)
      {
         if (configurationDirectoryObject == null)
            throw new ArgumentNullException(nameof(configurationDirectoryObject));
         
         var configDto = (WebInterfaceConfigurationDto)
                ((IWebInterfaceConfigurationDtoReader)configurationDirectoryObject)
                .GetConfiguration(
                     "id",
                     "name",
                     "priority",
                     "displayName");

         var id = configDto.Id.GetValueOrDefault();

         var displayName = GetConfigurationDisplayName(configDto, id);

         return new WebUITypeConfigurationInfo(
            id,
            configurationDirectoryObject.ConfigurationName,
            displayName,
            configDto.Priority.GetValueOrDefault());
      }

      /// <summary>
      /// Display name fallback order: the stored display name, then the built-in default for that
      /// id, then the configuration's name. An empty string counts as missing at the first two
      /// steps.
      /// </summary>
      private static string GetConfigurationDisplayName(WebInterfaceConfigurationDto configDto, Guid id)
      {
         if (string.IsNullOrEmpty(configDto.DisplayName) == false)
            return configDto.DisplayName;

         var defaultDisplayName = WebInterfaceConfigurationBase.GetWebInterfaceDefaultDisplayName(id);

         if (string.IsNullOrEmpty(defaultDisplayName) == false)
            return defaultDisplayName;

         return configDto.Name;
      }
      
      #region Enum WebUITypeAvailability

      /// <summary>
      /// Available is the only value treated as usable; the other values record which check failed,
      /// which lets the rules path log a disabled target differently from the others.
      /// </summary>
      protected enum WebUITypeAvailability
      {
         Available,
         Disabled,
         NotAllowedOnCurrentComputer,
         NotAllowedForAuthenticatedUser,
         DenyAccessForAllUsers,
      }

      #endregion

      #region Private fields
      
      /// <summary>
      /// Evaluates the server and user access-control settings for the availability check.
      /// </summary>
      private readonly IWebUIConfigurationAvailabilityChecker configurationAvailabilityChecker;
      private readonly AppHttpRequestState requestState;

      #endregion
   }
}
