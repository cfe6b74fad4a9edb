using System;

using Daldalio.Adaxes.Adsi;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	/// <summary>
	/// Identifies a report scope.
	/// </summary>
	[
	ComVisible(true),
	Guid("FAE527AD-0767-4ECF-B699-0F6A8A899A06"),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReportScope
	{
		/// <summary>
		/// Gets or sets report scope id. Don't use.
		/// </summary>
		string ID { get;set; }

		/// <summary>
		/// Gets report scope type.
		/// </summary>
		ADM_REPORTSCOPETYPE_ENUM Type { get; }

		/// <summary>
		/// Gets or sets report scope title.
		/// </summary>
		string Title { get; set; }

		/// <summary>
		/// Gets or sets report scope list item text.
		/// </summary>
		string ListItemText { get; set; }

		/// <summary>
		/// Gets or sets a specific base object of report scope. Active if UseSpecificBaseObject is set to true.
		/// </summary>
		IAdmObjectReference SpecificBaseObject { get;set; }

		/// <summary>
		/// Gets or sets UseSpecificBaseObject flag. Active if BaseObjects is empty.
		/// </summary>
		bool UseSpecificBaseObject { get;set; }

		/// <summary>
		/// Gets or sets predefined base objects.
		/// </summary>
		IAdmReportPredefinedObject[] PredefinedBaseObjects { get;set; }

		/// <summary>
		/// Gets or sets AllowSelectingBaseObject flag.
		/// </summary>
		bool AllowSelectingBaseObject { get;set; }

		/// <summary>
		/// Gets or sets select object dialog parameters.
		/// </summary>
		IAdmSelectObjectParameters ParametersForBaseObjectSelection { get;set; }

		/// <summary>
		/// Gets include options for subordinates.
		/// </summary>
		IAdmReportScopeIncludeOptions IncludeOptions { get;}

		/// <summary>
		/// Gets or sets UseByDefault flag.
		/// </summary>
		/// <remarks>
		/// If this is a report for generation and report is opened as a default startup page,
		/// then this flag allows to choose in which case to use this scope:
		///		true  - the scope is used as a startup one in this case
		///		false - the scope is used upon user's request
		/// </remarks>
		bool UseByDefault { get;set; }

		/// <summary>
		/// Gets report scope base objects.
		/// </summary>
		IAdmReportPredefinedObject[] BaseObjects { get;set; }

		/// <summary>
		/// Create report scope predefined base object.
		/// </summary>
		IAdmReportPredefinedObject CreateBaseObject();

		/// <summary>
		/// Creates report scopes with values replaced by their values.
		/// </summary>
		IAdmReportScope ResolveValueReferences(IAdmReportArguments argumentsArg, out string[] warningsArg);

		/// <summary>
		/// Creates a copy of reporting scope settings with variables or macro
		/// expressions in value mappings replaced by their values.
		/// </summary>
		IAdmSelectObjectParameters ResolveValueReferencesInObjectSelectionParameters(IAdmSelectObjectParameters parametersArg, IAdmReportArguments argumentsArg, out string[] warningsArg);
	}
}
