/*
 * Appends a localized directory suffix to the display names of groupType and adm-AzureGroupType,
 * deciding from the managed domain types whether the name needs it. Other properties' display
 * names pass through unchanged, and a suffixed name has the form "Name (suffix)".
 */
namespace Daldalio.Adaxes.Utils
{
	using System;
	using Adaxes.Directory;
	using Daldalio.Adaxes.Adsi.Resources;

	public static class PropertyNameSuffixHelper
	{
		public static string AddSuffix(string propertyName, string propertyDisplayName, DirectoryTypes managedDomainTypes)
		{
			if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "groupType") ||
				StringComparer.OrdinalIgnoreCase.Equals(propertyName, "adm-AzureGroupType"))
			{
				if (IsGroupTypeSuffixNeeded(propertyName, managedDomainTypes))
				{
					return AddGroupTypeSuffix(propertyName, propertyDisplayName);
				}
			}
			return propertyDisplayName;
		}

		/// <summary>
		/// Example: with only Entra ID domains managed, groupType lacks the OnPremise bit and gets
		/// the on-premises suffix, while adm-AzureGroupType stays plain. With both bits set, or
		/// with neither, both properties get suffixes.
		/// </summary>
		private static bool IsGroupTypeSuffixNeeded(string propertyName, DirectoryTypes managedDomainTypes)
		{
			//For "both" case
			if ((managedDomainTypes & DirectoryTypes.AzureAD) != 0
				&& (managedDomainTypes & DirectoryTypes.OnPremise) != 0)
			{
				return true;
			}

			//For no "on-premise" case suffix added for the on-prem property (groupType)
			if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "groupType") &&
				(managedDomainTypes & DirectoryTypes.OnPremise) == 0)
			{
				return true;
			}

			//For no "Azure" case suffix added for the Azure property (adm-AzureGroupType)
			if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "adm-AzureGroupType") &&
				(managedDomainTypes & DirectoryTypes.AzureAD) == 0)
			{
				return true;
			}
			return false;
		}

		private static string AddGroupTypeSuffix(string propertyName, string propertyDisplayName)
		{
			// Chooses the on-premises resource string for groupType and the Entra ID one for
			// adm-AzureGroupType, matching the name case-insensitively.
			if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "groupType"))
			{
				return AddSuffix(propertyDisplayName, AdsiStrings.PropertyNameSuffixOnPremAD);
			}

			if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "adm-AzureGroupType"))
			{
				return AddSuffix(propertyDisplayName, AdsiStrings.PropertyNameSuffixAzureAD);
			}
			return propertyDisplayName;
		}

		private static string AddSuffix(string propertyDisplayName, string suffix)
		{
			return propertyDisplayName + " (" + suffix + ")";
		}
	}
}
