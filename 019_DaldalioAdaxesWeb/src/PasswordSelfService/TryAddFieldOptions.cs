/*
 * Bit flags for adding a field; AddIfOnlyFieldIsRequired and AddIfOnlyPropertyIsEmpty can be
 * combined with |, and None sets neither.
 */
using System;

namespace Daldalio.Adaxes.Web.PasswordSelfService
{
	[Flags]
	public enum TryAddFieldOptions
	{
		None = 0x0,
		AddIfOnlyFieldIsRequired = 0x1,
		AddIfOnlyPropertyIsEmpty = 0x2,
	}
}
