/*
 * Maps the app's shared Web API routes onto URL templates that start with the given prefix, then
 * adds a JSON converter to the configuration's formatter. Each MapHttpRoute call binds a template
 * to a fixed controller. Where the template has an {action} segment, the action comes from the
 * URL. Routes are tried in the order they are added, so this order matters wherever templates
 * could overlap.
 */
using System;
using System.Web.Http;
using Newtonsoft.Json;
using Daldalio.Adaxes.Web.Common.AccessControl.Controllers;

namespace Daldalio.Adaxes.Web.Common
{
    public static class RoutesRegistrar
    {
        /// <summary>
        /// configurationNamePrefix is placed in front of every template except the directory schema
        /// one, which is fixed under api/. Only config is checked for null.
        /// </summary>
        public static void RegisterCommonRoutes(HttpConfiguration config, string configurationNamePrefix)
        {
            if (config == null)
                throw new ArgumentNullException("config");

            // Common app api methods

            // Active Configuration
            config.Routes.MapHttpRoute(
                "ActiveConfigurationApi",
                $"{configurationNamePrefix}/activeConfiguration/{{action}}",
                new { controller = "ActiveConfiguration" }
            );

            // Translations
            config.Routes.MapHttpRoute(
                "I18nApi",
                $"{configurationNamePrefix}/i18n/{{action}}",
                new { controller = "I18n" }
            );

            // User account config
            config.Routes.MapHttpRoute(
                "ChangePasswordApi",
                $"{configurationNamePrefix}/changePassword",
                new { controller = "SelfChangePassword" }
            );

            // Authorization
            config.Routes.MapHttpRoute(
                "AuthTotpApi",
                $"{configurationNamePrefix}/authSessions/totp/{{action}}",
                new { controller = "AuthTotp" }
            );

            // Action is optional here, so a request that ends at authSessions/changePassword still
            // matches, and Web API then chooses the action by HTTP method.
            config.Routes.MapHttpRoute(
                "AuthChangePasswordApi",
                $"{configurationNamePrefix}/authSessions/changePassword/{{action}}",
                new { controller = "AuthChangePassword", action = RouteParameter.Optional }
            );
            // Public Password Utils
            config.Routes.MapHttpRoute(
                "PasswordUtilsApi",
                $"{configurationNamePrefix}/passwordUtils/{{action}}/{{key}}",
                new { controller = "PasswordUtils", key = RouteParameter.Optional }
            );
            // With authToken optional, both auth and auth/{token} reach the same controller.
            config.Routes.MapHttpRoute(
                "AuthApi",
                $"{configurationNamePrefix}/auth/{{authToken}}",
                new { controller = "Auth", authToken = RouteParameter.Optional }
            );

            // Directory schema
            config.Routes.MapHttpRoute(
                "DirectorySchemaApi",
                "api/directorySchema/{action}",
                new { controller = "DirectorySchema" }
            );

            // My
            // UI settings
            config.Routes.MapHttpRoute(
                "MySettingsApi",
                $"{configurationNamePrefix}/my/settings/{{action}}",
                new { controller = "UISettings" }
            );

            // My Account
            config.Routes.MapHttpRoute(
                "MyAccountApi",
                $"{configurationNamePrefix}/my/accountInfo",
                new { controller = "AccountInfo" }
            );

            // The formatter's settings object is changed in place, so the added converter applies
            // to every JSON body handled by this configuration.
            JsonSerializerSettings jsonSerializerSettings = config.Formatters.JsonFormatter.SerializerSettings;
            jsonSerializerSettings.Converters.Add(new AuthParametersJsonConverter());
        }
    }
}
