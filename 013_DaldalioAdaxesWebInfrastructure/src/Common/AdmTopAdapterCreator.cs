/*
 * Creates adapters of a requested type through the Autofac container, passing the ADSI object and
 * the adapter context as typed constructor parameters for that one resolve call.
 */
using Autofac;
using Autofac.Core;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;

namespace Daldalio.Adaxes.Web.Infrastructure.Common
{
    [ServiceRegistration(typeof(IAdmTopAdapterCreator))]
    public class AdmTopAdapterCreator : IAdmTopAdapterCreator
    {
        private readonly Autofac.IComponentContext componentContext;

        public AdmTopAdapterCreator(Autofac.IComponentContext componentContext)
        {
            if (componentContext is null)
                throw new ArgumentNullException(nameof(componentContext));

            this.componentContext = componentContext;
        }

        public T Create<T>(IAdmTop adsObject, AdmTopAdapterContext context)
        {
            try
            {
                return componentContext.Resolve<T>(new TypedParameter(typeof(IAdmTop), adsObject), new TypedParameter(typeof(AdmTopAdapterContext), context));
            }
            catch (DependencyResolutionException ex)
            {
                // The exception returned by GetReasonException is thrown in place of Autofac's
                // DependencyResolutionException, so callers do not see the container's wrapper.
                throw ex.GetReasonException();
            }
        }
    }
}
