/*
 * Context given after deserialization: holds the serialized value, gathers object references to
 * resolve, and builds report arguments.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Management.WebInterface;

internal interface IAfterDeserializationContext : IReportArgumentsBuilder
{
	string SerializedValue { get; }

	void AddAdmObjectReferencesToResolve(ICollection<AdmObjectReference> items);
	void AddAdmObjectReferencesToResolve(AdmObjectReference item);
}
