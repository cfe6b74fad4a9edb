/*
 * Turns an Office 365 service or service plan name into a display name. It looks up a prefixed key
 * in the Office365Strings resources for the current culture, and falls back to the name itself
 * when no non-empty string is found or the lookup throws.
 */
namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    using System;
    using System.Globalization;
    using Daldalio.Adaxes.Adsi.Resources;
	using Daldalio.Adaxes.Utils;


	static class ServiceDisplayNameProvider
	{
		private const string ServiceResourceNamePrefix = "Service_";
		private const string ServicePlanResourceNamePrefix = "ServicePlan_";


		public static string GetServiceDisplayName(string serviceName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(serviceName, "serviceName");

			return GetDisplayName(serviceName, ServiceResourceNamePrefix);
		}


		public static string GetServicePlanDisplayName(string servicePlanName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(servicePlanName, "serviceName");

			return GetDisplayName(servicePlanName, ServicePlanResourceNamePrefix);
		}


		private static string GetDisplayName(string name, string prefix)
		{
			// For example, the service "SHAREPOINTWAC" is looked up under the key
			// "Service_SHAREPOINTWAC".
			string resourceKey = prefix + name;
			try
			{
				string localized = Office365Strings.ResourceManager.GetString(resourceKey, CultureInfo.CurrentCulture);
				if (!string.IsNullOrEmpty(localized))
					return localized;
			}
			catch (System.Exception)
			{
				// If there is no appropriate resource string found for specified service then simply return the name.
			}

			// Reached on a missing, empty or failed lookup, so callers always get a non-empty
			// string back.
			return name;
		}
	} 
}
