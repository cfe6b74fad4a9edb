using System;
using System.Linq;
using System.DirectoryServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Criteria;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Interop.Adsi.Reports.Schedule;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Utils;

using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	/// <summary>
	/// The object contains all reports that are allowed to generate by the current user.
	/// </summary>
	[
	ComVisible(true),
	Guid("A1AC0557-83CD-4330-A119-74D7E9F2F2BC"),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmAllowedReportOps
	{
		/// <summary>
		/// Returns an array of ids of allowed reports.
		/// This method never returns NULL reference.
		/// It returns an empty array if no reports are allowed to generate
		/// by the current user.
		/// </summary>
		string[] GetAllowedReportIDs(
				);

		/// <summary>
		/// Returns TRUE if current user is allowed to generate the report.
		/// Otherwise, returns FALSE.
		/// </summary>
		bool IsReportGenerationAllowed(
			IAdmReport reportArg
				);

		/// <summary>
		/// Returns an array of ids of allowed overviews.
		/// This method never returns NULL reference.
		/// It returns empty array if no overviews are allowed to generate
		/// by the current user.
		/// </summary>
		string[] GetAllowedOverviewIDs(
				);
	}

	/// <summary>
	/// Specifies stages for IAdmGenerateReportAction action.
	/// </summary>
	[
	ComVisible(true)
	]
	public enum ADM_GENERATEREPORTACTIONSTAGE_ENUM
	{
		/// <summary>
		/// Enum members have no explicit values, so START is 0 and FINISH is 1 over COM; inserting
		/// or reordering members changes the numbers that callers already use.
		/// </summary>
		ADM_GENERATEREPORTACTIONSTAGE_START,	//!< The action has not completed running the configured report, script or proxy yet
		ADM_GENERATEREPORTACTIONSTAGE_FINISH,	//!< The action has written a result
		ADM_GENERATEREPORTACTIONSTAGE_CONFIGURATION = 2
	}

	/// <summary>
	/// Defines report category assignee types. Can be combined using bitwise OR.
	/// </summary>
	[
	ComVisible(true),
	Flags
	]
	public enum ADM_REPORTCATEGORYASSIGNEETYPE_ENUM
	{
		/// <summary>
		/// These are bit flags, so a caller can pass REPORT | OVERVIEW (value 3) to cover both
		/// assignee kinds in one call.
		/// </summary>
		ADM_REPORTCATEGORYASSIGNEETYPE_REPORT = (1 << 0),	//!< Reports
		ADM_REPORTCATEGORYASSIGNEETYPE_OVERVIEW	= (1 << 1)	//!< Overviews
	}

	/// <summary>
	/// Defines report chart item value calculator types.
	/// </summary>
	[
	ComVisible(true)
	]
	public enum ADM_REPORTCHARTITEMCALCULATORTYPE_ENUM
	{
		/// <summary>
		/// UNDEFINED takes the implicit value 0, so a calculator whose type is never set reads as
		/// undefined rather than as a real calculation.
		/// </summary>
		ADM_REPORTCHARTITEMCALCULATORTYPE_UNDEFINED,	//!< Undefined
		ADM_REPORTCHARTITEMCALCULATORTYPE_TOTALCOUNT,	//!< Total count
		ADM_REPORTCHARTITEMCALCULATORTYPE_SPECFICVALUECOUNT,	//!< Count of specific values
		ADM_REPORTCHARTITEMCALCULATORTYPE_SUM,		//!< Sum
		ADM_REPORTCHARTITEMCALCULATORTYPE_EMPTYCOUNT,	//!< Count of objects with empty column value
		ADM_REPORTCHARTITEMCALCULATORTYPE_NONEMPTYCOUNT,	//!< Count of objects with non-empty column value
		ADM_REPORTCHARTITEMCALCULATORTYPE_UNIQUECOUNT,	//!< Count of unique values
		ADM_REPORTCHARTITEMCALCULATORTYPE_NONUNIQUECOUNT,	//!< Count of objects with non-unique column value
		/// <summary>
		/// RANGE is the calculator kind that pairs with MinValue and MaxValue on the value
		/// calculator; the other kinds do not take bounds.
		/// </summary>
		ADM_REPORTCHARTITEMCALCULATORTYPE_RANGE		//!< Range of values
	}

	/// <summary>
	/// Defines report chart types.
	/// </summary>
	[
	ComVisible(true)
	]
	public enum ADM_REPORTCHARTTYPE_ENUM
	{
		/// <summary>
		/// UNDEFINED is 0, the default for a chart type that was never assigned; the later members
		/// keep their positional values, so new types belong at the end.
		/// </summary>
		ADM_REPORTCHARTTYPE_UNDEFINED,	//!< Undefined
		ADM_REPORTCHARTTYPE_BAR,	//!< Bar chart
		ADM_REPORTCHARTTYPE_PIE,	//!< Pie chart
		ADM_REPORTCHARTTYPE_TOTALCOUNT, //!< Total count
		ADM_REPORTCHARTTYPE_TOPRECORDS	//!< Top n records
	}

	/// <summary>
	/// Defines custom report column generation types.
	/// </summary>
	[
	ComVisible(true)
	]
	public enum ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_ENUM
	{
		/// <summary>
		/// NONE yields an empty string as the column value, so neither Template nor Script is used.
		/// </summary>
		ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_NONE,	//!< Nothing (empty string)
		ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_TEMPLATE,	//!< Template
		ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_SCRIPT	//!< Script
	}

	/// <summary>
	/// Defines report custom column types.
	/// </summary>
	[
	ComVisible(true)
	]
	public enum ADM_REPORTCUSTOMCOLUMNTYPE_ENUM
	{
		/// <summary>
		/// Special type for data which type is unknown at compile time, e.g. for the value
		/// returned from the Column function with unknown column name. It is also used to
		/// indicate that the data can be of any type, so that, for example, text will be
		/// rendered in a "universal" way. Though not recommended, it can be used to assign
		/// a column to the column list control.
		/// </summary>
		ADM_REPORTCUSTOMCOLUMNTYPE_UNKNOWN,
		/// <summary>
		/// Member order fixes the numeric values seen over COM, with TEXT as 1 right after UNKNOWN
		/// as 0; new types belong after URL.
		/// </summary>
		ADM_REPORTCUSTOMCOLUMNTYPE_TEXT,		//!< Text
		ADM_REPORTCUSTOMCOLUMNTYPE_NUMBER,		//!< Number
		ADM_REPORTCUSTOMCOLUMNTYPE_DATETIME,		//!< Date and time
		ADM_REPORTCUSTOMCOLUMNTYPE_TIMESTAMP,		//!< Timestamp
		ADM_REPORTCUSTOMCOLUMNTYPE_BOOL,		//!< Boolean
		ADM_REPORTCUSTOMCOLUMNTYPE_ADOBJECT,		//!< Object (AD objects, metabase items, etc.)
		ADM_REPORTCUSTOMCOLUMNTYPE_URL,
		ADM_REPORTCUSTOMCOLUMNTYPE_EXPRESSION,	//!< Expression (after URL, as new types go)
		ADM_REPORTCUSTOMCOLUMNTYPE_OCTETSTRING = 9,
		ADM_REPORTCUSTOMCOLUMNTYPE_IA5STRING = 10
	}

	/// <summary>
	/// Defines document action types.
	/// </summary>
	[
	ComVisible(true)
	]
	public enum ADM_REPORTDOCUMENTACTIONTYPE_ENUM
	{
		/// <summary>
		/// CREATE is 0 and DELIVER is 1; DELIVER both generates the document and delivers it, so it
		/// goes through the action's Delivery settings.
		/// </summary>
		ADM_REPORTDOCUMENTACTIONTYPE_CREATE,			//!< Create
		ADM_REPORTDOCUMENTACTIONTYPE_DELIVER			//!< Generate and deliver
	}

	/// <summary>
	/// Defines report generator proxy components.
	/// </summary>
	[
	ComVisible(true),
	Flags
	]
	public enum ADM_REPORTGENERATORPROXYCOMPONENT_ENUM
	{
		/// <summary>
		/// NONE is 0 so that an empty combination means no tabs; each other member is one bit, for
		/// example SCOPE | COLUMNS gives 5.
		/// </summary>
		ADM_REPORTGENERATORPROXYCOMPONENT_NONE = 0,		//!< Nothing
		ADM_REPORTGENERATORPROXYCOMPONENT_SCOPE = (1 << 0),	//!< 'Scopes' tab
		ADM_REPORTGENERATORPROXYCOMPONENT_PARAMETERS = (1 << 1),	//!< 'Parameters' tab
		ADM_REPORTGENERATORPROXYCOMPONENT_COLUMNS = (1 << 2),	//!< 'Columns' tab
		ADM_REPORTGENERATORPROXYCOMPONENT_CHART = (1 << 3),	//!< 'Chart' tab
		ADM_REPORTGENERATORPROXYCOMPONENT_MISC = (1 << 4),	//!< 'Misc' tab
		ADM_REPORTGENERATORPROXYCOMPONENT_RELATEDREPORTS = (1 << 5),
		ADM_REPORTGENERATORPROXYCOMPONENT_ID = (1 << 6)	//!< The proxy keeps its own ID; without it the proxy only links to its base report
	}

	/// <summary>
	/// Defines report generator types.
	/// </summary>
	[
	ComVisible(true)
	]
	public enum ADM_REPORTGENERATORTYPE_ENUM
	{
		/// <summary>
		/// The non-undefined members match the generator interfaces for search, script and proxy
		/// that extend IAdmReportGenerator.
		/// </summary>
		ADM_REPORTGENERATORTYPE_UNDEFINED,	//!< Undefined
		ADM_REPORTGENERATORTYPE_SEARCH,		//!< Search
		ADM_REPORTGENERATORTYPE_SCRIPT,		//!< Script
		ADM_REPORTGENERATORTYPE_PROXY		//!< Proxy
	}

	/// <summary>
	/// Defines scope types.
	/// </summary>
	[
	ComVisible(true)
	]
	public enum ADM_REPORTSCOPETYPE_ENUM
	{
		/// <summary>
		/// NONE and INHERITED are 0 and 1; every later member's numeric value depends on its
		/// position in this list.
		/// </summary>
		ADM_REPORTSCOPETYPE_NONE,			//!< None
		ADM_REPORTSCOPETYPE_INHERITED,		//!< Inherited scope
		ADM_REPORTSCOPETYPE_LOCATION,		//!< Location scope
		ADM_REPORTSCOPETYPE_SPECIFICOBJECTS,	//!< Specific objects scope
		ADM_REPORTSCOPETYPE_MANAGEDOBJECTS,	//!< Managed objects scope
		ADM_REPORTSCOPETYPE_SUBORDINATES,	//!< Subordinates scope
		ADM_REPORTSCOPETYPE_GROUPMEMBERS,		//!< Members of [a] group scope
		ADM_REPORTSCOPETYPE_BUSINESSUNITMEMBERS,	//!< Members of unit scope
		ADM_REPORTSCOPETYPE_STATIC = 8,
		ADM_REPORTSCOPETYPE_CUSTOM = 9
	}
}
