/*
 * Report delivery setting that can copy itself through Clone.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports.Schedule;

namespace Daldalio.Adaxes.Reports.Schedule;

public interface IReportDelivery : IAdmReportDelivery
{
	IAdmReportDelivery Clone();
}
