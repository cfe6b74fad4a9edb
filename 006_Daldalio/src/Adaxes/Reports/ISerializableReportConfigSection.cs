/*
 * A report config section that serializes to, and deserializes from, a report object.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Reports;

internal interface ISerializableReportConfigSection
{
	AdditionalSerializationModifications Serialize(IAdmObject reportArg);

	void Deserialize(IAdmObject reportArg);
}
