/*
 * Maps DNs to object GUIDs, nullable on lookup, and accepts notices of DN changes.
 */
using System;

namespace Daldalio.Adaxes.Directory.Connectors;

internal interface IDirectoryObjectDNRecover
{
	Guid? GetObjectIdForDN(string dn);

	void NotifyDNChanged(string originalDN, string newDN);
}
