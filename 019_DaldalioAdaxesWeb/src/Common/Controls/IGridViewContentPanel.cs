namespace Daldalio.Adaxes.Web.Common.Controls
{
    /// <summary>
    /// Represents panel that <see cref="IGridView"/> displays when its rows are present.
    /// </summary>
    public interface IGridViewContentPanel : IGridViewChildPanel
    {
        /// <summary>
        /// Gets the panel displayed when no rows are present.
        /// </summary>
        IGridViewChildPanel EmptyContentPanel { get; }
        /// <summary>
        /// Gets the panel displayed when at least one row is to be presented.
        /// </summary>
        IGridViewNonEmptyContentPanel NonEmptyContentPanel { get; }
        /// <summary>
        /// Gets the panel displayed until the rows are loaded.
        /// </summary>
        IGridViewChildPanel NotInitializedPanel { get; }
    }
}
