/*
 * Bit flags for Azure AD operation data; values combine with bitwise OR.
 */
using System;

namespace Daldalio.Adaxes.Directory.Connectors.Azure;

[Flags]
internal enum AzureADOperationDataOptions
{
	None = 0,

	AllowHiddenObjects = 1 << 0
}
