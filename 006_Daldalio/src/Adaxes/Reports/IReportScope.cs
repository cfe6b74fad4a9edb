/*
 * Report scope that builds a directory searcher from report arguments, optionally pipelined.
 */
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Reports;

namespace Daldalio.Adaxes.Reports;

internal interface IReportScope : IAdmReportScope
{
	DirectorySearcher CreateSearcher(IAdmReportArguments arguments, bool pipelined);
}
