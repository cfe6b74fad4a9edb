/*
 * Declares a search-based report generator with conditions, an option to include deleted objects,
 * and criteria that can be read, replaced or resolved against report arguments.
 */
using System;

using Daldalio.Adaxes.Adsi;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Criteria;
using Daldalio.Adaxes.Interop.Adsi.Search;
namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	[
	ComVisible(true),
	Guid("A6A0C88F-8E6B-45A9-8739-A525830D8A5E"),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReportGeneratorSearch : IAdmReportGenerator
	{
		IAdmReportConditions Conditions { get; }
		bool IncludeDeletedObjects { get; set; }
		/// <summary>
		/// GetCriteria pairs with SetCriteria, and ResolveValueReferencesInCriteria takes criteria
		/// plus arguments and returns resolved criteria, with warnings passed back through the out
		/// array.
		/// </summary>
		IAdmCriteria GetCriteria();

		void SetCriteria(IAdmCriteria criteriaArg);

		/// <summary>
		/// Replaces values of variables and macros in search settings (generator search).
		/// </summary>
		IAdmCriteria ResolveValueReferencesInCriteria(IAdmReportArguments argumentsArg, IAdmCriteria criteriaArg, out string[] warningsArg);
	}
}
