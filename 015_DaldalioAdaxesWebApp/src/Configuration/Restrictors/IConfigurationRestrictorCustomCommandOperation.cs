/*
 * Custom command restriction keyed by command Guid; the controller keeps only ids the directory
 * also permits.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.App.Configuration.Restrictors
{
	public interface IConfigurationRestrictorCustomCommandOperation : IConfigurationRestrictorOperation
	{
		HashSet<Guid> AllowedCustomCommandsId { get; }

		void AddAllowedCustomCommand(Guid customCommandId);
	}
}
