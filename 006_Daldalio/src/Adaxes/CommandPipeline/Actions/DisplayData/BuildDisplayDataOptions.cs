/*
 * Combinable flags for building display data; for example Xml | SingleLineFormat gives 0x41.
 */
#nullable disable
using System;

namespace Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;

[Flags]
public enum BuildDisplayDataOptions
{
	None = 0,
	Xml = 1,
	ObjectNamesInShortFormat = 4,
	SkipItemData = 0x10,
	SkipRelatedObjects = 0x20,
	SingleLineFormat = 0x40,
	ObjectTypeFormat = 0x80
}
