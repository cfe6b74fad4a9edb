/*
 * Builds report arguments for a report ID from an XML element.
 */
using System.Xml.Linq;
using Daldalio.Adaxes.Interop.Adsi.Reports;

namespace Daldalio.Adaxes.Management.WebInterface;

internal interface IReportArgumentsBuilder
{
	IAdmReportArguments CreateReportArguments(string reportId, XElement reportArgumentsElement);
}
