/*
 * Combinable flags for object display names; for example IncludeObjectType | OwnAccount gives 6.
 */
#nullable disable
using System;

namespace Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;

[Flags]
public enum ObjectDisplayNameOptions
{
	None = 0,
	EncloseAsPropertyValue = 1,
	IncludeObjectType = 2,
	OwnAccount = 4
}
