using System;

using Daldalio.Adaxes.Adsi;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	/// <summary>
	/// Identifies IAdmReportScopeIncludeOptions interface.
	/// </summary>
	[
	ComVisible(true),
	Guid("D7E9574A-117E-4B25-B9D5-6B69ABFED7D0"),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReportScopeIncludeOptions
	{
		/// <summary>
		/// Gets or sets ldap_scope ADSI option.
		/// </summary>
		ADS_SCOPEENUM Scope { get;set; }

		/// <summary>
		/// Gets or sets flag that indicates that it is allowed to change ldap_scope ADSI option.
		/// </summary>
		bool AllowChangeScope { get;set; }

		/// <summary>
		/// Gets or sets distinguished name of ldap_scope ADSI option if it is not allowed to change ldap_scope ADSI option.
		/// </summary>
		string ScopeTitle { get;set; }
	}
}
