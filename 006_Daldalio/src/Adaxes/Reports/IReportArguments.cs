/*
 * Report arguments whose report ID can be assigned after creation.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports;

namespace Daldalio.Adaxes.Reports;

public interface IReportArguments : IAdmReportArguments
{
	void SetReportId(string reportIdArg);
}
