/*
 * Migrates a distinguished-name field's legacy parameters into web UI picker settings. These
 * settings cover the base container, which predefined object kinds may be picked, extra object
 * class names, an LDAP filter and auto-start of the search. MigrateCore reads each key through the
 * base class helpers and writes it to the target inside a SectionMark named after the property.
 * When the legacy configuration did not enable an explicit object-type filter, it then picks a
 * preset from the directory property the field edits. SetDefaultsCore writes fixed values and
 * never applies that preset.
 */
using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using Daldalio.Adaxes.Web.Migration.Utils;

namespace Daldalio.Adaxes.Web.Migration.Migrators.FormsAndViews.Sections.Fields
{
	internal class DNParamsMigrator : BaseParamsMigrator
	{
		private IAdmWebUIDirectoryPropertiesSectionItemDNParams target;
		/// <summary>
		/// The directory property name the field edits; it is not validated, and it only matters
		/// for choosing the preset.
		/// </summary>
		private string propertyName;

		public DNParamsMigrator(IAdmWebUIDirectoryPropertiesSectionItemDNParams target, string propertyName)
		{
			if (target == null)
			{
				throw new ArgumentNullException("target");
			}
			this.target = target;
			this.propertyName = propertyName;
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
			Justification = "It is necessary to set various UI item properties")]
		protected override void MigrateCore(object source)
		{
			KeyValueConfigurationCollection parameters = (KeyValueConfigurationCollection)source;

			using (new SectionMark("SelectUnderBaseContainerEnabled"))
			{
				target.SelectUnderBaseContainerEnabled = GetBooleanValue(
					"baseContainerDNEnabled", parameters, false);
			}
			using (new SectionMark("BaseContainer"))
			{
				string baseContainerDN = GetStringValue("baseContainerDN", parameters, null);
				// With no base container DN the BaseContainer property is left as it was, not
				// cleared.
				if (!string.IsNullOrEmpty(baseContainerDN))
				{
					target.BaseContainer = (IAdmObjectReference)AdmObjectReferenceHelper
						.ConvertToObjectReference(baseContainerDN);
				}
			}

			using (new SectionMark("SelectSpecifiedObjectTypesEnabled"))
			{
				target.SelectSpecifiedObjectTypesEnabled = GetBooleanValue(
					"objectTypeFilterEnabled", parameters, false);
			}
			SectionMark.Reset();
			// The legacy flags come from a single key; for example "UsersEnabled, Contacts" sets
			// only the enabled-users and contacts options below, and a missing key gives None,
			// which turns all six off.
			SearchObjectTypes types = GetEnumValue("commonObjectTypes", parameters, SearchObjectTypes.None);
			using (new SectionMark("SelectEnabledUsersEnabled"))
			{
				target.SelectEnabledUsersEnabled = types.HasFlag(SearchObjectTypes.UsersEnabled);
			}
			using (new SectionMark("SelectDisabledUsersEnabled"))
			{
				target.SelectDisabledUsersEnabled = types.HasFlag(SearchObjectTypes.UsersDisabled);
			}
			using (new SectionMark("SelectSecurityGroupsEnabled"))
			{
				target.SelectSecurityGroupsEnabled = types.HasFlag(SearchObjectTypes.GroupsSecurity);
			}
			using (new SectionMark("SelectDistributionGroupsEnabled"))
			{
				target.SelectDistributionGroupsEnabled = types.HasFlag(SearchObjectTypes.GroupsDistribution);
			}
			using (new SectionMark("SelectContactsEnabled"))
			{
				target.SelectContactsEnabled = types.HasFlag(SearchObjectTypes.Contacts);
			}
			using (new SectionMark("SelectComputersEnabled"))
			{
				target.SelectComputersEnabled = types.HasFlag(SearchObjectTypes.Computers);
			}

			using (new SectionMark("ObjectTypes"))
			{
				// The list is null when the key is missing or empty.
				target.ObjectTypes = GetStringArrayValue("objectTypes", parameters);
			}

			using (new SectionMark("LdapFilterEnabled"))
			{
				target.LdapFilterEnabled = GetBooleanValue("ldapFilterEnabled", parameters, false);
			}
			using (new SectionMark("LdapFilter"))
			{
				// A missing key gives null, but a key with an empty value gives an empty string.
				target.LdapFilter = GetStringValue("ldapFilter", parameters, null);
			}

			using (new SectionMark("AutoStartSearchEnabled"))
			{
				// A missing key gives false here, while SetDefaultsCore uses true.
				target.AutoStartSearchEnabled = GetBooleanValue("autoStartSearch", parameters, false);
			}

			// This runs last so that a preset can overwrite the per-kind flags and ObjectTypes
			// read above; for a property without a preset, everything read from the legacy keys
			// stays as it is.
			if (!target.SelectSpecifiedObjectTypesEnabled)
			{
				SetDisplayedObjectTypesByPropertyName(target, propertyName);
			}
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
			Justification = "It is necessary to set various UI item properties")]
		protected override void SetDefaultsCore()
		{
			using (new SectionMark("SelectUnderBaseContainerEnabled"))
			{
				target.SelectUnderBaseContainerEnabled = false;
			}
			using (new SectionMark("BaseContainer"))
			{
				target.BaseContainer = null;
			}

			using (new SectionMark("SelectSpecifiedObjectTypesEnabled"))
			{
				target.SelectSpecifiedObjectTypesEnabled = false;
			}
			using (new SectionMark("SelectEnabledUsersEnabled"))
			{
				target.SelectEnabledUsersEnabled = false;
			}
			using (new SectionMark("SelectDisabledUsersEnabled"))
			{
				target.SelectDisabledUsersEnabled = false;
			}
			using (new SectionMark("SelectSecurityGroupsEnabled"))
			{
				target.SelectSecurityGroupsEnabled = false;
			}
			using (new SectionMark("SelectDistributionGroupsEnabled"))
			{
				target.SelectDistributionGroupsEnabled = false;
			}
			using (new SectionMark("SelectContactsEnabled"))
			{
				target.SelectContactsEnabled = false;
			}
			using (new SectionMark("SelectComputersEnabled"))
			{
				target.SelectComputersEnabled = false;
			}

			using (new SectionMark("ObjectTypes"))
			{
				target.ObjectTypes = null;
			}

			using (new SectionMark("LdapFilterEnabled"))
			{
				target.LdapFilterEnabled = false;
			}
			using (new SectionMark("LdapFilter"))
			{
				target.LdapFilter = null;
			}

			using (new SectionMark("AutoStartSearchEnabled"))
			{
				// Auto-start is the only option that defaults to on.
				target.AutoStartSearchEnabled = true;
			}
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveCyclomaticComplexity",
			Justification = "Necessary to compare with different property names")]
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
			Justification = "It is necessary to set various UI item properties")]
		private static void SetDisplayedObjectTypesByPropertyName(IAdmWebUIDirectoryPropertiesSectionItemDNParams target, string property)
		{
			// Matching ignores case, so "Manager" selects the same preset as "manager", and a null
			// property matches no branch and changes nothing.
			StringComparer comparer = StringComparer.OrdinalIgnoreCase;
			// Every branch turns the explicit filter on and sets all six predefined-kind flags and
			// ObjectTypes, so no value migrated earlier survives for a matched property. This
			// branch allows enabled users, disabled users and contacts.
			if (comparer.Equals(property, "manager") ||
				comparer.Equals(property, "assistant") ||
				comparer.Equals(property, "secretary") ||
				comparer.Equals(property, "directReports"))
			{
				target.SelectSpecifiedObjectTypesEnabled = true;

				target.SelectEnabledUsersEnabled = true;
				target.SelectDisabledUsersEnabled = true;
				target.SelectSecurityGroupsEnabled = false;
				target.SelectDistributionGroupsEnabled = false;
				target.SelectContactsEnabled = true;
				target.SelectComputersEnabled = false;
				target.ObjectTypes = null;
			}
			else if (comparer.Equals(property, "homeMDB"))
			{
				target.SelectSpecifiedObjectTypesEnabled = true;

				target.SelectEnabledUsersEnabled = false;
				target.SelectDisabledUsersEnabled = false;
				target.SelectSecurityGroupsEnabled = false;
				target.SelectDistributionGroupsEnabled = false;
				target.SelectContactsEnabled = false;
				target.SelectComputersEnabled = false;
				// No predefined kind is allowed here; only objects of the listed class can be
				// picked.
				target.ObjectTypes = new string[] { "msExchPrivateMDB" };
			}
			else if (comparer.Equals(property, "memberOf"))
			{
				target.SelectSpecifiedObjectTypesEnabled = true;

				target.SelectEnabledUsersEnabled = false;
				target.SelectDisabledUsersEnabled = false;
				// Only the two group kinds are allowed.
				target.SelectSecurityGroupsEnabled = true;
				target.SelectDistributionGroupsEnabled = true;
				target.SelectContactsEnabled = false;
				target.SelectComputersEnabled = false;
				target.ObjectTypes = null;
			}
			else if (comparer.Equals(property, "managedBy"))
			{
				target.SelectSpecifiedObjectTypesEnabled = true;

				// Users and both group kinds are allowed, but not contacts or computers.
				target.SelectEnabledUsersEnabled = true;
				target.SelectDisabledUsersEnabled = true;
				target.SelectSecurityGroupsEnabled = true;
				target.SelectDistributionGroupsEnabled = true;
				target.SelectContactsEnabled = false;
				target.SelectComputersEnabled = false;
				target.ObjectTypes = null;
			}
			else if (comparer.Equals(property, "member") ||
				comparer.Equals(property, "defaultGroup"))
			{
				// All six predefined kinds are allowed, with no extra class names.
				target.SelectSpecifiedObjectTypesEnabled = true;

				target.SelectEnabledUsersEnabled = true;
				target.SelectDisabledUsersEnabled = true;
				target.SelectSecurityGroupsEnabled = true;
				target.SelectDistributionGroupsEnabled = true;
				target.SelectContactsEnabled = true;
				target.SelectComputersEnabled = true;
				target.ObjectTypes = null;
			}
			else if (comparer.Equals(property, "seeAlso") ||
				comparer.Equals(property, "managedObjects"))
			{
				// All six predefined kinds are allowed, and organizationalUnit objects can be
				// picked as well.
				target.SelectSpecifiedObjectTypesEnabled = true;
				target.SelectEnabledUsersEnabled = true;
				target.SelectDisabledUsersEnabled = true;
				target.SelectSecurityGroupsEnabled = true;
				target.SelectDistributionGroupsEnabled = true;
				target.SelectContactsEnabled = true;
				target.SelectComputersEnabled = true;
				target.ObjectTypes = new string[] { "organizationalUnit" };
			}
			else if (comparer.Equals(property, "physicalLocationObject"))
			{
				target.SelectSpecifiedObjectTypesEnabled = true;

				target.SelectEnabledUsersEnabled = false;
				target.SelectDisabledUsersEnabled = false;
				target.SelectSecurityGroupsEnabled = false;
				target.SelectDistributionGroupsEnabled = false;
				target.SelectContactsEnabled = false;
				target.SelectComputersEnabled = false;
				// As with homeMDB, only the single named class can be picked.
				target.ObjectTypes = new string[] { "physicalLocation" };
			}
			else if (comparer.Equals(property, "domainID"))
			{
				target.SelectSpecifiedObjectTypesEnabled = true;

				target.SelectEnabledUsersEnabled = false;
				target.SelectDisabledUsersEnabled = false;
				target.SelectSecurityGroupsEnabled = false;
				target.SelectDistributionGroupsEnabled = false;
				target.SelectContactsEnabled = false;
				target.SelectComputersEnabled = false;
				// Only objects of the domain class can be picked.
				target.ObjectTypes = new string[] { "domain" };
			}
		}
	}
}
