/*
 * Flags for cloning a command; None is 0 and CloneAsNew is bit 1.
 */
#nullable disable
using System;

namespace Daldalio.Adaxes.CommandPipeline;

[Flags]
public enum CloneCommandOptions
{
	None = 0,
	CloneAsNew = 1
}
