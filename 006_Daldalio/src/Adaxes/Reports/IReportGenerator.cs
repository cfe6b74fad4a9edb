/*
 * Generates report list items from the given report arguments.
 */
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Reports;

namespace Daldalio.Adaxes.Reports;

internal interface IReportGenerator
{
	IAdmListItems Generate(IAdmReportArguments argumentsArg);
}
