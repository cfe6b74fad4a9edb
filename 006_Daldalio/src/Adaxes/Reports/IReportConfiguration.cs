/*
 * Loads and saves report configuration on a report object, and links related reports.
 */
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Reports;

internal interface IReportConfiguration
{
	void Load(IAdmObject reportArg);

	void Save(IAdmObject reportArg);

	void SetRelatedReportIDs(string[] reportIDs);
}
