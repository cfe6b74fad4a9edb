/*
 * Tracks which mailbox conversion types are permitted, switching the inherited allowed state on
 * once at least one type has been added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Models.Directory.Exchange;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.Configuration.Restrictors;

public class ConfigurationRestrictorConvertMailboxOperation : ConfigurationRestrictorOperation,
	IConfigurationRestrictorConvertMailboxOperation
{
	#region Public members

	public ConvertMailboxType[] GetAllowedTypes()
	{
		// Returns a copy of the set, in no guaranteed order.
		return allowedTypes.ToArray();
	}

	public void AddAllowedTypes(IEnumerable<ConvertMailboxType> types)
	{
		ExceptionHelper.ThrowIfNull(types, nameof(types));
		allowedTypes.UnionWith(types);

		// Empty input leaves both the set and the allowed state unchanged, and duplicate types are
		// absorbed by the set.
		if (allowedTypes.Count != 0)
		{
			SetIsAllowed();
		}
	}

	public bool IsAllowedType(ConvertMailboxType type)
	{
		return allowedTypes.Contains(type);
	}

	#endregion

	#region Implementation

    private readonly HashSet<ConvertMailboxType> allowedTypes = [];

	#endregion
}
