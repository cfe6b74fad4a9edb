/*
 * Bit flags for applying property patterns; All equals 3, with both flags set.
 */
using System;

namespace Daldalio.Adaxes.PropertyPatterns;

[Flags]
internal enum ApplyPropertyPatternOptions
{
	None = 0,
	GenerateDefaultValues = 1 << 0,
	CheckConstraints = 1 << 1,
	All = GenerateDefaultValues | CheckConstraints
}
