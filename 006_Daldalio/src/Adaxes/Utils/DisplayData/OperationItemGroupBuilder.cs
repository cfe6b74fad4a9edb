using System.Collections.Generic;
using Daldalio.Adaxes.Models.DisplayData;

namespace Daldalio.Adaxes.Utils.DisplayData
{
  /// <summary>
  /// Helps building the operation item group display data.
  /// </summary>
  public class OperationItemGroupBuilder
  {
    #region Private Fields

    private readonly OperationDisplayDataBuilder parent;
    private string title;
    private readonly List<OperationItemDto> items = [];

    #endregion

    #region Constructor

    public OperationItemGroupBuilder(OperationDisplayDataBuilder parent, string title)
    {
      this.parent = parent;
      this.title = title;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Sets item group title.
    /// </summary>
    /// <param name="value">Item group title.</param>
    /// <returns>The current builder instance.</returns>
    public OperationItemGroupBuilder SetTitle(string value)
    {
      title = value;
      return this;
    }

    /// <summary>
    /// Adds an item with the specified xml at the end of the list of items.
    /// </summary>
    /// <param name="xml">XML with item definition.</param>
    /// <param name="data">Extended data for the item.</param>
    /// <remarks>
    /// <para>See details of the item XML definition in the General.xml help file.</para>
    /// </remarks>
    /// <returns>The current builder instance.</returns>
    public OperationItemGroupBuilder AddItem(string xml, OperationItemDataDto data = null)
    {
      items.Add(new OperationItemDto { Xml = xml, Data = data });
      return this;
    }

    /// <summary>
    /// Adds an item at the end of the list of items.
    /// </summary>
    /// <param name="item">Item to add.</param>
    /// <returns>The current builder instance.</returns>
    public OperationItemGroupBuilder AddItem(OperationItemDto item)
    {
      items.Add(item);
      return this;
    }

    /// <summary>
    /// Inserts an item at the specified position into the list of items.
    /// </summary>
    /// <param name="index">The zero-based position where item should be added.</param>
    /// <param name="item">Item to add.</param>
    /// <returns>The current builder instance.</returns>
    public OperationItemGroupBuilder InsertItem(int index, OperationItemDto item)
    {
      // Index must be between 0 and the current item count, otherwise List.Insert throws.
      items.Insert(index, item);
      return this;
    }

    /// <summary>
    /// Creates operation item group display data based on the information specified earlier.
    /// </summary>
    /// <returns>Operation item group display data.</returns>
    public OperationItemGroupDto GetResult()
    {
      // Items are copied, so the group can still be changed and reused after a result is taken.
      return new OperationItemGroupDto { Title = title, Items = [.. items] };
    }

    /// <summary>
    /// Each call adds a new snapshot of the group to the parent, so calling twice adds it twice.
    /// </summary>
    public OperationDisplayDataBuilder AddToParent()
    {
      return parent.AddDetailItemGroup(GetResult());
    }

    public OperationDisplayDataBuilder AddFirstToParent()
    {
      return parent.AddFirstDetailItemGroup(GetResult());
    }

    /// <summary>
    /// Only items count; a title alone still counts as empty.
    /// </summary>
    public bool IsEmpty()
    {
      return items.Count == 0;
    }

    #endregion
  }
}
