/*
 * Builds one searcher per inner scope of an aggregate scope through the context, passing no object
 * name and this builder's session and options. The searchers are merged with
 * CreateAggregatedSearcher, which tracks duplicates when the scope asks for it.
 */
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
	[ServiceRegistration]
	public class AggregateScopeDirectorySearcherBuilder
		: ScopeDirectorySearcherBuilder<AggregateScopeDto>
	{
		public AggregateScopeDirectorySearcherBuilder(AggregateScopeDto scope, ICreateDirectorySearcherContext context)
			: base(scope, context)
		{
		}

		protected override bool ReturnDesiredObjectsFirst => false;

		protected override IDirectorySearcher BuildSearcherCore()
		{
			var buildSearchers = new List<IDirectorySearcher>(Scope.InnerScopes.Length);

			foreach (var innerScope in Scope.InnerScopes)
			{
				try
				{
					var newSearcher = Context.CreateSearcher(innerScope, null, Session, Options);
					buildSearchers.Add(newSearcher);
				}
				catch (DirectoryObjectNotFoundException)
				{
					// A missing base object drops only that inner scope when the flag allows it;
					// otherwise the exception propagates and no searcher is built.
					if (Scope.IgnoreBaseObjectNotFoundException)
						continue;

					throw;
				}
			}

			return CreateAggregatedSearcher(buildSearchers, Scope.TrackDuplicates);
		}
	}
}
