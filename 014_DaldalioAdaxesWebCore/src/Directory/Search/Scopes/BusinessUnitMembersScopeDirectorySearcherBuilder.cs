/*
 * Builds a searcher for the members of a business unit. It first asks the configuration's business
 * unit queries for a ready member searcher and adds the app-specific criteria to it. When the
 * service throws ServiceNotSupportFeatureException, it falls back to fetching member GUIDs and
 * searching all domains from the backend rootDSE with a criteria built from those GUIDs.
 */
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
	using Criteria = Daldalio.Adaxes.Directory.Criteria.Criteria;
	[ServiceRegistration]
	public class BusinessUnitMembersScopeDirectorySearcherBuilder
		: ScopeDirectorySearcherBuilder<BusinessUnitMembersScopeDto>
	{
		private readonly IAdaxesConfigurationObjectProvider configObjectProvider;
		/// <summary>
		/// Member GUIDs cached on this builder after the first non-null answer, so later calls skip
		/// the query.
		/// </summary>
		private Guid[] businessUnitMemberGuids;

		public BusinessUnitMembersScopeDirectorySearcherBuilder(BusinessUnitMembersScopeDto scope, ICreateDirectorySearcherContext context,
			IAdaxesConfigurationObjectProvider configObjectProvider)
			: base(scope, context)
		{
			if (configObjectProvider is null)
				throw new ArgumentNullException(nameof(configObjectProvider));

			this.configObjectProvider = configObjectProvider;
		}

		protected override IDirectorySearcher BuildSearcherCore()
		{
			// it's too complicated with deep Business Unit aggregate scope
			// so preparing searcher with objects guids
			try
			{
				// ServiceNotSupportFeatureException thrown by any call in this block, including
				// ApplyAppSpecificCriteria, sends the build to the fallback below.
				var queries = this.configObjectProvider.GetBusinessUnitQueries();

				var bunitMemberSearcher = queries.FindBusinessMembers(Scope.BusinessUnit);

				bunitMemberSearcher.Criteria = ApplyAppSpecificCriteria(bunitMemberSearcher.Criteria, null);

				return bunitMemberSearcher;
			}
			catch (ServiceNotSupportFeatureException)
			{
			}

			Criteria criteria;
			var bunitMemberGuids = GetBusinessUnitMemberGuids();
			// With members, the criteria matches their GUIDs and gets the app-specific
			// restrictions; with none, CreateVoid is used and no restrictions are applied.
			if (bunitMemberGuids.Length != 0)
			{
				criteria = Criteria.Create(bunitMemberGuids, "*");
				criteria = ApplyAppSpecificCriteria(criteria, null);
			}
			else
				criteria = Criteria.CreateVoid();

			// The fallback search spans all domains through ICrossDomainSearch, and only the
			// criteria set next limits its results.
			var searcher = Context.DirectoryObjectProvider.GetWellKnownObject(WellKnownDirectoryObject.BackendRootDse)
				.As<ICrossDomainSearch>().FindInAllDomains();
			searcher.Criteria = criteria;
			return searcher;
		}

		private Guid[] GetBusinessUnitMemberGuids()
		{
			if (this.businessUnitMemberGuids is null)
			{
				var queries = this.configObjectProvider.GetBusinessUnitQueries();
				this.businessUnitMemberGuids = queries.GetBusinessUnitMemberGuids(Scope.BusinessUnit);
			}
			return this.businessUnitMemberGuids;
		}
	}
}
