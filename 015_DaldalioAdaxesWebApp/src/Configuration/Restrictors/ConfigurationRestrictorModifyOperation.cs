using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.App.Configuration.Restrictors
{
	/// <summary>
	/// Contains operation settings related to Modify operation.
	/// </summary>
	public class ConfigurationRestrictorModifyOperation : ConfigurationRestrictorOperation, IConfigurationRestrictorModifyOperation
	{
		/// <summary>
		/// Returns a value indicating whether user is allowed to modify specified property of specified object type.
		/// </summary>
		/// <param name="objectType">The object type whose property will be checked.</param>
		/// <param name="propertyName">The name of the property to examine.</param>
		/// <returns><lang cref="bool"/> value indicating whether user is allowed to modify specified property of specified object type.</returns>
		public bool IsPropertyModificationAllowed(string objectType, string propertyName)
		{
			// Both names must be non-empty; the "admweb-virtual" prefix check below would
			// otherwise run on a null name.
			ExceptionHelper.ThrowIfNullOrEmpty(objectType, "objectType");
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
			// Any property whose name starts with this prefix, in any letter case, is allowed for
			// every object type, even one that has no entry in the map.
			if (propertyName.StartsWith("admweb-virtual", StringComparison.OrdinalIgnoreCase))
				return true;

			bool isAllowed = false;

			ObjectTypeInfo info;
			if (map.TryGetValue(objectType, out info))
				isAllowed = info.IsPropertyModificationAllowed(propertyName);

			// An inetOrgPerson falls back to the rights granted for "user" when its own entry does
			// not allow the property, so rights on users also cover inetOrgPerson objects.
			if (!isAllowed && StringComparer.OrdinalIgnoreCase.Equals(objectType, "inetOrgPerson")
				&& map.TryGetValue("user", out info))
			{
				isAllowed = info.IsPropertyModificationAllowed(propertyName);
			}

			return isAllowed;
		}

		/// <summary>
		/// Returns a value indicating whether user is allowed to modify Office 365 properties.
		/// </summary>
		public bool IsO365PropertiesModificationAllowed()
		{
			return isO365PropertiesModificationAllowed;
		}

		internal void AllowPropertiesModification(string objectType, ICollection<string> propertyNames)
		{
			// An empty list creates no entry for the type and leaves IsAllowed unchanged.
			if (propertyNames.Count == 0)
				return;

			ObjectTypeInfo info;
			if (!map.TryGetValue(objectType, out info))
			{
				info = new ObjectTypeInfo();
				map.Add(objectType, info);
			}

			foreach (string propertyName in propertyNames)
			{
				info.AllowPropertyModification(propertyName);
			}

			// Any granted property marks the whole Modify operation as allowed; nothing ever
			// resets it to false.
			SetIsAllowed();
		}

		internal void AllowAllPropertiesModification(string objectType)
		{
			ArgumentException.ThrowIfNullOrEmpty(objectType, nameof(objectType));

			ObjectTypeInfo info;
			if (!map.TryGetValue(objectType, out info))
			{
				info = new ObjectTypeInfo();
				map.Add(objectType, info);
			}

			// This flag makes every property check for the type return true, whatever is in its
			// set of named properties.
			info.SetAllPropertiesAllowed();

			SetIsAllowed();
		}

		internal void SetIsO365PropertiesModificationAllowed(string objectType)
		{
			ArgumentException.ThrowIfNullOrEmpty(objectType, nameof(objectType));

			// The flag is set before the three account properties are granted, and it is not tied
			// to the object type passed in.
			isO365PropertiesModificationAllowed = true;
			AllowPropertiesModification(objectType, ["adm-O365AccountLocation", "adm-O365AccountLicenses", "adm-O365AccountBlocked"]);
		}

		/// <summary>
		/// Grants group membership type editing rights.
		/// </summary>
		internal void SetIsMembershipTypePropertiesModificationAllowed()
		{
			AllowPropertiesModification("group", ["adm-GroupMembershipType", "adm-GroupMembershipRulesXml", "adm-GroupMembershipUpdateScheduleXml"]);
		}

		// we do not care about concurrent access, the number of iterations is small
		private readonly Dictionary<string, ObjectTypeInfo> map = new(StringComparer.OrdinalIgnoreCase);

		private bool isO365PropertiesModificationAllowed;

		/// <summary>
		/// Per-type grants: either a case-insensitive set of property names or an all-properties
		/// flag that overrides the set.
		/// </summary>
		private class ObjectTypeInfo
		{
			public bool IsPropertyModificationAllowed(string propertyName)
			{
				if (allPropertiesAllowed)
					return true;
				return allowedProperties.Contains(propertyName);
			}

			public void AllowPropertyModification(string propertyName)
			{
				allowedProperties.Add(propertyName);
			}

			public void SetAllPropertiesAllowed()
			{
				allPropertiesAllowed = true;
			}

			readonly HashSet<string> allowedProperties = new (StringComparer.OrdinalIgnoreCase);
			bool allPropertiesAllowed;
		}
	}
}
