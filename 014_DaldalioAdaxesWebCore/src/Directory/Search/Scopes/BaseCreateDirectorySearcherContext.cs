/*
 * Base for the context that scope builders use to create searchers. CreateSearcher asks each
 * registered scope handler in order whether it can handle a scope, and the first that can returns
 * a builder. That builder gets the object name, session and options before Build. Derived contexts
 * supply ApplyAppSpecificRestrictions, and the context also exposes the directory object provider,
 * the domain and criteria helpers, and a cached backend rootDSE.
 */
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Utils;
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
	using Criteria = Daldalio.Adaxes.Directory.Criteria.Criteria;
	public abstract class BaseCreateDirectorySearcherContext : ICreateDirectorySearcherContext
	{
		private readonly IEnumerable<IDirectorySearchScopeHandler> createSearcherHandlers;
		private readonly IDirectoryObjectProvider directoryObjectProvider;
		private readonly IManagedDomainsUtils managedDomainsUtils;
		private readonly ICriteriaUtils criteriaUtils;

		private IDirectoryObject backendRootDse;

		protected BaseCreateDirectorySearcherContext(IEnumerable<IDirectorySearchScopeHandler> createSearcherHandlers,
			IDirectoryObjectProvider directoryObjectProvider, IManagedDomainsUtils managedDomainsUtils,
			ICriteriaUtils criteriaUtils)
		{
			this.createSearcherHandlers = createSearcherHandlers;
			this.directoryObjectProvider = directoryObjectProvider;
			this.managedDomainsUtils = managedDomainsUtils;
			this.directoryObjectProvider = directoryObjectProvider;
			this.criteriaUtils = criteriaUtils;
		}

		/// <summary>
		/// Fetched from the provider on first read and reused by later reads on this context.
		/// </summary>
		public IDirectoryObject BackendRootDse
		{
			get
			{
				if (this.backendRootDse is null)
					this.backendRootDse = this.directoryObjectProvider.GetWellKnownObject(WellKnownDirectoryObject.BackendRootDse);
				return this.backendRootDse;
			}
		}

		public IDirectoryObjectProvider DirectoryObjectProvider => this.directoryObjectProvider;

		public IManagedDomainsUtils ManagedDomainsUtils => this.managedDomainsUtils;

		public ICriteriaUtils CriteriaUtils => this.criteriaUtils;

		/// <summary>
		/// Implemented by derived contexts to add their own restrictions to a criteria for a given
		/// base object DN.
		/// </summary>
		public abstract Criteria ApplyAppSpecificRestrictions(Criteria criteria, string baseObjectDN);

		public IDirectorySearcher CreateSearcher(DirectorySearchScopeDto scope, string objectName,
			IDirectorySearchSession session, CreateSearcherOptions options)
		{
			if (scope is null)
				throw new ArgumentNullException(nameof(scope));

			// Handler order decides which builder wins when several handlers accept the same
			// scope, and NotSupportedException is thrown when none does. Aggregate builders call
			// back into this method for each inner scope.
			foreach (var createSearcherHandler in this.createSearcherHandlers)
			{
				if (!createSearcherHandler.CanHandler(scope))
					continue;

				var searcherBuilder = createSearcherHandler.CreateSearcherBuilder(scope, this);
				searcherBuilder
					.SetObjectName(objectName)
					.SetSession(session)
					.SetOptions(options);

				return searcherBuilder.Build();
			}

			throw new NotSupportedException();
		}
	}
}
