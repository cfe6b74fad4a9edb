using System;

using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	/// <summary>
	/// Report generator that searches the directory with an LDAP filter.
	/// </summary>
	[
	ComVisible(true),
	Guid("06DDFC33-DFB7-4192-B27E-B892542E508A"),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReportGeneratorADSearch : IAdmReportGenerator
	{
		string LdapSearchFilter { get; set; }

		bool SearchInDeletedObjects { get; set; }

		/// <summary>
		/// Conditions applied to the objects found.
		/// </summary>
		IAdmReportIncludeObjectConditions IncludeConditions { get; set; }

		/// <summary>
		/// Resolves the value references in the LDAP filter.
		/// </summary>
		string ResolveValueReferencesInFilter(IAdmReportArguments argumentsArg, string filterArg, out string[] warningsArg);
	}
}
