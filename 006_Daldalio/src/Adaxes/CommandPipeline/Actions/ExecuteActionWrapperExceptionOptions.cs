/*
 * Flags for the action wrapper exception; DoNotAddToExecutionLog is bit 1.
 */
#nullable disable
using System;

namespace Daldalio.Adaxes.CommandPipeline.Actions;

[Flags]
public enum ExecuteActionWrapperExceptionOptions
{
	None = 0,
	DoNotAddToExecutionLog = 1
}
