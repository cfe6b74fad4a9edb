using Autofac;
using MediatR;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using AsyncJobRunner = Daldalio.Adaxes.Web.Core.Utils.AsyncJobRunner;
using IAsyncJobRunner = Daldalio.Adaxes.Web.Core.Utils.IAsyncJobRunner;

namespace Daldalio.Adaxes.Web.Core.Http;

/// <summary>
/// Autofac module for the core assembly, added by BuildApp before the caller's modules: the
/// attribute-registered services and request handlers of this assembly, and the mediator that
/// controllers send their requests through.
/// </summary>
public class CoreModule : Module
{
	protected override void Load(ContainerBuilder builder)
	{
		base.Load(builder);

		builder.RegisterServicesViaAttributes(ThisAssembly);

		// Handlers are resolved from the scope the mediator was resolved in, so a request's
		// handlers share that request's services.
		builder.Register(ctx => new Mediator(new AutofacServiceProvider(ctx.Resolve<ILifetimeScope>())))
			.As<IMediator>()
			.InstancePerLifetimeScope();

		builder.RegisterType<AsyncJobRunner>().As<IAsyncJobRunner>().SingleInstance();
		builder.RegisterInstance(CurrentDateTime.Instance).As<ICurrentDateTime>();
	}
}
