/*
 * Resolves user-facing names for directory properties. GetDisplayName asks the service's attribute
 * friendly-names cache first and falls back to the schema attribute's display name. It returns the
 * raw property name when neither yields anything or any call throws. GetDisplayNameEx builds on it
 * for several object classes at once. When NoContextDomain is set, it appends a directory suffix
 * to the two group-type properties, based on which domain types are registered with the service.
 */
namespace Daldalio.Adaxes.Utils
{
	using System;
	using System.Globalization;
	using Interop;
	using Interop.Adsi;
	using Interop.Adsi.PersistentObjects;
	using Daldalio.Adaxes.Management;
	using Daldalio.Adaxes.Directory;

	public static class PropertyNameHelper
	{
		/// <summary>
		/// These suffixes are appended by GetDisplayNameEx; PropertyNameSuffixHelper builds its own
		/// suffix text from resources instead.
		/// </summary>
		public const string SuffixActiveDirectory = " (Active Directory)";
		public const string SuffixEntraId = " (Entra ID)";

		public static string GetDisplayName(string propertyName, string objectClass, IAdmServiceContext serviceContext, CultureInfo culture = null)
		{
			if (propertyName == null)
			{
				return propertyName;
			}

			try
			{
				var friendlyNamesCache = (IAttributeFriendlyNamesCache)serviceContext.GetServiceObject(ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_ATTRFRIENDLYNAMES);
				var propertyDisplayName = friendlyNamesCache.GetFriendlyName(propertyName, objectClass, culture);

				// A null or empty friendly name counts as absent and sends the lookup to the
				// schema, which in turn gives back propertyName for attributes it does not know.
				return !string.IsNullOrEmpty(propertyDisplayName) ? propertyDisplayName :
					GetDisplayNameFromSchema(propertyName, serviceContext);
			}
			catch (Exception)
			{
				return propertyName;
			}
		}

		public static string GetDisplayNameEx(string propertyName, string[] objectClasses,
			IAdmServiceContext serviceContext, CultureInfo culture = null)
		{
			return GetDisplayNameEx(
				propertyName, serviceContext,
				new GetPropertyDisplayNameOptions { ObjectClasses = objectClasses, Culture = culture });
		}

		public static string GetDisplayNameEx(string propertyName, IAdmServiceContext serviceContext, GetPropertyDisplayNameOptions options)
		{

			if (propertyName == null)
			{
				return propertyName;
			}

			string displayName;
			if (options.ObjectClasses == null || options.ObjectClasses.Length == 0)
			{
				// Short-circuit to be more efficient
				displayName = GetDisplayName(propertyName, null, serviceContext, options.Culture);
			}
			else
			{
				// We need to check whether all display names are the same for any object class,
				// and return the generic display name (common for all classes) in this case.
				// Use this loop instead of LINQ to gain some performance bounce.
				displayName = GetDisplayName(propertyName, options.ObjectClasses[0], serviceContext, options.Culture);
				// Example: for classes user and group, if both lookups return "Description" that
				// name is kept; if group returns something else, the mismatch replaces it with the
				// name fetched for a null class and stops the loop.
				for (int i = 1; i < options.ObjectClasses.Length; i++)
				{
					if (GetDisplayName(propertyName, options.ObjectClasses[i], serviceContext, options.Culture) != displayName)
					{
						// use generic case (i.e. with null filter) to avoid FriendlyNamesLookup duplication
						displayName = GetDisplayName(propertyName, null, serviceContext, options.Culture);
						break;
					}
				}
			}

			if (options.NoContextDomain)
			{
				// groupType gets the Active Directory suffix only when some registered domain is
				// Entra ID, and adm-AzureGroupType gets the Entra ID suffix only when some
				// registered domain is on-premises. The registered domains are queried only after
				// the property name matches.
				if (StringComparer.OrdinalIgnoreCase.Equals("groupType", propertyName) && (GetRegisteredDomainTypes(serviceContext) & DirectoryTypes.AzureAD) != 0)
				{
					displayName += SuffixActiveDirectory;
				}

				if (StringComparer.OrdinalIgnoreCase.Equals("adm-AzureGroupType", propertyName) && (GetRegisteredDomainTypes(serviceContext) & DirectoryTypes.OnPremise) != 0)
				{
					displayName += SuffixEntraId;
				}
			}

			return displayName;
		}

		private static string GetDisplayNameFromSchema(string propertyName, IAdmServiceContext serviceContext)
		{
			Directory.Schema.AttributeType schemaAttribute = serviceContext.Schema.TryGetAttributeType(propertyName);
			return schemaAttribute != null ? schemaAttribute.DisplayName : propertyName;
		}

		private static DirectoryTypes GetRegisteredDomainTypes(IAdmServiceContext serviceContext)
		{
			// ORs the DomainType of every registered domain into one flag set; with no registered
			// domains the result is DirectoryTypes.None and neither suffix is added.
			var sops = (IAdmManagedDomainsOps)serviceContext.GetServiceObject(ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_MANAGEDDOMAINSOPS);
			var domainInfos = sops.GetRegisteredDomains();
			var domainTypes = DirectoryTypes.None;
			foreach (IAdmManagedDomainInfo domainInfo in domainInfos)
			{
				domainTypes |= (DirectoryTypes)domainInfo.DomainType;
			}
			return domainTypes;
		}
	}
}
