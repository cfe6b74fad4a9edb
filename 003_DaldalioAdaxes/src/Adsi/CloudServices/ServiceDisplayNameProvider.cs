/*
 * Looks up localized display names for Microsoft 365 services and service plans in the
 * Microsoft365Strings resources. Each key is a type prefix plus the raw name, and the raw name
 * itself is the fallback.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.CloudServices
{
    internal static class ServiceDisplayNameProvider
    {
        private const string serviceResourceNamePrefix = "Service_";
        private const string servicePlanResourceNamePrefix = "ServicePlan_";

        public static string GetServiceDisplayName(string serviceName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(serviceName, "serviceName");

            return GetDisplayName(serviceName, serviceResourceNamePrefix);
        }

        public static string GetServicePlanDisplayName(string servicePlanName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(servicePlanName, "servicePlanName");

            return GetDisplayName(servicePlanName, servicePlanResourceNamePrefix);
        }

        /// <summary>
        /// Uses the current UI-independent culture; for a service named "X" it looks up
        /// "Service_X". A missing or empty resource, or any exception during the lookup, returns
        /// the name unchanged, so display never fails because of resources.
        /// </summary>
        private static string GetDisplayName(string name, string prefix)
        {
            var resourceName = prefix + name;

            try
            {
                var resource = Microsoft365Strings.ResourceManager.GetString(resourceName, CultureInfo.CurrentCulture);
                if (!string.IsNullOrEmpty(resource))
                {
                    return resource;
                }
            }
            catch (Exception)
            {
            }

            return name;
        }
    }
}
