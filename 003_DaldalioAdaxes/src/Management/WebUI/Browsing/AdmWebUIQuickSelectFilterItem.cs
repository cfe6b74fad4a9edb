using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;

namespace Daldalio.Adaxes.Management.WebUI.Browsing
{
  /// <summary>
  /// Contains settings for the Browsing view quick select filter item.
  /// </summary>
  [Serializable]
  public class AdmWebUIQuickSelectFilterItem : IAdmWebUIQuickSelectFilterItem
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="AdmWebUIQuickSelectFilterItem"/> class.
    /// </summary>
    public AdmWebUIQuickSelectFilterItem() {}

    public AdmWebUIQuickSelectFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM itemId,
      bool enabled, int priority, bool inMore)
    {
      this.itemId = itemId;
      this.enabled = enabled;
      this.priority = priority;
      this.inMore = inMore;
    }

    /// <summary>
    /// Copies the four values from any implementation of the interface, making a concrete,
    /// serializable instance.
    /// </summary>
    public AdmWebUIQuickSelectFilterItem(IAdmWebUIQuickSelectFilterItem prototype)
    {
      if (prototype == null)
        throw new ArgumentNullException("prototype");

      itemId = prototype.ItemId;
      enabled = prototype.Enabled;
      priority = prototype.Priority;
      inMore = prototype.InMore;
    }

    /// <summary>
    /// Gets or sets the component quick filter item id.
    /// </summary>
    [XmlIgnore]
    public ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM ItemId
    {
      get { return itemId; }
      set { itemId = value; }
    }

    /// <summary>
    /// Gets or sets a value that indicates whether to show the item in the component quick filter.
    /// </summary>
    [XmlAttribute("enabled")]
    public bool Enabled
    {
      get { return enabled; }
      set { enabled = value; }
    }

    /// <summary>
    /// Gets or sets the order of the component quick filter item in the component quick filter.
    /// </summary>
    [XmlAttribute("priority")]
    public int Priority
    {
      // Smaller or larger values come first only in the way the consumer sorts them; nothing here
      // enforces uniqueness between items.
      get { return priority; }
      set { priority = value; }
    }

    /// <summary>
    /// Gets or sets a value that indicates whether to show the item in the component quick filter's "More" list.
    /// </summary>
    [XmlAttribute("inMore")]
    public bool InMore
    {
      get { return inMore; }
      set { inMore = value; }
    }

    /// <summary>
    /// ItemId travels as its integer value because ItemId itself is XmlIgnore; a value missing from
    /// the enum is accepted without a check.
    /// </summary>
    [XmlAttribute("itemId")]
    public int ItemIdInternal
    {
      get { return (int) itemId; }
      set { itemId = (ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM) value; }
    }

    private ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM itemId;
    private bool enabled;
    private int priority;
    private bool inMore;
  }
}
