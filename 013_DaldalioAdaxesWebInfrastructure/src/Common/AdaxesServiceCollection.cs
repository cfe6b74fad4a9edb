/*
 * Presents a collection of management service objects as web-layer service wrappers by passing
 * each underlying service through the injected serviceCreator factory. Enumeration, the indexer
 * and GetFirstAvailable call the factory on every access instead of keeping wrappers. Filtering by
 * configuration set returns a new collection with the same context and factory. Errors from the
 * filtering and first-available calls are normalized through AdsiConvert.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Infrastructure.Common
{
    [ServiceRegistration(typeof(IAdaxesServiceCollection))]
    public class AdaxesServiceCollection
        : BaseAdsiAdapter<Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmServices>, IAdaxesServiceCollection
    {
        /// <summary>
        /// Turns each underlying service into a wrapper; it is handed on unchanged to collections
        /// built by EnsureAllFromSameConfigurationSet.
        /// </summary>
        private readonly Func<Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmService, AdaxesService> serviceCreator;

        public AdaxesServiceCollection(
            Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmServices adaptee,
            AdsiAdapterContext context,
            Func<Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmService, AdaxesService> serviceCreator
            )
            : base(adaptee, context)
        {
            if (serviceCreator == null)
            {
                throw new ArgumentNullException("serviceCreator");
            }
            this.serviceCreator = serviceCreator;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<IAdaxesService> GetEnumerator()
        {
            // Enumeration is lazy: the adaptee is walked as a non-generic IEnumerable and each
            // element is cast to IAdmService and wrapped only when reached.
            foreach (Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmService admService in (IEnumerable)Adaptee)
            {
                yield return serviceCreator.Invoke(admService);
            }
        }

        public int Count
        {
            get { return Adaptee.Count; }
        }

        /// <summary>
        /// The collection is read-only: the getter wraps the service at that index, and the setter
        /// always throws NotSupportedException.
        /// </summary>
        public IAdaxesService this[int index]
        {
            get
            {
                Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmService admService = Adaptee.GetObject(index);
                return serviceCreator.Invoke(admService);
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public IAdaxesServiceCollection EnsureAllFromSameConfigurationSet()
        {
            Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmServices admsCollection;
            try
            {
                // The adaptee must implement IAdmServices3; any failure, including a failed cast,
                // is normalized.
                admsCollection = ((Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmServices3)Adaptee).EnsureAllFromSameConfigurationSet();
            }
            catch (Exception ex)
            {
                throw Context.AdsiConvert.NormalizeException(ex);
            }
            // Wraps the returned subset in a new collection with the same context and factory.
            return new AdaxesServiceCollection(admsCollection, Context, serviceCreator);
        }

        public void SortByQuality()
        {
            Adaptee.SortByQuality();
        }

        public IAdaxesService GetFirstAvailable(Version minVersion)
        {
            Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmService admService;
            try
            {
                // A null minVersion is passed on as a null string; the adaptee must implement
                // IAdmServices2.
                admService = ((Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmServices2)Adaptee).GetFirstAvailable(minVersion?.ToString());
            }
            catch (Exception ex)
            {
                throw Context.AdsiConvert.NormalizeException(ex);
            }
            return serviceCreator.Invoke(admService);
        }
    }
}
