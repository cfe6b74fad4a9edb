/*
 * Creates list-items builders from an ADSI factory, either empty or over an existing list's items.
 * Each raw builder is wrapped through the injected creator delegate. The constructor casts its
 * IAdmTop argument to the factory interface, so an object that does not implement it throws
 * InvalidCastException at construction.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Exceptions;

namespace Daldalio.Adaxes.Web.Infrastructure.ListItems
{
    using Core.ListItems;
    using Core.Utils.DI;
    using Common;

    [ServiceRegistration(typeof(IListItemsBuilderFactory))]
    public class ListItemsBuilderFactory : BaseAdsiAdapter<IAdmListItemsBuilderFactory>, IListItemsBuilderFactory
    {
        private readonly ListItemsBuilderCreator listItemsBuilderCreator;

        public ListItemsBuilderFactory(IAdmTop adaptee, AdsiAdapterContext context, ListItemsBuilderCreator listItemsBuilderCreator)
            : base((IAdmListItemsBuilderFactory)adaptee, context)
        {
            if (listItemsBuilderCreator == null)
            {
                throw new ArgumentNullException("listItemsBuilderCreator");
            }
            this.listItemsBuilderCreator = listItemsBuilderCreator;
        }

        public IListItemsBuilder CreateListItemsBuilder()
        {
            var adaptee = Adaptee.Create();
            return listItemsBuilderCreator(adaptee);
        }

        public IListItemsBuilder CreateListItemsBuilder(IListItems listItems)
        {
            if (listItems == null)
            {
                throw new ArgumentNullException("listItems");
            }

            // listItems must be an adapter that exposes an AdmListItemsSyncHolder. Any other
            // IListItems implementation throws InvalidCastException here. The raw builder is then
            // created for that holder's Items.
            var admListItemsSyncHolder = ((IRawAdapteeProvider<AdmListItemsSyncHolder>)listItems).Adaptee;
            var adaptee = Adaptee.CreateFor(admListItemsSyncHolder.Items);
            return listItemsBuilderCreator(adaptee);
        }        
    }
}
