using System;
using System.DirectoryServices;

using Daldalio.Adaxes.Adsi;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	/// <summary>
	/// A base object used for a scope; its settings may contain variables or macros that are
	/// resolved against the report arguments.
	/// </summary>
	[
	ComVisible(true),
	Guid("1C3E0A6B-DD5B-431E-BA1F-7AF94FB673BC"),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReportPredefinedObject : IAdmPredefinedObject
	{
		/// <summary>
		/// Creates a copy of this object with all variables or macro
		/// expressions in settings replaced by their values.
		/// </summary>
		IAdmReportPredefinedObject ResolveValueReferences(IAdmReportArguments argumentsArg, out string[] warningsArg);
	}
}
