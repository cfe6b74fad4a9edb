/*
 * Builds the built-in report overview objects in the configuration store, each laying out reports
 * in a main section, a sidebar and a related-reports list. GetBuiltinReportOverviewCreators maps
 * each overview GUID to a nested creator. InitializeBuiltinObject binds the ReportOverviews
 * container and, if no object with that GUID exists, calls the nested class's CreateBuiltinObject
 * override. That override queues items through AddMainReport, AddSidebarReport and
 * AddRelatedReport, which resolve report GUIDs through BindToReport and silently drop any report
 * that cannot be found. It then calls CreateReportOverview, which reads the three per-instance
 * lists, commits the object and files it into a category, so every Add call must come before that
 * final call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Reports;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Reports.Overviews;
using Daldalio.Adaxes.Reports;

namespace Daldalio.Adaxes.Backend
{
	/// <summary>
	/// Base for the seven nested creators, each of which overrides CreateBuiltinObject and Name.
	/// The instance lists below collect items between the Add calls and CreateReportOverview, so
	/// each creator instance carries its own layout state.
	/// </summary>
	internal abstract class BuiltinReportOverviewCreator : BuiltinConfigObjectCreator
	{
		/// <summary>
		/// Creates the overview only when it is absent and reports creation failures through the
		/// system log instead of throwing. The container bind sits outside the try block, so a
		/// failure to bind the ReportOverviews container propagates to the caller rather than being
		/// logged.
		/// </summary>
		public override void InitializeBuiltinObject(Guid configObjectGuid)
		{
			// Get the container under which Builtin object should be created:
			IADsContainer parentContainer = (IADsContainer)AdmObjectBinder.BindToObject(
				BackendInfo.GetContainerPath("ReportOverviews"), null);

			// Everything from the existence check through object creation and category assignment
			// runs inside this block, so an error at any of those steps ends up in the same log
			// call.
			try
			{
				// The lookup is keyed by the overview GUID under the ReportOverviews container, so
				// an overview that already exists is left untouched, including any edits made to
				// it. Name becomes the relative name of the new object, and null is passed as the
				// object to restore, so the overrides here never get one.
				if (!IsBuiltinObjExist("ReportOverviews", configObjectGuid))
					CreateBuiltinObject(parentContainer, configObjectGuid, Name, null);
			}
			catch (Exception e)
			{
				// Any exception, including a COM error from SetInfo or from category assignment,
				// is caught here and logged with this creator's Name, so it does not leave this
				// method.
				LogCreateBuiltinObjectError(e, Utils.SystemLog.LogMessagesService.ErrorCreateReportOverview, Name);
			}
		}

		/// <summary>
		/// Returns a new dictionary with fresh creator instances on each call, seven entries, one
		/// per built-in overview GUID. Because the creators keep their queued items in instance
		/// fields, a caller that runs a creator once per dictionary starts each run with empty
		/// lists.
		/// </summary>
		public static Dictionary<Guid, BuiltinConfigObjectCreator> GetBuiltinReportOverviewCreators()
		{
			// Keys are the well-known overview GUIDs that InitializeBuiltinObject receives as
			// configObjectGuid and that end up in adm-ObjectID and adm-BuiltinObjectGuid of the
			// created object.
			return new Dictionary<Guid, BuiltinConfigObjectCreator>
			{
				{ WellKnownBuiltinConfigObjects.ReportOverviewGuidUsers, new CreatorUsers() },
				{ WellKnownBuiltinConfigObjects.ReportOverviewGuidGroups, new CreatorGroups() },
				{ WellKnownBuiltinConfigObjects.ReportOverviewGuidComputers, new CreatorComputers() },
				{ WellKnownBuiltinConfigObjects.ReportOverviewGuidOUs, new CreatorOUs() },
				{ WellKnownBuiltinConfigObjects.ReportOverviewGuidExchange, new CreatorExchange() },
				{ WellKnownBuiltinConfigObjects.ReportOverviewGuidRiskAnalysis, new CreatorRiskAnalysis() },
				{ WellKnownBuiltinConfigObjects.ReportOverviewGuidCleanup, new CreatorCleanup() },
			};
		}

		/// <summary>
		/// Items for the main area, kept in the order of the AddMainReport calls; that order is the
		/// order of the array assigned to MainReports.
		/// </summary>
		private readonly List<IAdmReportOverviewItem> mainSection = new List<IAdmReportOverviewItem>();
		/// <summary>
		/// Sidebar items in AddSidebarReport call order, written to SidebarReports.
		/// </summary>
		private readonly List<IAdmReportOverviewItem> sidebar = new List<IAdmReportOverviewItem>();
		/// <summary>
		/// Items added through AddRelatedReport, always of the total-count type with no title or
		/// arguments, written to the overview's RelatedReports property.
		/// </summary>
		private readonly List<IAdmReportOverviewItem> relatedReports = new List<IAdmReportOverviewItem>();

		/// <summary>
		/// Picks the category the new overview is filed into: true adds it to the Everyone
		/// category, false to the security-sensitive one. None of the nested creators shown
		/// override it, so all seven built-in overviews go to Everyone.
		/// </summary>
		protected virtual bool ForEveryone => true;

		/// <summary>
		/// Queues a main-section item. relatedReportIds are attached to this single item, unlike
		/// AddRelatedReport, which adds to the overview-wide related list.
		/// </summary>
		protected void AddMainReport(Guid reportId, ADM_REPORTOVERVIEWITEMTYPE_ENUM type, string customTitle = null,
			Guid[] relatedReportIds = null, IAdmReportArguments args = null)
		{
			AdmReportOverviewItem item = CreateItem(reportId, type, customTitle, relatedReportIds, args);
			// CreateItem returns null when the report cannot be resolved (empty GUID, search
			// error), and the item is then skipped without any error. An overview can therefore
			// end up with fewer items than the calls listed in its creator.
			if (item == null)
				return;
			mainSection.Add(item);
		}

		/// <summary>
		/// Same as AddMainReport but for the sidebar, with no per-item related reports.
		/// </summary>
		protected void AddSidebarReport(Guid reportId, ADM_REPORTOVERVIEWITEMTYPE_ENUM type, string customTitle = null,
			IAdmReportArguments args = null)
		{
			AdmReportOverviewItem item = CreateItem(reportId, type, customTitle, null, args);
			if (item == null)
				return;
			sidebar.Add(item);
		}

		/// <summary>
		/// The related list holds plain links, so the type is fixed to total count and no custom
		/// title or arguments are set.
		/// </summary>
		protected void AddRelatedReport(Guid reportId)
		{
			AdmReportOverviewItem item = CreateItem(reportId, ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT,
				null, null);
			if (item == null)
				return;
			relatedReports.Add(item);
		}

		/// <summary>
		/// Wraps a bound report and its display settings in an AdmReportOverviewItem. It returns
		/// null only when the main report itself cannot be bound; a missing related report never
		/// removes the item.
		/// </summary>
		private static AdmReportOverviewItem CreateItem(Guid reportId, ADM_REPORTOVERVIEWITEMTYPE_ENUM type,
			string customTitle = null, Guid[] relatedReportIds = null, IAdmReportArguments args = null)
		{
			// All later work depends on a resolved report object, so an unresolved GUID stops here
			// before any item is built.
			IAdmReport report = BindToReport(reportId);
			if (report == null)
				return null;

			AdmReportOverviewItem item = new AdmReportOverviewItem();
			item.Report = report;
			// A null customTitle is stored as is.
			item.CustomTitle = customTitle;
			item.Type = type;
			// args is null for every call except the guest-accounts item in CreatorRiskAnalysis.
			item.ReportArguments = args;

			// Each related GUID is bound on its own and unresolved ones are dropped. For example,
			// three IDs with one of them unresolvable give a two-element RelatedReports array. If
			// none resolve, RelatedReports is left unset rather than set to an empty array.
			if (relatedReportIds != null)
			{
				// This local list shadows the relatedReports field, so filling it does not touch
				// the overview-wide related list.
				List<IAdmReport> relatedReports = new List<IAdmReport>();

				foreach (Guid relatedId in relatedReportIds)
				{
					IAdmReport relatedReport = BindToReport(relatedId);

					if (relatedReport != null)
						relatedReports.Add(relatedReport);
				}

				if (relatedReports.Count > 0)
					item.RelatedReports = relatedReports.ToArray();
			}

			return item;
		}

		/// <summary>
		/// Creates, fills and commits the adm-ReportOverview object, then files it into a category.
		/// It is called last in each override, once the three lists hold every item that resolved.
		/// </summary>
		private IAdmReportOverview CreateReportOverview(IADsContainer container, string name, string description, Guid configObjectGuid)
		{
			// The object is created with the relative name CN= followed by the name, which comes
			// from Name through InitializeBuiltinObject.
			string cn = "CN=" + name;

			IAdmReportOverview reportOverview = (IAdmReportOverview)container.Create(
				"adm-ReportOverview", cn);

			reportOverview.Put("description", description);
			// The same 16-byte value, in Guid.ToByteArray layout, is stored both as the object ID
			// and as the built-in GUID.
			byte[] guidBytes = configObjectGuid.ToByteArray();
			reportOverview.Put("adm-ObjectID", guidBytes);
			reportOverview.Put("adm-BuiltinObjectGuid", guidBytes);

			// An empty section leaves its property unset instead of assigning a zero-length array.
			// This holds for each of the three lists.
			if (mainSection.Count > 0)
				reportOverview.MainReports = mainSection.ToArray();
			if (sidebar.Count > 0)
				reportOverview.SidebarReports = sidebar.ToArray();
			if (relatedReports.Count > 0)
				reportOverview.RelatedReports = relatedReports.ToArray();

			// SetInfo commits the new object with all properties set above. Category assignment
			// follows it and works from the object's ADsPath, so it runs only after the object has
			// been written.
			reportOverview.SetInfo();

			// If category assignment throws, the overview has already been committed, and the
			// exception reaches the catch in InitializeBuiltinObject.
			if (ForEveryone)
				AdmReportHelper.AddToEveryoneCategory(reportOverview.ADsPath);
			else
				AdmReportHelper.AddToSecuritySensitiveCategory(reportOverview.ADsPath);

			return reportOverview;
		}

		/// <summary>
		/// Resolves a report GUID to a bound report object, or returns null when the GUID is empty
		/// or the search throws a COMException. Other exception types are not caught here.
		/// </summary>
		private static IAdmReport BindToReport(Guid reportIdGuid)
		{
			// Guid.Empty is rejected before any search is run.
			if (reportIdGuid == Guid.Empty)
				return null;

			// The "N" format gives 32 hex digits without hyphens or braces, which is the form
			// passed to FindReportById.
			string reportId = reportIdGuid.ToString("N");
			AdmSearchResult res;
			try
			{
				// The second argument is passed as true.
				res = ReportQueries.FindReportById(reportId, true);
			}
			catch (COMException)
			{
				return null;
			}

			// The search result is bound directly and cast to IAdmReport.
			return (IAdmReport)AdmObjectBinder.BindToObject(res, null);
		}

		/// <summary>
		/// Users overview: up to nine main items (user accounts, expiration, logon, home folder,
		/// manager and owner reports), up to twelve sidebar items on recent changes and password
		/// settings, and up to ten related links.
		/// </summary>
		private class CreatorUsers : BuiltinReportOverviewCreator
		{
			protected override IAdmObject CreateBuiltinObject(IADsContainer container, Guid configObjectGuid,
				string name, IAdmObject objectToRestore)
			{
				// The first main item gets a custom title and two related reports. Later items
				// without a title pass null, so they keep their own display name as far as this
				// code is concerned.
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidUsers,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART,
							  ReportStrings.OverviewReportUserAccounts,
							  relatedReportIds: new[] {
								  WellKnownBuiltinConfigObjects.ReportGuidUsersMembershipInGroups,
								  WellKnownBuiltinConfigObjects.ReportGuidEnabledAndNotExpiredUsers
							  });
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidAccountExpiration,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART,
							  relatedReportIds: new[] {
								  WellKnownBuiltinConfigObjects.ReportGuidRecentlyExpiredUsers
							  });
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidLastLogon,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART,
							  relatedReportIds: new[] {
								  WellKnownBuiltinConfigObjects.ReportGuidInactiveUsers
							  });
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidLogonHours,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART);
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidLogonComputers,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART);
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidHomeFolders,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART,
							  relatedReportIds: new[] {
								  WellKnownBuiltinConfigObjects.ReportGuidNetworkHomeFolderSizes,
								  WellKnownBuiltinConfigObjects.ReportGuidNonExistingNetworkHomeFolders,
								  WellKnownBuiltinConfigObjects.ReportGuidUsersWithoutHomeFolders
							  });
				// This main item and most sidebar items use the total-count type, while items with
				// distributions use the chart type.
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidNotUniqueHomeFolders,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidManagers,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART,
							  relatedReportIds: new[] {
								  WellKnownBuiltinConfigObjects.ReportGuidUsersWithoutManager,
								  WellKnownBuiltinConfigObjects.ReportGuidSubordinatesOfUser
							  });
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidObjectOwners,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART,
							  relatedReportIds: new[] {
								  WellKnownBuiltinConfigObjects.ReportGuidManagedObjects,
								  WellKnownBuiltinConfigObjects.ReportGuidUnmanagedObjects,
								  WellKnownBuiltinConfigObjects.ReportGuidObjectsManagedByUser
							  });
				// The recently created and recently deleted sidebar items take shared short
				// titles, which the Groups, Computers and OUs overviews also use.
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidRecentlyCreatedUsers,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT,
								 ReportStrings.OverviewCreatedRecently);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidRecentlyDeletedUsers,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT,
								 ReportStrings.OverviewDeletedRecently);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidPasswordExpiration,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidLastPasswordChange,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidMustChangePasswordAtNextLogon,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidCannotChangeOwnPassword,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidPasswordPolicies,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidNoPasswordComplexity,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidReversiblePasswords,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidUserProfilePaths,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidUsersWithLogonScript,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidSmartCardLogonUsers,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				// These ten links go to the overview-wide related list through AddRelatedReport.
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidRemoteDesktopProfiles);
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidDialinSettings);
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidRemoteControlSettings);
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidGuestAccounts);
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidUsersNotProtectedFromDeletion);
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidUsersWithoutPhoto);
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidUsersWithEmptyProperties);
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidUsersWithNonEmptyProperties);
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidUsersWithDuplicateProperties);
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidUsersEnabledForSkypeForBusiness);
				// Runs only after all Add calls above, since CreateReportOverview reads the lists
				// they filled.
				return (IAdmObject)CreateReportOverview(container, name,
					ReportStrings.ReportOverviewDescriptionUsers, configObjectGuid);
			}

			/// <summary>
			/// Name serves both as the relative name of the created object and as the value in the
			/// creation-error log entry.
			/// </summary>
			protected override string Name => ReportStrings.ReportOverviewNameUsers;
		}

		/// <summary>
		/// Groups overview: up to six main items, three sidebar items and three related links.
		/// </summary>
		private class CreatorGroups : BuiltinReportOverviewCreator
		{
			protected override IAdmObject CreateBuiltinObject(IADsContainer container, Guid configObjectGuid,
				string name, IAdmObject objectToRestore)
			{
				// The main groups report carries three membership-related reports as per-item
				// related links.
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidGroups,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART,
							  ReportStrings.OverviewReportGroups,
							  relatedReportIds: new[] {
								  WellKnownBuiltinConfigObjects.ReportGuidMembershipInGroups,
								  WellKnownBuiltinConfigObjects.ReportGuidMembersOfGroups,
								  WellKnownBuiltinConfigObjects.ReportGuidGroupMembers
							  });
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidEmptyGroups,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART);
				// Rule-based and nested-security-group reports appear as counts rather than
				// charts.
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidRuleBasedGroups,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidDirectMemberCount,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART);
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidNestedSecurityGroups,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidGroupOwners,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART,
							  relatedReportIds: new[] {
								  WellKnownBuiltinConfigObjects.ReportGuidManagedGroups,
								  WellKnownBuiltinConfigObjects.ReportGuidUnmanagedGroups,
								  WellKnownBuiltinConfigObjects.ReportGuidMembersOfMyManagedGroups
							  });
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidRecentlyCreatedGroups,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT,
								 ReportStrings.OverviewCreatedRecently);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidRecentlyDeletedGroups,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT,
								 ReportStrings.OverviewDeletedRecently);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidGroupsWithoutDescription,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				// Each overview builds its own item objects, so reports that also appear in the
				// Risk Analysis overview are bound separately here.
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidGroupsNotProtectedFromDeletion);
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidSecurityGroupsNotProtectedFromDeletion);
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidRecentlyModifiedGroups);
				return (IAdmObject)CreateReportOverview(container, name,
					ReportStrings.ReportOverviewDescriptionGroups, configObjectGuid);
			}

			protected override string Name => ReportStrings.ReportOverviewNameGroups;
		}

		/// <summary>
		/// Computers overview: up to four main items, three sidebar items and four related links.
		/// </summary>
		private class CreatorComputers : BuiltinReportOverviewCreator
		{
			protected override IAdmObject CreateBuiltinObject(IADsContainer container, Guid configObjectGuid,
				string name, IAdmObject objectToRestore)
			{
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidAllComputers,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART,
							  ReportStrings.OverviewReportComputers,
							  relatedReportIds: new[] {
								  WellKnownBuiltinConfigObjects.ReportGuidComputersMembershipInGroups
							  });
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidComputerOperatingSystems,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART);
				// Never-logged-on computers is shown as a count, with inactive and active
				// computers as its related reports.
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidNeverLoggedComputers,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT,
							  relatedReportIds: new[] {
								  WellKnownBuiltinConfigObjects.ReportGuidInactiveComputers,
								  WellKnownBuiltinConfigObjects.ReportGuidActiveComputers
							  });
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidComputerOwners,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART,
							  relatedReportIds: new[] {
								  WellKnownBuiltinConfigObjects.ReportGuidManagedComputers,
								  WellKnownBuiltinConfigObjects.ReportGuidUnmanagedComputers
							  });
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidRecentlyCreatedComputers,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT,
								 ReportStrings.OverviewCreatedRecently);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidRecentlyDeletedComputers,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT,
								 ReportStrings.OverviewDeletedRecently);
				// This report is also used in the Risk Analysis sidebar.
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidComputersTrustedForDelegation,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidComputersNotProtectedFromDeletion);
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidEnabledComputers);
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidDisabledComputers);
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidComputersWithoutDescription);
				return (IAdmObject)CreateReportOverview(container, name,
					ReportStrings.ReportOverviewDescriptionComputers, configObjectGuid);
			}

			protected override string Name => ReportStrings.ReportOverviewNameComputers;
		}

		/// <summary>
		/// OUs overview: up to three main items, three sidebar items and three related links.
		/// </summary>
		private class CreatorOUs : BuiltinReportOverviewCreator
		{
			protected override IAdmObject CreateBuiltinObject(IADsContainer container, Guid configObjectGuid,
				string name, IAdmObject objectToRestore)
			{
				// The all-OUs item carries three per-item related reports about object types and
				// the objects contained in OUs.
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidAllOUs,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART,
							  ReportStrings.OverviewReportOUs,
							  relatedReportIds:
								  new[]
								  {WellKnownBuiltinConfigObjects.ReportGuidOUsWithObjectTypes, WellKnownBuiltinConfigObjects.ReportGuidObjectsInOUs, WellKnownBuiltinConfigObjects.ReportGuidObjectsInSelectedOU}
							 );
				// GPO-linked OUs appear as a count, with blocked inheritance as a related report.
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidGpoLinkedOUs,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT,
							  relatedReportIds: new[] {
								  WellKnownBuiltinConfigObjects.ReportGuidOUsWithBlockedGpoInheritance
							  });
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidOuOwners,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART,
							  relatedReportIds: new[] {
								  WellKnownBuiltinConfigObjects.ReportGuidManagedOUs,
								  WellKnownBuiltinConfigObjects.ReportGuidUnmanagedOUs
							  });
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidRecentlyCreatedOUs,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT,
								 ReportStrings.OverviewCreatedRecently);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidRecentlyDeletedOUs,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT,
								 ReportStrings.OverviewDeletedRecently);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidOUsWithoutDescription,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				// Empty OUs is only a related link here but is a main item in the Cleanup
				// overview.
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidOUsNotProtectedFromDeletion);
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidEmptyOUs);
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidRecentlyModifiedOUs);
				return (IAdmObject)CreateReportOverview(container, name,
					ReportStrings.ReportOverviewDescriptionOUs, configObjectGuid);
			}

			protected override string Name => ReportStrings.ReportOverviewNameOUs;
		}

		/// <summary>
		/// Exchange overview: up to five main items, a sidebar of up to ten mailbox setting
		/// reports, and up to six related links.
		/// </summary>
		private class CreatorExchange : BuiltinReportOverviewCreator
		{
			protected override IAdmObject CreateBuiltinObject(IADsContainer container, Guid configObjectGuid,
				string name, IAdmObject objectToRestore)
			{
				// The mailbox item links to users without a mailbox as a related report.
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidAllMailboxes,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART,
							  ReportStrings.OverviewReportMailboxes,
							  relatedReportIds: new[] {
								  WellKnownBuiltinConfigObjects.ReportGuidUsersWithoutMailbox
							  });
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidAllMailEnabledRecipients,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART);
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidMailEnabledGroups,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART,
							  relatedReportIds: new[] {
								  WellKnownBuiltinConfigObjects.ReportGuidMailEnabledGroupsWithModerators,
								  WellKnownBuiltinConfigObjects.ReportGuidMailEnabledGroupsWithoutModerators
							  });
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidRemoteMailboxes,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART);
				// The specific-senders item carries related reports for the other accept and
				// reject message settings.
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidAcceptMessagesFromSpecificSenders,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT,
							  relatedReportIds: new[] {
								  WellKnownBuiltinConfigObjects.ReportGuidAcceptMessagesFromEveryone,
								  WellKnownBuiltinConfigObjects.ReportGuidAcceptMessagesFromMyOrganization,
								  WellKnownBuiltinConfigObjects.ReportGuidRejectMessagesFromSpecificSenders
							  });
				// Sidebar items for customised mailbox settings are counts, while
				// feature-distribution items use charts.
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidMailboxesWithForwarding,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidEmailConnectivity,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidPhoneAndVoiceFeatures,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidCustomStorageQuotas,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidCustomDeletedItemRetention,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidLitigationHold,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidArchiving,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidCustomSendingMessageSize,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidCustomReceivingMessageSize,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidCustomMaximumRecipients,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				// The default-value counterparts of the sidebar's custom-setting reports are
				// listed as related links.
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidDefaultMaximumRecipients);
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidDefaultStorageQuotas);
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidDefaultDeletedItemRetention);
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidDefaultSendingMessageSize);
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidDefaultReceivingMessageSize);
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidHiddenFromAddressLists);
				return (IAdmObject)CreateReportOverview(container, name,
					ReportStrings.ReportOverviewDescriptionExchange, configObjectGuid);
			}

			protected override string Name => ReportStrings.ReportOverviewNameExchange;
		}

		/// <summary>
		/// Risk Analysis overview: up to six main items, three sidebar items and five related
		/// links. Its first item is the only one in this code that passes report arguments.
		/// </summary>
		private class CreatorRiskAnalysis : BuiltinReportOverviewCreator
		{
			protected override IAdmObject CreateBuiltinObject(IADsContainer container, Guid configObjectGuid,
				string name, IAdmObject objectToRestore)
			{
				// Arguments for the guest-accounts report, identified by its GUID in "B" format
				// (with braces and hyphens), unlike the "N" format used for lookup in
				// BindToReport.
				AdmReportArguments argsEnabledGuests =
					new AdmReportArguments(WellKnownBuiltinConfigObjects.ReportGuidGuestAccounts.ToString("B"), null);
				// Sets param-EnabledOnly to 1, which the custom title below presents as enabled
				// guests.
				argsEnabledGuests.SetParameterValue("param-EnabledOnly", 1);
				// A location-type scope with a single base object from CreateBaseObject is
				// attached to the arguments.
				AdmReportScope defaultScope =
					new AdmReportScope(ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_LOCATION);
				defaultScope.BaseObjects = new[] { defaultScope.CreateBaseObject() };
				argsEnabledGuests.Scope = defaultScope;

				// The same guest-accounts report appears in the Users related list without
				// arguments. Here it is a counted main item with the arguments and custom title
				// built above.
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidGuestAccounts,
					ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT,
					ReportStrings.OverviewReportEnabledGuests, args: argsEnabledGuests);
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidNoPasswordComplexity,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidReversiblePasswords,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidPasswordNeverExpires,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidNestedSecurityGroups,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				// Security groups not protected from deletion carries the user and group variants
				// as per-item related reports.
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidSecurityGroupsNotProtectedFromDeletion,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT,
							  relatedReportIds: new[] {
							  WellKnownBuiltinConfigObjects.ReportGuidUsersNotProtectedFromDeletion,
							  WellKnownBuiltinConfigObjects.ReportGuidGroupsNotProtectedFromDeletion
						  });
				// Locked users, delegation-trusted computers and domains without the recycle bin
				// appear as sidebar counts.
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidLockedUsers,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidComputersTrustedForDelegation,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidDomainsWithRecycleBinDisabled,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				// These five links go to the overview-wide related list.
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidNoPasswordRequired);
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidUsersChangedPasswordLongAgo);
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidExpiredPasswords);
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidUsersWithDuplicateProperties);
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidUnmanagedObjects);
				return (IAdmObject)CreateReportOverview(container, name,
					ReportStrings.ReportOverviewDescriptionRiskAnalysis, configObjectGuid);
			}

			protected override string Name => ReportStrings.ReportOverviewNameRiskAnalysis;
		}

		/// <summary>
		/// Cleanup overview: up to two main items, two sidebar items and one related link.
		/// </summary>
		private class CreatorCleanup : BuiltinReportOverviewCreator
		{
			protected override IAdmObject CreateBuiltinObject(IADsContainer container, Guid configObjectGuid,
				string name, IAdmObject objectToRestore)
			{
				// Empty groups is a chart here, and empty OUs is a count.
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidEmptyGroups,
						ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_CHART);
				AddMainReport(WellKnownBuiltinConfigObjects.ReportGuidEmptyOUs,
							  ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				// The inactive-users-allowed-to-log-in report is shown under the title string
				// ReportNameInactiveUsers.
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidInactiveUsersAllowedToLogIn,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT,
								 ReportStrings.ReportNameInactiveUsers);
				AddSidebarReport(WellKnownBuiltinConfigObjects.ReportGuidInactiveComputers,
								 ADM_REPORTOVERVIEWITEMTYPE_ENUM.ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT);
				// Never-logged-on users is the only related link in this overview.
				AddRelatedReport(WellKnownBuiltinConfigObjects.ReportGuidNeverLoggedUsers);
				return (IAdmObject)CreateReportOverview(container, name,
					ReportStrings.ReportOverviewDescriptionCleanup, configObjectGuid);
			}

			protected override string Name => ReportStrings.ReportOverviewNameCleanup;
		}
	}
}
