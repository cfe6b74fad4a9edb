/*
 * Pipelined view of the reports root container, plus the pipeline operation that wraps report
 * generation. Document settings go through the same helper as the plain container, but the helper
 * receives the pipelined object. Pinned reports and document creation are taken from the
 * non-pipelined object, and pinned reports are rewrapped as pipelined. It also decides which
 * reports and overviews the client may generate. Administrators get everything. For other clients,
 * a report category that denies the GenerateReport right overrides every grant, and the
 * all-reports generation right admits any ID that is not denied. GenerateReportOperation turns a
 * start or finish stage into a GenerateReportAction command and keeps the command's result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Reports
{
	#region AdmReportsRootContainerPipelined

	[System.Runtime.InteropServices.ComVisible(true)]
	public class AdmReportsRootContainerPipelined : AdmContainerPipelined,
		IAdmReportDocumentGeneralSettings,
		IAdmPinnedReportsOps,
		IAdmAllowedReportOps,
		IAdmReportDocumentFactory,
		IAdmReportsTrackChangesOps
	{
		public AdmReportsRootContainerPipelined(AdmReportsRootContainer nonPipelinedObject)
			: base(nonPipelinedObject)
		{ }

		#region IAdmReportDocumentGeneralSettings

		/// <summary>
		/// The settings helper is given this pipelined object rather than the non-pipelined one.
		/// </summary>
		public bool IsHeaderImageEnabled
		{
			get
			{
				return AdmReportDocumentGeneralSettingsHelper.IsHeaderImageEnabled(this);
			}
			set
			{
				AdmReportDocumentGeneralSettingsHelper.EnableHeaderImage(this, value);
			}
		}

		public byte[] HeaderImage
		{
			get
			{
				return AdmReportDocumentGeneralSettingsHelper.GetHeaderImage(this);
			}
			set
			{
				AdmReportDocumentGeneralSettingsHelper.SetHeaderImage(this, value);
			}
		}

		public byte[] DefaultHeaderImage
		{
			get { return AdmReportDocumentGeneralSettingsHelper.GetDefaultHeaderImage(); }
		}

		public ADM_DOCUMENTIMAGEALIGNMENT_ENUM HeaderImageAlignment
		{
			get
			{
				return AdmReportDocumentGeneralSettingsHelper.GetHeaderImageAlignment(this);
			}
			set
			{
				AdmReportDocumentGeneralSettingsHelper.SetHeaderImageAlignment(this, value);
			}
		}

		public string FontName
		{
			get
			{
				return AdmReportDocumentGeneralSettingsHelper.GetFontName(this);
			}
			set
			{
				AdmReportDocumentGeneralSettingsHelper.SetFontName(this, value);
			}
		}

		public int TitleColor
		{
			get
			{
				return AdmReportDocumentGeneralSettingsHelper.GetTitleColor(this);
			}
			set
			{
				AdmReportDocumentGeneralSettingsHelper.SetTitleColor(this, value);
			}
		}

		public string FooterText
		{
			get
			{
				return AdmReportDocumentGeneralSettingsHelper.GetFooterText(this);
			}
			set
			{
				AdmReportDocumentGeneralSettingsHelper.SetFooterText(this, value);
			}
		}

		#endregion

		#region IAdmPinnedReportsOps members

		public IAdmPinnedReport[] GetPinnedReports()
		{
			// The list comes from the non-pipelined container. Each report in it is then replaced
			// in place by its pipelined wrapper, so callers get reports whose calls go through the
			// pipeline.
			IAdmPinnedReport[] pinnedReports = ((IAdmPinnedReportsOps)AsNonPipelined()).GetPinnedReports();

			// A null array is returned as is. Null entries and entries without a report are left
			// unchanged.
			if (pinnedReports != null)
			{
				foreach (IAdmPinnedReport pinned in pinnedReports)
				{
					if (pinned != null && pinned.Report != null)
					{
						pinned.Report = AdsiHelper.GetPipelined<IAdmReport>(pinned.Report, true);
					}
				}
			}

			return pinnedReports;
		}

		#endregion

		#region IAdmAllowedReportOps members

		/// <summary>
		/// Returns the IDs of every report the client may generate, each in braced GUID form.
		/// Administrators skip all category checks. Other clients are checked against the access
		/// info of every report category.
		/// </summary>
		public string[] GetAllowedReportIDs()
		{
			// Search results that lack adm-ObjectID are skipped, so they can never appear in the
			// returned list.
			List<Guid> reportIds = ExtractObjectIDs(ReportQueries.FindReports(true, new[] { "adm-ObjectID" }));

			//Client is administrator - returns all report ids
			if (AdmConfigurationSetAdmistratorManager.IsAdministrator(ObjectInfo.ClientContext.AccessToken))
			{
				return ConvertGuidsToStrings(reportIds);
			}

			List<ReportCategoryAccessInfo> reportCategoriesAccessInfo = GetAllReportCategoriesAccessInfo();

			HashSet<Guid> allowedReportIds = new HashSet<Guid>();
			HashSet<Guid> deniedReportIds = new HashSet<Guid>();

			//Grabs all allowed and denied report ids:
			foreach (ReportCategoryAccessInfo reportCategoryAccessInfo in reportCategoriesAccessInfo)
			{
				// Within one category the deny check runs first, so a category that both denies
				// and grants the right counts as denying.
				if (reportCategoryAccessInfo.AccessInfo.ExtendedRightsInfo.IsObjectRightDenied(ExtendedRights.GenerateReport))
				{
					deniedReportIds.UnionWith(reportCategoryAccessInfo.GetReportIDs());
				}
				else if (reportCategoryAccessInfo.AccessInfo.ExtendedRightsInfo.IsObjectRightGranted(ExtendedRights.GenerateReport))
				{
					allowedReportIds.UnionWith(reportCategoryAccessInfo.GetReportIDs());
				}
			}

			//Checks if report can be generated and allowed and has not been denied:
			List<string> allowedReports = new List<string>();
			// This is evaluated once before the loop, because it depends only on the client's
			// token and not on the report.
			bool canGenerateAllKindsOfReports = GenerateReportActionChecker.IsAllReportGenerationAllowed(ObjectInfo.ClientContext.AccessToken);
			foreach (Guid reportID in reportIds)
			{
				// Since | binds tighter than &&, this reads !denied && (allowed | canGenerateAll).
				// A report in a denying category is dropped even when canGenerateAll is true. A
				// report in no category is kept only when canGenerateAll is true.
				if (!deniedReportIds.Contains(reportID) && allowedReportIds.Contains(reportID) | canGenerateAllKindsOfReports)
				{
					// The "B" format writes the GUID in braces, the same form that
					// ConvertGuidsToStrings produces for administrators.
					allowedReports.Add(reportID.ToString("B", CultureInfo.InvariantCulture));
				}
			}

			return allowedReports.ToArray();
		}

		/// <summary>
		/// Decides for a single report, checking only the categories that report belongs to. It
		/// throws on a null report and returns true for administrators.
		/// </summary>
		public bool IsReportGenerationAllowed(IAdmReport reportArg)
		{
			if (reportArg == null)
			{
				throw new ArgumentNullException("reportArg");
			}

			//Client is administrator - returns true
			if (AdmConfigurationSetAdmistratorManager.IsAdministrator(ObjectInfo.ClientContext.AccessToken))
			{
				return true;
			}

			IAdmReport reportPipelined = AdsiHelper.GetPipelined<IAdmReport>(reportArg, false);
			// The report's categories are read through its pipelined form, cast to
			// IAdmReportCategoryQueries.
			List<ReportCategoryAccessInfo> reportCategoriesAccessInfo = GetReportCategoriesAccessInfo(((IAdmReportCategoryQueries)reportPipelined).Categories);

			bool? reportAllowed = null;
			foreach (ReportCategoryAccessInfo reportCategoryAccessInfo in reportCategoriesAccessInfo)
			{
				// A denial ends the loop, but a grant does not, so a later category can still
				// deny. For example, grant then deny gives false, and deny then grant also gives
				// false.
				if (reportCategoryAccessInfo.AccessInfo.ExtendedRightsInfo.IsObjectRightDenied(ExtendedRights.GenerateReport))
				{
					reportAllowed = false;
					break; //Permission is explicitly denied - can stop iterating
				}
				if (reportCategoryAccessInfo.AccessInfo.ExtendedRightsInfo.IsObjectRightGranted(ExtendedRights.GenerateReport))
				{
					reportAllowed = true;
				}
			}

			//At least one category explicitly allows or denies generation
			if (reportAllowed.HasValue)
			{
				return reportAllowed.Value;
			}

			//Otherwise checks whether generation of all kinds of reports is allowed
			return GenerateReportActionChecker.IsAllReportGenerationAllowed(ObjectInfo.ClientContext.AccessToken);
		}

        /// <summary>
        /// Works like GetAllowedReportIDs but for overviews. Category access is judged by the same
        /// GenerateReport right, and the same all-reports right applies.
        /// </summary>
        public string[] GetAllowedOverviewIDs()
        {
            List<Guid> overviewIds = ExtractObjectIDs(ReportQueries.FindOverviews(true, new[] { "adm-ObjectID" }));

            //Client is administrator - returns all overview ids
            if (AdmConfigurationSetAdmistratorManager.IsAdministrator(ObjectInfo.ClientContext.AccessToken))
            {
                return ConvertGuidsToStrings(overviewIds);
            }

            List<ReportCategoryAccessInfo> reportCategoriesAccessInfo = GetAllReportCategoriesAccessInfo();

            HashSet<Guid> allowedOverviewIds = new HashSet<Guid>();
            HashSet<Guid> deniedOverviewIds = new HashSet<Guid>();

            //Grabs all allowed and denied overview ids:
            foreach (ReportCategoryAccessInfo reportCategoryAccessInfo in reportCategoriesAccessInfo)
            {
                if (reportCategoryAccessInfo.AccessInfo.ExtendedRightsInfo.IsObjectRightDenied(ExtendedRights.GenerateReport))
                {
                    deniedOverviewIds.UnionWith(reportCategoryAccessInfo.GetOverviewIDs());
                }
                else if (reportCategoryAccessInfo.AccessInfo.ExtendedRightsInfo.IsObjectRightGranted(ExtendedRights.GenerateReport))
                {
                    allowedOverviewIds.UnionWith(reportCategoryAccessInfo.GetOverviewIDs());
                }
            }

            //Checks if overview can be generated and allowed and has not been denied:
            List<string> allowedOverviews = new List<string>();
            bool canGenerateAllKindsOfReports = GenerateReportActionChecker.IsAllReportGenerationAllowed(ObjectInfo.ClientContext.AccessToken);
            foreach (Guid overviewID in overviewIds)
            {
                // As with reports, a denial always wins, and otherwise a grant or the all-reports
                // right admits the overview.
                if (!deniedOverviewIds.Contains(overviewID) && allowedOverviewIds.Contains(overviewID) | canGenerateAllKindsOfReports)
                {
                    allowedOverviews.Add(overviewID.ToString("B", CultureInfo.InvariantCulture));
                }
            }

            return allowedOverviews.ToArray();
        }
		#endregion

		#region IAdmReportDocumentFactory members

		public IAdmReportDocument CreateDocument(ADM_REPORTDOCUMENTTYPE_ENUM documentTypeArg, IAdmReport reportArg)
		{
			// Delegates to the non-pipelined container, so the document is built by the same
			// static factory.
			return ((IAdmReportDocumentFactory)NonPipelinedObject).CreateDocument(documentTypeArg, reportArg);
		}
		#endregion

		#region IAdmReportsTrackChangesOps members

		public IAdmDirectoryChangesTracker GetReportChangesTracker()
		{
			// A new tracker is created on every call, for the backend path of the "Reports"
			// container. The overview tracker below does the same for "ReportOverviews".
			return new AdmDirectoryChangesTracker(BackendInfo.GetContainerPath("Reports"));
		}

		public IAdmDirectoryChangesTracker GetReportOverviewChangesTracker()
		{
			return new AdmDirectoryChangesTracker(BackendInfo.GetContainerPath("ReportOverviews"));
		}

		#endregion

		#region Auxiliary methods

		/// <summary>
		/// Reads the binary adm-ObjectID of each search result as a GUID and keeps the search
		/// order. The result may be shorter than the input, because results lacking the property
		/// are skipped.
		/// </summary>
		private static List<Guid> ExtractObjectIDs(AdmSearchResult[] searchResults)
		{
			List<Guid> objectIds = new List<Guid>(searchResults.Length);
			foreach (AdmSearchResult searchResult in searchResults)
			{
				if (searchResult.Properties.Contains("adm-ObjectID"))
				{
					Guid reportObjectID = new Guid((byte[])((AdmSearchResultProperty)searchResult.Properties["adm-ObjectID"]).Value);
					objectIds.Add(reportObjectID);
				}
			}
			return objectIds;
		}

		/// <summary>
		/// Formats each GUID in braces with the invariant culture and keeps the input order.
		/// </summary>
		private static string[] ConvertGuidsToStrings(List<Guid> guids)
		{
			string[] reportIds = new string[guids.Count];
			for (int i = 0; i < guids.Count; i++)
			{
				reportIds[i] = guids[i].ToString("B", CultureInfo.InvariantCulture);
			}
			return reportIds;
		}

		/// <summary>
		/// Finds every report category, binds each result to its category object, and then gathers
		/// access info for all of them in one call.
		/// </summary>
		private List<ReportCategoryAccessInfo> GetAllReportCategoriesAccessInfo()
		{
			AdmSearchResult[] categoriesBack = ReportQueries.FindCategories(new[] { "objectGuid", "objectClass" });
			IAdmReportCategory[] reportCategories = new IAdmReportCategory[categoriesBack.Length];
			for (int j = 0; j < categoriesBack.Length; j++)
			{
				reportCategories[j] = (IAdmReportCategory)AdmObjectBinder.BindToObject(categoriesBack[j], null, false);
			}
			return GetReportCategoriesAccessInfo(reportCategories);
		}

		/// <summary>
		/// Access info is fetched in one batch for the client's token and matched back to each
		/// category by its DN. Categories with no entry in the dictionary are left out of the list
		/// rather than treated as granted or denied.
		/// </summary>
		private List<ReportCategoryAccessInfo> GetReportCategoriesAccessInfo(IAdmReportCategory[] reportCategories)
		{
			IDictionary<DN, ObjectAccessInfo> accessInfoByObjectDn = GenerateReportActionChecker.GetAccessInfoForReportCategories(reportCategories, ObjectInfo.ClientContext.AccessToken);
			List<ReportCategoryAccessInfo> result = new List<ReportCategoryAccessInfo>(reportCategories.Length);
			foreach (IAdmReportCategory reportCategory in reportCategories)
			{
				ObjectAccessInfo accessInfo;
				if (accessInfoByObjectDn.TryGetValue((((IAdmObject)reportCategory).ObjectInfo).DN, out accessInfo))
				{
					result.Add(new ReportCategoryAccessInfo(reportCategory, accessInfo));
				}
			}
			return result;
		}

		#region ReportCategoryAccessInfo class
		/// <summary>
		/// Pairs a report category with the client's access info for it, and reads the report or
		/// overview IDs assigned to that category.
		/// </summary>
		private class ReportCategoryAccessInfo
		{
			private readonly IAdmReportCategory reportCategory;
			private readonly ObjectAccessInfo accessInfo;

			public ReportCategoryAccessInfo(IAdmReportCategory reportCategory, ObjectAccessInfo accessInfo)
			{
				this.reportCategory = reportCategory;
				this.accessInfo = accessInfo;
			}

			public ObjectAccessInfo AccessInfo
			{
				get { return accessInfo; }
			}

			public Guid[] GetReportIDs()
			{
				return ConvertStringsToGuids(reportCategory.GetAssignedObjectIDs(ADM_REPORTCATEGORYASSIGNEETYPE_ENUM.ADM_REPORTCATEGORYASSIGNEETYPE_REPORT));
			}
            public Guid[] GetOverviewIDs()
            {
                return ConvertStringsToGuids(reportCategory.GetAssignedObjectIDs(ADM_REPORTCATEGORYASSIGNEETYPE_ENUM.ADM_REPORTCATEGORYASSIGNEETYPE_OVERVIEW));

            }
			/// <summary>
			/// Each string must parse as a GUID, otherwise the Guid constructor throws and the
			/// caller's permission check fails with it.
			/// </summary>
			private static Guid[] ConvertStringsToGuids(string[] strings)
			{
				Guid[] guids = new Guid[strings.Length];
				for (int j = 0; j < strings.Length; j++)
				{
					guids[j] = new Guid(strings[j]);
				}
				return guids;
			}
		}

		#endregion
		#endregion
	}

	#endregion

	#region GenerateReportOperation

	/// <summary>
	/// Pipeline operation for one stage of report generation. The start stage carries the report
	/// arguments. The finish stage also carries the generation log and any exception. Instances are
	/// made only through the two static factory methods.
	/// </summary>
	internal sealed class GenerateReportOperation : PipelinedObjectOperation
	{
		private readonly ADM_GENERATEREPORTACTIONSTAGE_ENUM stage;
		private readonly IAdmReportArguments reportArguments;
		private readonly IAdmExecutionLogEntryCollection generationLog;
		private readonly Exception exception;

		/// <summary>
		/// Stays null until ProcessResult has run for this operation.
		/// </summary>
		private IAdmListItems result;

		/// <summary>
		/// The start stage requires report arguments, while the finish constructor does not check
		/// for null.
		/// </summary>
		private GenerateReportOperation(AdmObjectPipelined parentObject, IAdmReportArguments reportArguments)
			: base(parentObject)
		{
			if (reportArguments == null)
			{
				throw new ArgumentNullException("reportArguments");
			}
			this.reportArguments = reportArguments;
			stage = ADM_GENERATEREPORTACTIONSTAGE_ENUM.ADM_GENERATEREPORTACTIONSTAGE_START;
		}

		private GenerateReportOperation(AdmObjectPipelined parentObject, IAdmExecutionLogEntryCollection generationLog, Exception exception, IAdmReportArguments reportArguments)
			: base(parentObject)
		{
			this.generationLog = generationLog;
			this.exception = exception;
			stage = ADM_GENERATEREPORTACTIONSTAGE_ENUM.ADM_GENERATEREPORTACTIONSTAGE_FINISH;
			this.reportArguments = reportArguments;
		}

		public IAdmListItems Result
		{
			get { return result; }
		}

		public static GenerateReportOperation CreateStartGenerationOperation(AdmObjectPipelined parentObject, IAdmReportArguments reportArguments)
		{
			return new GenerateReportOperation(parentObject, reportArguments);
		}

		public static GenerateReportOperation CreateFinishGenerationOperation(AdmObjectPipelined parentObject, IAdmExecutionLogEntryCollection generationLog, Exception exception, IAdmReportArguments reportArguments)
		{
			return new GenerateReportOperation(parentObject, generationLog, exception, reportArguments);
		}

		protected override string BuildOperationNameWithoutCommand()
		{
			// The name is built from a command made with resolveValueRefs set to false.
			return BuildOperationName(CreateCommand(false));
		}

		protected override ICommand CreateCommand(bool resolveValueRefs)
		{
			// The stage, arguments, log and exception set in the constructor are copied into the
			// action. The log and exception are null for the start stage.
			GenerateReportAction generateReportAction = new GenerateReportAction(ParentObject.ObjectInfo.ClientContext, false)
			{
				Stage = stage,
				Arguments = reportArguments,
				Log = generationLog,
				Exception = exception
			};
			ClientContext clientContext = ParentObject.ObjectInfo.ClientContext;
			// The sender is InternalTrustee when the client's token is an internal trustee, and
			// Client otherwise. The command targets the non-pipelined object.
			return generateReportAction.ToCommand(
				ParentObject.NonPipelinedObject,
				clientContext.AccessToken.IsInternalTrustee
					? CommandSender.InternalTrustee
					: CommandSender.Client,
				clientContext);
		}

		protected override void ProcessResult(ICommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}
			// The command result is cast to list items. A result of another type makes the cast
			// throw.
			result = (IAdmListItems)command.Result;
		}
	}

	#endregion
}
