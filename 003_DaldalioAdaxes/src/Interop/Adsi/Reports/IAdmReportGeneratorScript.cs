using System;

using Daldalio.Adaxes.Adsi;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	/// <summary>
	/// A generator that builds the report by running Script under the identity in RunAs.
	/// </summary>
	[
	ComVisible(true),
	Guid("1A3B10DE-DC3D-4531-A0EF-F629910BF3A3"),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReportGeneratorScript : IAdmReportGenerator
	{
		///<summary>
		///Gets or sets the script that generates the report.
		///</summary>
		string Script { get;set; }
		/// <summary>
		/// Get-only; adjust the returned object in place to change whom the script runs as.
		/// </summary>
		IAdmRunAs RunAs { get; }

		/// <summary>
		/// Replaces values of variables and macros in script fields (generator script).
		/// </summary>
		string ResolveValueReferencesInScript(IAdmReportArguments argumentsArg, string scriptArg, out string[] warningsArg);
	}
}
