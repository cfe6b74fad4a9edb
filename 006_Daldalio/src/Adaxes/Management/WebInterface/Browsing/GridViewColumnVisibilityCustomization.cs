/*
 * Pairs a grid view component with a priority for a column's default visibility, serialized as two
 * XML attributes.
 */
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.Browsing;

public sealed class GridViewColumnVisibilityCustomization
{
    #region Fields

    private Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common.GridViewComponent gridViewComponent;
    private int priority;

    #endregion

    #region Lifecycle

    public GridViewColumnVisibilityCustomization()
    {
    }

    public GridViewColumnVisibilityCustomization(Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common.GridViewComponent gridViewComponent, int priority)
    {
        this.gridViewComponent = gridViewComponent;
        this.priority = priority;
    }

    #endregion

    #region Public API

    /// <summary>
    /// Excluded from XML; the enum is written through GridViewComponentInternal instead.
    /// </summary>
    [XmlIgnore]
    public Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common.GridViewComponent GridViewComponent
    {
        get { return this.gridViewComponent; }
        set { this.gridViewComponent = value; }
    }

    [XmlAttribute("priority")]
    public int Priority
    {
        get { return this.priority; }
        set { this.priority = value; }
    }

    #endregion

    #region Serialization

    [XmlAttribute("gridViewComponent")]
    public int GridViewComponentInternal
    {
        // The enum is stored in XML as its numeric value; reading casts any int back without a
        // range check, so a number the enum does not define is kept as is.
        get { return (int)this.GridViewComponent; }
        set { this.GridViewComponent = (Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common.GridViewComponent)value; }
    }

    #endregion
}
