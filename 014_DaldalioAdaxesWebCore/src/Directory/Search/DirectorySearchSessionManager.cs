/*
 * Creates, finds, renews and deletes directory search sessions kept in cross-request scopes, each
 * stored together with the calling principal. CreateSession resolves a new DirectorySearchSession
 * inside a new scope and registers the scope to get its id. It then sets Id and IdleInterval once
 * and awaits Initialize before returning. The other methods pass the id and the current principal
 * straight to the scope storage.
 */
using Autofac;
using Microsoft.Extensions.DependencyInjection;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using System.Security.Principal;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Core.Directory.Search
{
	[ServiceRegistration(typeof(IDirectorySearchSessionManager))]
	public class DirectorySearchSessionManager : IDirectorySearchSessionManager
	{
		private readonly ICrossRequestScopeFactory scopeFactory;
		private readonly ICrossRequestScopeStorage scopeStorage;
		private readonly HttpRequestState requestState;

		public DirectorySearchSessionManager(ICrossRequestScopeFactory scopeFactory,
			ICrossRequestScopeStorage scopeStorage, HttpRequestState requestState)
		{
			this.scopeFactory = scopeFactory;
			this.scopeStorage = scopeStorage;
			this.requestState = requestState;
		}

		public async Task<IDirectorySearchSession> CreateSession(CreateDirectorySearchSessionRootDto[] roots)
		{
			// The session is resolved as the scope's initial instance and read back below through
			// CrossRequestDataHolder.
			var scope = await this.scopeFactory.CreateCrossRequestScope(this.requestState,
				only => Task.FromResult(only.Resolve<DirectorySearchSession>()));

			var id = this.scopeStorage.Add(scope, this.requestState.Principal);

			var res = scope.Resolve<CrossRequestDataHolder<DirectorySearchSession>>().Instance;

			res.Id = id;
			res.IdleInterval = this.scopeStorage.IdleTimeout;
			// Initialize comes last because it runs directory searches; the scope is already
			// stored at this point, and nothing here removes it if Initialize throws.
			await res.Initialize(roots);

			return res;
		}

		public IDirectorySearchSession GetSession(Guid id)
		{
			var holder = this.scopeStorage.Get(id, this.requestState.Principal);
			return holder.Resolve<CrossRequestDataHolder<DirectorySearchSession>>().Instance;
		}

		public void Renew(Guid id)
		{
			this.scopeStorage.Renew(id, this.requestState.Principal);
		}

		public void Delete(Guid id)
		{
			this.scopeStorage.Remove(id, this.requestState.Principal);
		}
	}
}
