/*
 * Collects the ids of custom commands that may be executed, marking the operation allowed when an
 * id is added.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Configuration.Restrictors;

public class ConfigurationRestrictorCustomCommandOperation : ConfigurationRestrictorOperation,
	IConfigurationRestrictorCustomCommandOperation
{
	#region Public members

	/// <summary>
	/// Exposes the live set, so additions made through it skip SetIsAllowed.
	/// </summary>
	public HashSet<Guid> AllowedCustomCommandsId
	{
		get
		{
			return allowedCustomCommandsId;
		}
	}

	public void AddAllowedCustomCommand(Guid customCommandId)
	{
		SetIsAllowed();
		allowedCustomCommandsId.Add(customCommandId);
	}

	#endregion

	#region Fields

	private readonly HashSet<Guid> allowedCustomCommandsId = [];

	#endregion
}
