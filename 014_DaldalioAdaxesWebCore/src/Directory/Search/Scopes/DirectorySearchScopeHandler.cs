/*
 * Maps one kind of scope DTO to the builder that handles it. Each registration attribute closes
 * the generic handler for one DTO and builder pair, five pairs in all. A caller checks a scope
 * with CanHandler and then gets a new builder from CreateSearcherBuilder, which invokes the
 * factory passed to the constructor.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
    using System;

    using Directory.Search.Dto;

    using Utils.DI;
    using Utils;

    [ServiceRegistration(typeof(IDirectorySearchScopeHandler), ComponentCloseType = typeof(DirectorySearchScopeHandler<AggregateScopeDto, AggregateScopeDirectorySearcherBuilder>))]
    [ServiceRegistration(typeof(IDirectorySearchScopeHandler), ComponentCloseType = typeof(DirectorySearchScopeHandler<ChildObjectsScopeDto, ChildObjectsScopeSearcherBuilder>))]
    [ServiceRegistration(typeof(IDirectorySearchScopeHandler), ComponentCloseType = typeof(DirectorySearchScopeHandler<EverywhereScopeDto, EverywhereScopeSearcherBuilder>))]
    [ServiceRegistration(typeof(IDirectorySearchScopeHandler), ComponentCloseType = typeof(DirectorySearchScopeHandler<DeletedObjectsScopeDto, DeletedObjectsScopeSearcherBuilder>))]
    [ServiceRegistration(typeof(IDirectorySearchScopeHandler), ComponentCloseType = typeof(DirectorySearchScopeHandler<AdaxesConfiguration.Settings.Dto.ManagedAccountsScopeDto, AdaxesConfiguration.Settings.ManagedAccountsScopeDirectorySearcherBuilder>))]
	public class DirectorySearchScopeHandler<TScope, TSearcherBuilder> : IDirectorySearchScopeHandler
        where TScope : DirectorySearchScopeDto
        where TSearcherBuilder : IScopeDirectorySearcherBuilder
    {
        /// <summary>
        /// Factory that creates a new builder from a typed scope and a context on each
        /// CreateSearcherBuilder call.
        /// </summary>
        private readonly Func<TScope, ICreateDirectorySearcherContext, TSearcherBuilder> searcherBuilderCreator;

        public DirectorySearchScopeHandler(Func<TScope, ICreateDirectorySearcherContext, TSearcherBuilder> searcherBuilderCreator)
        {
            if (searcherBuilderCreator == null)
            {
                throw new ArgumentNullException(nameof(searcherBuilderCreator));
            }

            this.searcherBuilderCreator = searcherBuilderCreator;
        }

        public bool CanHandler(DirectorySearchScopeDto scope)
        {
            if (scope == null)
            {
                throw new ArgumentNullException(nameof(scope));
            }

            // The match is on the exact type, so a subclass of TScope is not accepted.
            return scope.GetType() == typeof(TScope);
        }

        public IScopeDirectorySearcherBuilder CreateSearcherBuilder(DirectorySearchScopeDto scope, ICreateDirectorySearcherContext context)
        {
            if (scope == null)
            {
                throw new ArgumentNullException(nameof(scope));
            }

            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            // This method does not check the type before the cast; a scope that CanHandler would
            // reject makes the cast throw InvalidCastException.
            return this.searcherBuilderCreator((TScope)scope, context);
        }
    }
}
