/*
 * Base for ADSI adapters; it holds the wrapped object and the shared context. The object is given
 * either directly or as a Lazy, which creates it on the first read of Adaptee. Each constructor
 * sets exactly one of the two adaptee fields, and the getter checks the lazy one first.
 */
using Daldalio.Adaxes.Web.Core.Common;
using System;

namespace Daldalio.Adaxes.Web.Infrastructure.Common
{
    public abstract class BaseAdsiAdapter<T> : IRawAdapteeProvider<T> where T : class
    {
        private readonly T adaptee;
        private readonly Lazy<T> adapteeLazy;
        private readonly AdsiAdapterContext context;

        protected BaseAdsiAdapter(T adaptee, AdsiAdapterContext context)
        {
            if (adaptee is null)
                throw new ArgumentNullException(nameof(adaptee));
            if (context is null)
                throw new ArgumentNullException(nameof(context));

            this.adaptee = adaptee;
            this.context = context;
        }

        protected BaseAdsiAdapter(Lazy<T> adaptee, AdsiAdapterContext context)
        {
            if (adaptee is null)
                throw new ArgumentNullException(nameof(adaptee));
            if (context is null)
                throw new ArgumentNullException(nameof(context));

            this.adapteeLazy = adaptee;
            this.context = context;
        }

        #region IRawAdapteeProvider

        T IRawAdapteeProvider<T>.Adaptee => Adaptee;

        #endregion

        protected T Adaptee
        {
            get
            {
                // A lazy adaptee is created on first access. A container resolution failure during
                // that creation is unwrapped to its inner exception when there is one, otherwise
                // rethrown as is.
                if (adapteeLazy != null)
                {
                    try
                    {
                        return adapteeLazy.Value;
                    }
                    catch (Autofac.Core.DependencyResolutionException depEx)
                    {
                        throw depEx.InnerException ?? depEx;
                    }
                }
                else
                {
                    return adaptee;
                }
            }
        }

        protected AdsiAdapterContext Context => context;
    }
}
