/*
 * Flags combined by bitwise OR; the value 3 means generate on both create and edit.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns
{
	[Flags]
	public enum PropertyPatternDefaultValueGenerationOptions
	{
		None = 0,
		GenerateOnCreate = 1,
		GenerateOnEdit = 2
	}
}
