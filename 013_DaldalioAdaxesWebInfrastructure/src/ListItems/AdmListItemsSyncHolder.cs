/*
 * Pairs one non-null IAdmListItems instance with its own lock object, which callers can lock to
 * serialize work on the items' column values.
 */
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using System;

namespace Daldalio.Adaxes.Web.Infrastructure.ListItems;

public class AdmListItemsSyncHolder
{
    private readonly IAdmListItems items;
    private readonly object columnValuesSyncRoot = new object();

    public AdmListItemsSyncHolder(IAdmListItems items)
    {
        if (items == null)
        {
            // Rejecting null here means Items never returns null.
            throw new ArgumentNullException("items");
        }

        this.items = items;
    }

    public IAdmListItems Items
    {
        get { return items; }
    }

    public object ColumnValuesSyncRoot
    {
        get { return columnValuesSyncRoot; }
    }
}
