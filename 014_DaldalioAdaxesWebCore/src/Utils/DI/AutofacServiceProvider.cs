/*
 * Adapts an Autofac lifetime scope to IServiceProvider; ResolveOptional returns null for
 * unregistered services instead of throwing, as IServiceProvider callers expect.
 */
using System;
using Autofac;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Utils.DI
{
	public class AutofacServiceProvider : IServiceProvider
	{
		private readonly ILifetimeScope lifeTimeScope;

		public AutofacServiceProvider(ILifetimeScope lifeTimeScope)
		{
			ExceptionHelper.ThrowIfNull(lifeTimeScope, nameof(lifeTimeScope));
			this.lifeTimeScope = lifeTimeScope;
		}
		
		public object GetService(Type serviceType)
		{
			return lifeTimeScope.ResolveOptional(serviceType);
		}
	}
}
