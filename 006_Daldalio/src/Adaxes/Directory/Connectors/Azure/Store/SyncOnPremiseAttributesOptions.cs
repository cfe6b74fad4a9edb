/*
 * Public bit flags for syncing on-premises attributes; None leaves every option off.
 */
using System;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store;

[Flags]
public enum SyncOnPremiseAttributesOptions
{
	None = 0,

	SyncGroupMembership = 1 << 0
}
