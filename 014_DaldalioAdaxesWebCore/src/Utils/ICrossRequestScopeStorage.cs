/*
 * Stores Autofac lifetime scopes under Guid keys per principal: Add returns the key, and Get,
 * Renew and Remove take it with the principal; IdleTimeout is a TimeSpan.
 */
using System;
using System.Security.Principal;

using Autofac;

using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Core.Utils
{
	public interface ICrossRequestScopeStorage
	{
		TimeSpan IdleTimeout { get; }

		Guid Add(ILifetimeScope scope, IUserPrincipal principal);

		ILifetimeScope Get(Guid id, IUserPrincipal principal);

		ILifetimeScope Get(Guid id, AuthenticatedUserAccountInfo accountInfo);

		void Renew(Guid id, IUserPrincipal principal);

		void Remove(Guid id, IUserPrincipal principal);
	}
}
