/*
 * Supplies building blocks for built-in report definitions: a flags enum of mailbox kinds, a
 * factory for a script-generated text column that shows an approval request's state, and a
 * PowerShell array literal of configuration object class names. The column factory fills localized
 * state labels into a PowerShell script template before handing the finished column back to the
 * caller.
 */
using System;
using System.Globalization;

using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Backend
{
#pragma warning disable PS0005
#pragma warning disable PS0002
#pragma warning disable PS0002
	/// <summary>
	/// The base class for all built-in reports creators.
	/// </summary>
    internal abstract partial class BuiltinReportCreator : BuiltinConfigObjectCreator
	{
		/// <summary>
		/// Each member is a single bit, so combined values such as UserSharedLinked (0x1 | 0x2 |
		/// 0x4 = 0x7) can be or-ed together and tested bit by bit.
		/// </summary>
		[Flags]
		private enum MailboxTypes
		{
			User = 0x1,
			Shared = 0x2,
			Linked = 0x4,
			Room = 0x8,
			Equipment = 0x10,
			Folder = 0x20,
			All = User | Shared | Linked | Equipment | Folder,
			UserLinked = User | Linked,
			UserSharedLinked = User | Shared | Linked,
			UserSharedLinkedFolder = User | Shared | Linked | Folder
		}

		/// <summary>
		/// Provides customized column values for built-in reports.
		/// </summary>
		private static partial class Columns
		{
			public static IAdmReportCustomColumn RequestState(IAdmReportConfiguration config)
            {
				IAdmReportCustomColumn column = config.Columns.CreateCustomColumn();
				column.ValueGenerationType = ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_SCRIPT;
				column.DisplayName = ReportStrings.ColumnRequestState;
				column.Type = ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_TEXT;
				// Single braces are format placeholders here, so braces meant for PowerShell are
				// doubled; {0} to {3} take the pending, approved, denied and cancelled labels in
				// argument order. If reading the request throws, the catch leaves the cell empty.
				column.Script = String.Format(CultureInfo.InvariantCulture, @"$request = $Context.GetDirectoryObject()
try
{{
    switch($request.ApprovalState) {{
        ADM_APPROVALSTATE_PENDING {{
            $Context.Value = ""{0}""
            break
        }}
        ADM_APPROVALSTATE_APPROVED {{
            $Context.Value = ""{1}""
            break
        }}
        ADM_APPROVALSTATE_DENIED {{
            $Context.Value = ""{2}""
            break
        }}
        ADM_APPROVALSTATE_CANCELED {{
            $Context.Value = ""{3}""
            break
        }}
    }}
}}
catch
{{
    # empty value
}}",
				 ReportStrings.RequestStatePending,
				 ReportStrings.RequestStateApproved,
				 ReportStrings.RequestStateDenied,
				 ReportStrings.RequestStateCancelled);
				 
				return column;
            }
		}

		/// <summary>
		/// Provides shared script blocks for built-in reports.
		/// </summary>
		private static class ScriptParts
		{
			/// <summary>
			/// A PowerShell array expression kept as raw text so report scripts can embed it where
			/// a list of configuration object classes is needed.
			/// </summary>
			public const string ConfigObjectTypesArray =
@"@(
    ""adm-ManagedDomain"", # Managed domains
    ""adm-BusinessRule"", # Business rules
    ""adm-CustomCommand"", # Custom commands
    ""adm-ScheduledTask"", # Scheduled tasks
    ""adm-Role"", # Security roles
    ""adm-PropertyPattern"", # Property patterns
    ""adm-BusinessUnit"", # Business units
    ""adm-Report"", # Reports
    ""adm-ReportOverview"", # Report overviews
    ""adm-PasswordSelfServicePolicy"", # Policies for password self-service 
    ""adm-O365Tenant"" # Microsoft 365 tenants
)";
		}
	}
#pragma warning restore PS0002
#pragma warning restore PS0005
}
