using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebUI.Browsing
{
  /// <summary>
  /// Customization to set default visibility for a column per grid view.
  /// </summary>
  [Serializable]
  public sealed class AdmWebUIGridViewColumnVisibilityCustomization :
    IAdmWebUIGridViewColumnVisibilityCustomization
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="AdmWebUIGridViewColumnVisibilityCustomization"/> class.
    /// </summary>
    public AdmWebUIGridViewColumnVisibilityCustomization() {}

    /// <summary>
    /// Creates a new object.
    /// </summary>
    /// <param name="gridViewComponent">
    /// The grid view component for which the customization is created.
    /// </param>
    /// <param name="priority">
    /// The value of the <see cref="Priority"/> property.
    /// </param>
    public AdmWebUIGridViewColumnVisibilityCustomization(ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM gridViewComponent, int priority)
    {
      // Priority is not range-checked; how clashing priorities are ordered is up to the reader of
      // these settings.
      this.gridViewComponent = gridViewComponent;
      this.priority = priority;
    }

    /// <summary>
    ///  Gets or sets a grid view component for which the customization is created.
    /// </summary>
    [XmlIgnore]
    public ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM GridViewComponent
    {
      get { return gridViewComponent; }
      set { gridViewComponent = value; }
    }

    /// <summary>
    /// Gets or sets a priority of using default visibility from this customization.
    /// </summary>
    [XmlAttribute("priority")]
    public int Priority
    {
      get { return priority; }
      set { priority = value; }
    }

    /// <summary>
    /// The enum is written as its integer value, not its name, so renaming enum members does not
    /// change stored XML while renumbering them does. Unknown integers are cast back without a
    /// check.
    /// </summary>
    [XmlAttribute("gridViewComponent")]
    public int GridViewComponentInternal
    {
      get { return (int) GridViewComponent; }
      set { GridViewComponent = (ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM) value; }
    }

    private ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM gridViewComponent;
    private int priority;
  }
}
