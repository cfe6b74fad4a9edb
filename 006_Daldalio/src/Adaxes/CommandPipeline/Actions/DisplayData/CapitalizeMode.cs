/*
 * Casing mode for display text, numbered 0 LowerCase, 1 CapitalizeAll, 2 CapitalizeFist.
 */
#nullable disable
namespace Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;

internal enum CapitalizeMode
{
	LowerCase,
	CapitalizeAll,
	CapitalizeFist
}
