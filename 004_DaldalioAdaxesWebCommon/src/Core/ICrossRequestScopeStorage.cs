/*
 * Declares a store that issues a Guid for each Autofac ILifetimeScope added with a user principal;
 * later Get, Renew and Remove calls pass that Guid plus a principal or account info.
 */
using System;
using Autofac;
using Daldalio.Adaxes.Web.Common.AccessControl;

namespace Daldalio.Adaxes.Web.Common.Core
{
    /// <summary>
    /// Хранилище Autofac-скоупов. Перекрестные запросы исключаются.
    /// </summary>
    public interface ICrossRequestScopeStorage
    {
        Guid Add(ILifetimeScope scope, IUserPrincipal principal);
        ILifetimeScope Get(Guid id, IUserPrincipal principal);
        ILifetimeScope Get(Guid id, AuthenticatedUserAccountInfo accountInfo);
        void Renew(Guid id, IUserPrincipal principal);
        void Remove(Guid id, IUserPrincipal principal);
    }
}
