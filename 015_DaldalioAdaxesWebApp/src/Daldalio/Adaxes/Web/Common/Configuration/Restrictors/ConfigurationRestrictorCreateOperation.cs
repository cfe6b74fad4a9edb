/*
 * Records which object types may be created, matched case-insensitively, and marks the inherited
 * operation allowed whenever a type is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.Configuration.Restrictors;

public class ConfigurationRestrictorCreateOperation : ConfigurationRestrictorOperation,
	IConfigurationRestrictorCreateOperation
{
	#region Constructors

	public ConfigurationRestrictorCreateOperation() { }

	public ConfigurationRestrictorCreateOperation(bool isAllowed, string[] allowedObjectTypes)
		: base(isAllowed)
	{
		// A non-null, non-empty list forces the allowed state on even when isAllowed is false. A
		// null or empty list keeps the base value.
		if (allowedObjectTypes is { Length: > 0 })
		{
			SetIsAllowed();
			this.allowedObjectTypes.UnionWith(allowedObjectTypes);
		}
	}

	#endregion

	#region Public members

	public bool IsAllowedFor(string objectType)
	{
		ExceptionHelper.ThrowIfNullOrEmpty(objectType, nameof(objectType));
		bool result = allowedObjectTypes.Contains(objectType);

		// inetOrgPerson also passes if user is allowed. For example, with {"User"} stored,
		// IsAllowedFor("INETORGPERSON") misses the first lookup and then finds user.
		if (!result && objectType.Equals("inetOrgPerson", StringComparison.OrdinalIgnoreCase))
		{
			result = allowedObjectTypes.Contains("user");
		}

		return result;
	}

	#endregion

	#region Internal implementation

	internal void AddAllowedType(string objectType)
	{
		SetIsAllowed();
		allowedObjectTypes.Add(objectType);
	}

	#endregion

	#region Fields

	private readonly HashSet<string> allowedObjectTypes = new(StringComparer.OrdinalIgnoreCase);

	#endregion
}
