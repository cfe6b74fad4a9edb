/*
 * A named node of a grouping tree: each group holds child groups and items of type T. Both lists
 * are created empty and exposed directly, so callers build the tree by adding to them.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;

public class ReportItemsGroup<T>
{
    private readonly string name;
    private readonly List<ReportItemsGroup<T>> groups;
    private readonly List<T> items;

    public ReportItemsGroup(string name)
    {
        this.name = name;

        this.groups = new List<ReportItemsGroup<T>>();
        this.items = new List<T>();
    }

    public string Name
    {
        get { return this.name; }
    }

    public List<ReportItemsGroup<T>> Groups
    {
        get { return this.groups; }
    }

    public List<T> Items
    {
        get { return this.items; }
    }
}
