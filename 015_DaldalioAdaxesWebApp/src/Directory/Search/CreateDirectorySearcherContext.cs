/*
 * Narrows directory search criteria according to where a browse starts. When the base DN lies
 * inside the configuration root, a search rooted at or below the Reports or ReportOverviews
 * container is limited to enabled objects of the matching class that pass that class's permission
 * test, plus the containers leading to them. Other configuration locations get the common browsing
 * criteria with the container class name, and everything else gets them with no class list. The
 * per-class tests live in two adapters sharing one base class; a new adapter is created for each
 * call, so its lazily loaded allow list lasts only for that call.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.Search
{
	[ServiceRegistration(typeof(ICreateDirectorySearcherContext))]
	public class CreateDirectorySearcherContext : BaseCreateDirectorySearcherContext
	{
		public CreateDirectorySearcherContext(IEnumerable<IDirectorySearchScopeHandler> createSearcherHandlers,
			IDirectoryObjectProvider directoryObjectProvider, IManagedDomainsUtils managedDomainsUtils,
			ICriteriaUtils criteriaUtils, IConfigurationUtils configurationUtils,
			IHostAppOperationsSettings hostAppSettings)
			: base(createSearcherHandlers, directoryObjectProvider, managedDomainsUtils, criteriaUtils)
		{
			this.configurationUtils = configurationUtils;
			this.hostAppSettings = hostAppSettings;
		}

		/// <summary>
		/// A null or empty base DN skips the configuration checks. Each special container is
		/// matched both by equality and by IsDescendantOf, so a search rooted exactly at the
		/// Reports or ReportOverviews container takes the same branch as one rooted below it.
		/// </summary>
		public override Criteria ApplyAppSpecificRestrictions(Criteria criteria, string baseObjectDN)
		{
			if (!string.IsNullOrEmpty(baseObjectDN))
			{
				var configurationContainerDN = DirectoryObjectProvider.GetWellKnownObjectDN(WellKnownDirectoryObject
					.ConfigurationRoot);

				var configurationContainer = new DN(configurationContainerDN);
				var bo = new DN(baseObjectDN);
				if (bo.IsDescendantOf(configurationContainer))
				{
					var reportContainer =
						new DN(DirectoryObjectProvider.GetWellKnownObjectDN(WellKnownDirectoryObject.Reports));
					if (reportContainer.Equals(bo) || bo.IsDescendantOf(reportContainer))
					{
						return ApplyAppSpecificCriteriaForConfigObjects(criteria, bo,
							new ApplyReportCriteriaAdapter(hostAppSettings, DirectoryObjectProvider));
					}

					var overviewContainer =
						new DN(DirectoryObjectProvider.GetWellKnownObjectDN(WellKnownDirectoryObject.ReportOverviews));
					if (overviewContainer.Equals(bo) || bo.IsDescendantOf(overviewContainer))
					{
						return ApplyAppSpecificCriteriaForConfigObjects(criteria, bo,
							new ApplyReportOverviewCriteriaAdapter(hostAppSettings, DirectoryObjectProvider));
					}

					return configurationUtils.ApplyCommonBrowsingCriteria(criteria, ["container"]);
				}
			}

			return configurationUtils.ApplyCommonBrowsingCriteria(criteria, null);
		}

		/// <summary>
		/// Pre-runs a search for the enabled objects of the adapter's class below the base object,
		/// 500 per page, reading only objectGuid. It sorts their GUIDs into allowed and disallowed
		/// and turns that into a restriction ANDed onto the caller's criteria. Results without a
		/// GUID are ignored, and results without a DN count as disallowed. When nothing is found,
		/// or nothing is allowed, a void criteria is returned in place of the caller's criteria.
		/// </summary>
		private Criteria ApplyAppSpecificCriteriaForConfigObjects(Criteria criteria, DN baseObjectDN,
			ApplyConfigObjectCriteriaAdapter adapter)
		{
			var adType = adapter.ObjectType;
			var searchCriteria = new Criteria(SimpleCriteriaItem.CreateNotEqual("adm-Enabled", false), adType);
			var obj = DirectoryObjectProvider.GetObjectFast(new DNDirectoryObjectKey(baseObjectDN));
			var searcher = obj.FindChildObject(true);
			searcher.Criteria = searchCriteria;
			searcher.PageSize = 500;
			var objects = searcher.ExecuteAsSearchResults(["objectGuid"]);
			if (objects.Length == 0)
			{
				return Criteria.CreateVoid();
			}

			var desiredGuids = new List<Guid>(objects.Length);
			var undesiredGuids = new List<Guid>(objects.Length);
			var parentContainerDns = new HashSet<string>(DN.StringComparer);
			foreach (AdmSearchResult so in objects)
			{
				Guid? o = so.GetObjectGuid();
				if (o.HasValue)
				{
					var parentDn = so.GetObjectDN();
					if (parentDn == null)
					{
						undesiredGuids.Add(o.Value);
					}
					else if (!adapter.IsObjectAllowed(o.Value))
					{
						undesiredGuids.Add(o.Value);
					}
					else
					{
						desiredGuids.Add(o.Value);
						AddParentContainerDNs(new DN(parentDn), baseObjectDN, parentContainerDns);
					}
				}
			}

			if (desiredGuids.Count == 0)
			{
				return Criteria.CreateVoid();
			}

			var environmentRestriction = new Criteria();
			var reportRestriction = new CompoundCriteriaItem
			{
				LogicalOperator = LogicalOperator.And,
				Items =
				{
					SimpleCriteriaItem.CreateNotEqual("adm-Enabled", false)
				}
			};

			// Picks the shorter filter. With 3 allowed and 10 disallowed GUIDs it lists the 3 with
			// OR; with 10 allowed and 2 disallowed it excludes the 2 with an AND of not-equal
			// tests. Equal counts take the OR list, and if every found object is allowed, only the
			// enabled test remains.
			if (desiredGuids.Count <= undesiredGuids.Count)
			{
				reportRestriction.Add(SimpleCriteriaItem.CombineWithOr("objectGuid", desiredGuids));
			}
			else
			{
				if (undesiredGuids.Count != 0)
				{
					var sci = new SimpleCriteriaItem
					{
						Property = "objectGuid",
						Operator = "ne",
						ValueLogicalOperator = LogicalOperator.And
					};

					sci.AddValues(undesiredGuids);
					reportRestriction.Add(sci);
				}
			}

			environmentRestriction.AddType(adType, reportRestriction);
			// Containers on the path from the base to each allowed object are added under their
			// own class, so the search also matches the intermediate containers that hold allowed
			// objects.
			if (parentContainerDns.Count > 0)
			{
				environmentRestriction.AddType("container",
					SimpleCriteriaItem.CombineWithOr("distinguishedName", parentContainerDns));
			}

			return environmentRestriction.MergeWith(criteria, LogicalOperator.And);
		}

		/// <summary>
		/// Records the DN of each ancestor of objectDN, from its parent up to and including baseDN.
		/// For a base of 3 RDNs and an object of 5, the loop runs twice, adding the 4-RDN parent
		/// and then the 3-RDN base itself. An object outside the base adds nothing.
		/// </summary>
		private static void AddParentContainerDNs(DN objectDN, DN baseDN, HashSet<string> containerDNs)
		{
			if (!objectDN.IsDescendantOf(baseDN))
			{
				return;
			}

			var depth = baseDN.Rdns.Count;
			var fullDepth = objectDN.Rdns.Count;
			var ancestorDN = objectDN;
			for (var i = 0; i < fullDepth - depth; i++)
			{
				ancestorDN = ancestorDN.Parent;
				// Once an ancestor is already in the set, every DN above it up to the base was
				// added along with it, so the walk stops early.
				if (!containerDNs.Add(ancestorDN.ToString()))
				{
					return;
				}
			}
		}

		private readonly IConfigurationUtils configurationUtils;
		private readonly IHostAppOperationsSettings hostAppSettings;

		/// <summary>
		/// Supplies the object class to search for and a per-GUID permission test for one kind of
		/// configuration object.
		/// </summary>
		private abstract class ApplyConfigObjectCriteriaAdapter
		{
			protected ApplyConfigObjectCriteriaAdapter(IHostAppOperationsSettings hostAppSettings,
				IDirectoryObjectProvider objectProvider)
			{
				HostAppOperationsSettings = hostAppSettings;
				ObjectProvider = objectProvider;
			}

			protected IHostAppOperationsSettings HostAppOperationsSettings { get; }
			protected IDirectoryObjectProvider ObjectProvider { get; }
			public abstract string ObjectType { get; }
			public abstract bool IsObjectAllowed(Guid objectGuid);
		}

		private class ApplyReportCriteriaAdapter(
			IHostAppOperationsSettings hostAppSettings,
			IDirectoryObjectProvider objectProvider) : ApplyConfigObjectCriteriaAdapter(hostAppSettings, objectProvider)
		{
			private HashSet<Guid> allowedIds;
			public override string ObjectType => "adm-Report";

			/// <summary>
			/// A GUID must pass the host reports browse check and also appear in the allowed report
			/// IDs from the service settings object. That list is loaded on first use and reused
			/// for later GUIDs.
			/// </summary>
			public override bool IsObjectAllowed(Guid objectGuid)
			{
				if (!HostAppOperationsSettings.ReportsSettings.IsReportBrowseAllowed(objectGuid))
				{
					return false;
				}

				if (allowedIds == null)
				{
					var getAllowedReportsRoles = ObjectProvider
						.GetWellKnownObject(WellKnownDirectoryObject.ServiceSettings).As<IAllowedReportOps>();

					allowedIds = getAllowedReportsRoles.GetAllowedReportIds();
				}

				return allowedIds.Contains(objectGuid);
			}
		}

		private class ApplyReportOverviewCriteriaAdapter(
			IHostAppOperationsSettings hostAppSettings,
			IDirectoryObjectProvider objectProvider) : ApplyConfigObjectCriteriaAdapter(hostAppSettings, objectProvider)
		{
			private HashSet<Guid> allowedIds;
			public override string ObjectType => "adm-ReportOverview";

			/// <summary>
			/// Same two-step test as for reports, but against the overview check and the allowed
			/// overview IDs.
			/// </summary>
			public override bool IsObjectAllowed(Guid objectGuid)
			{
				if (!HostAppOperationsSettings.ReportsSettings.IsOverviewAllowed(objectGuid))
				{
					return false;
				}

				if (allowedIds == null)
				{
					var getAllowedReportsRoles = ObjectProvider
						.GetWellKnownObject(WellKnownDirectoryObject.ServiceSettings).As<IAllowedReportOps>();

					allowedIds = getAllowedReportsRoles.GetAllowedOverviewIds();
				}

				return allowedIds.Contains(objectGuid);
			}
		}
	}
}
