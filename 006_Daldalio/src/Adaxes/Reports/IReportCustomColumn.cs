/*
 * Custom report column that computes values for given item IDs; a flag chooses whether errors
 * throw.
 */
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Reports;

namespace Daldalio.Adaxes.Reports;

internal interface IReportCustomColumn : IAdmReportCustomColumn
{
	object[] GenerateValues(int[] itemIDsArg, IAdmListItems itemsArg, IAdmReportArguments argumentsArg, bool throwExceptionArg);

	void NotifyLoadedOrSaved();
}
