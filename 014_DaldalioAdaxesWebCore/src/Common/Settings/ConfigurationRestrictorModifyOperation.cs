using Daldalio.Adaxes.Utils;

// ReSharper disable once CheckNamespace
namespace Daldalio.Adaxes.Web.Core.Common.Settings;

/// <summary>
/// Restrictor operation that determines whether modification of object is allowed.
/// </summary>
public class ConfigurationRestrictorModifyOperation : ConfigurationRestrictorOperation, IConfigurationRestrictorModifyOperation
{
	/// <summary>
	/// Set only through SetIsO365PropertiesModificationAllowed and never cleared, so once a role
	/// grants it the flag stays true for the life of this instance.
	/// </summary>
	private bool isO365PropertiesModificationAllowed;
	private readonly bool allowedAllProperties;
	/// <summary>
	/// Keyed case-insensitively, so "User" and "user" share one entry; lookups and additions must
	/// go through this map rather than a second collection.
	/// </summary>
	private readonly Dictionary<string, ObjectTypeInfo> map = new(StringComparer.OrdinalIgnoreCase);

	/// <summary>
	/// Initializes a new instance of the <see cref="ConfigurationRestrictorModifyOperation"/> class.
	/// </summary>
	public ConfigurationRestrictorModifyOperation()
	{
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="ConfigurationRestrictorModifyOperation"/> class.
	/// </summary>
	/// <param name="isAllowed">
	/// Specifies whether modification is allowed for at least one property of one object type.
	/// </param>
	/// <param name="allowedAllProperties">
	/// Specifies whether modification is allowed for all properties of all object types.
	/// </param>
	public ConfigurationRestrictorModifyOperation(bool isAllowed, bool allowedAllProperties) : base(isAllowed)
	{
		this.allowedAllProperties = allowedAllProperties;
	}

	/// <summary>
	/// Gets a value indicating whether modification of specified property for specified object type is allowed.
	/// </summary>
	/// <param name="objectType">Object type name.</param>
	/// <param name="propertyName">Property name.</param>
	/// <returns>
	/// <c>true</c> if modification of specified property for specified object type is allowed; <c>false</c> otherwise.
	/// </returns>
	public bool IsPropertyModificationAllowed(string objectType, string propertyName)
	{
		ExceptionHelper.ThrowIfNullOrEmpty(objectType, nameof(objectType));
		ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

		// This short-circuit wins over the per-type map, so entries added later through
		// AllowPropertiesModification have no effect when the flag is set.
		if (allowedAllProperties)
		{
			return true;
		}

		// Always allow modification of any virtual attributes.
		if (propertyName.StartsWith("admweb-virtual", StringComparison.OrdinalIgnoreCase))
		{
			return true;
		}

		// Default is deny: an object type with no entry in the map allows nothing except virtual
		// attributes.
		var result = false;
		if (map.TryGetValue(objectType, out var objectTypeInfo))
		{
			result = objectTypeInfo.IsPropertyModificationAllowed(propertyName);
		}

		// For objects of "user" and "inetOrgPerson" types the same settings must be used.
		if (!result && StringComparer.OrdinalIgnoreCase.Equals(objectType, "inetOrgPerson"))
		{
			// Fallback runs only when the inetOrgPerson entry itself denies, so a role can widen
			// inetOrgPerson beyond user but never narrow it below user.
			if (map.TryGetValue("user", out objectTypeInfo))
			{
				result = objectTypeInfo.IsPropertyModificationAllowed(propertyName);
			}
		}

		return result;
	}

	/// <summary>
	/// Gets a value indicating whether modification of O365 account properties is allowed.
	/// </summary>
	/// <returns>
	/// <c>true</c> if modification of O365 account properties is allowed; <c>false</c> otherwise.
	/// </returns>
	public bool IsO365PropertiesModificationAllowed()
	{
		// Checks only the flag, not the three O365 properties in the map, so property-level grants
		// alone do not make this return true.
		return allowedAllProperties || isO365PropertiesModificationAllowed;
	}

	/// <summary>
	/// Updates this instance to allow properties modification for specified object type and its property.
	/// </summary>
	/// <param name="objectType">Object type name.</param>
	/// <param name="propertyNames">Object type property names.</param>
	internal void AllowPropertiesModification(string objectType, ICollection<string> propertyNames)
	{
		// An empty list leaves the map and IsAllowed untouched; a type listed with no properties
		// does not count as an allowed operation.
		if (propertyNames.Count == 0)
		{
			return;
		}

		if (!map.TryGetValue(objectType, out var objectTypeInfo))
		{
			objectTypeInfo = new ObjectTypeInfo();
			map.Add(objectType, objectTypeInfo);
		}

		foreach (var propertyName in propertyNames)
		{
			objectTypeInfo.AllowPropertyModification(propertyName);
		}

		// Any non-empty grant flips the base IsAllowed to true, matching the constructor's meaning
		// of "at least one property of one object type".
		SetIsAllowed();
	}

	/// <summary>
	/// Updates this instance to allow all properties modification for specified object type.
	/// </summary>
	/// <param name="objectType">Object type name.</param>
	internal void AllowAllPropertiesModification(string objectType)
	{
		ArgumentException.ThrowIfNullOrEmpty(objectType);

		if (!map.TryGetValue(objectType, out var objectTypeInfo))
		{
			objectTypeInfo = new ObjectTypeInfo();
			map.Add(objectType, objectTypeInfo);
		}

		objectTypeInfo.SetAllPropertiesAllowed();
		// Unlike AllowPropertiesModification there is no empty-list guard here, so every call
		// marks the operation allowed.
		SetIsAllowed();
	}

	/// <summary>
	/// Used only for could user role to set IsO365PropertiesModificationAllowed.
	/// </summary>
	/// <param name="objectType">Object type name.</param>
	internal void SetIsO365PropertiesModificationAllowed(string objectType)
	{
		ArgumentException.ThrowIfNullOrEmpty(objectType);
		// Flag is set before the property grant so both IsO365PropertiesModificationAllowed and
		// per-property checks report the three O365 properties as editable.
		isO365PropertiesModificationAllowed = true;
		
		AllowPropertiesModification(objectType, ["adm-O365AccountLocation", "adm-O365AccountLicenses", "adm-O365AccountBlocked"]);
	}

	internal void SetIsMembershipTypePropertiesModificationAllowed()
	{
		const string objectType = "group";

		// Grants the three membership properties on "group" only; other object types gain nothing
		// from this call.
		AllowPropertiesModification(objectType, ["adm-GroupMembershipType", "adm-GroupMembershipRulesXml", "adm-GroupMembershipUpdateScheduleXml"]);
	}

	/// <summary>
	/// Information about properties whose modification is allowed.
	/// </summary>
	private class ObjectTypeInfo
	{
		/// <summary>
		/// Once true, the explicit property set is ignored; there is no way to revoke it.
		/// </summary>
		private bool allPropertiesAllowed;
		private readonly HashSet<string> allowedProperties = new(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Gets a value indicating whether modification of specified property is allowed.
		/// </summary>
		/// <param name="propertyName">Property name.</param>
		/// <returns>
		/// <c>true</c> if modification of specified property is allowed; <c>false</c> otherwise.
		/// </returns>
		public bool IsPropertyModificationAllowed(string propertyName)
		{
			if (allPropertiesAllowed)
			{
				return true;
			}

			return allowedProperties.Contains(propertyName);
		}

		/// <summary>
		/// Updates this instance to allow properties modification for its property.
		/// </summary>
		/// <param name="propertyName">Property name.</param>
		public void AllowPropertyModification(string propertyName)
		{
			allowedProperties.Add(propertyName);
		}

		/// <summary>
		/// Updates this instance to allow all properties modification.
		/// </summary>
		public void SetAllPropertiesAllowed()
		{
			allPropertiesAllowed = true;
		}
	}
}
