namespace Daldalio.Adaxes.Web.UI.Controls
{
    /// <summary>
    /// Represents how an element shoud be positioned.
    /// </summary>
    public enum PositioningMode
    {
        /// <summary>
        /// Element should be positioned using current left and top style properties. 
        /// </summary>
        Absolute,

        /// <summary>
        /// Element should be positioned in the center of target.
        /// </summary>
        Center,

        /// <summary>
        /// Element should be positioned below left bottom corner of target.
        /// </summary>
        BottomLeft,

        /// <summary>
        /// Element should be positioned below right bottom corner of target.
        /// </summary>
        BottomRight,

        /// <summary>
        /// Element should be positioned above left top corner of target.
        /// </summary>
        TopLeft,

        /// <summary>
        /// Element should be positioned above right top corner of target.
        /// </summary>
        TopRight,
    }
}
