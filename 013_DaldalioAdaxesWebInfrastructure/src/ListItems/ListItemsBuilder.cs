/*
 * Wraps an ADSI list-items builder and forwards item additions, completion and failure to it. The
 * injected creator delegate turns the wrapped builder's raw result into an IListItems. That
 * conversion happens on the first read of Result and is cached together with the custom entity
 * factory set at that moment. Assign the factory before Result is first read, because later
 * changes do not affect the cached result.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Exceptions;

namespace Daldalio.Adaxes.Web.Infrastructure.ListItems
{
    using Core.Directory.Search;
    using Core.ListItems;
    using Core.Utils.DI;
    using Common;

    [ServiceRegistration(typeof(IListItemsBuilder))]
    public class ListItemsBuilder : BaseAdsiAdapter<IAdmListItemsBuilder>, IListItemsBuilder
    {
        private readonly ListItemsCreator listItemsCreator;
        /// <summary>
        /// Null until Result is first read, then reused for every later read.
        /// </summary>
        private IListItems result;
        private IListItemCustomEntityFactory customEntityFactory;

        public ListItemsBuilder(IAdmListItemsBuilder adaptee, AdsiAdapterContext context, ListItemsCreator listItemsCreator)
            : base(adaptee, context)
        {
            if (listItemsCreator == null)
            {
                throw new ArgumentNullException("listItemsCreator");
            }
            this.listItemsCreator = listItemsCreator;
        }

        public IListItems Result
        {
            get
            {
                if (result == null)
                {
                    // Uses the factory current at this first read.
                    result = listItemsCreator(Adaptee.Result, customEntityFactory);
                }
                return result;
            }
        }

        public IListItemCustomEntityFactory CustomEntityFactory
        {
            get { return customEntityFactory; }
            set { customEntityFactory = value; }
        }

        public int[] AddSearchResults(IDirectorySearcher directorySearcher)
        {
            if (directorySearcher == null)
            {
                throw new ArgumentNullException("directorySearcher");
            }
            // The wrapped builder takes the raw searcher, not the IDirectorySearcher wrapper. Its
            // second argument is always passed as null.
            var searcher = directorySearcher.GetRawSearcher();
            return Adaptee.AddSearchResults(searcher, null);
        }

        public int AddCustomItem(int iconIndex, string displayName, string displayType, IAdmKeyValuePair[] columnValues)
        {
            return Adaptee.AddCustomItem(iconIndex, displayName, displayType, columnValues);
        }

        public void SetCompleted()
        {
            Adaptee.SetCompleted();
        }

        public void SetFailed(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }
            // If the wrapped builder cannot serialize the exception, the call is retried with a
            // DirectoryComException carrying only the message and an E_FAIL HRESULT. The failure
            // is still reported, but the original exception type and details are lost. An
            // exception from the retry propagates.
            try
            {
                Adaptee.SetFailed(exception);
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
                var e = new DirectoryComException(exception.Message, Daldalio.Adaxes.Interop.ComHresult.E_FAIL);
                Adaptee.SetFailed(e);
            }
        }
    }
}
