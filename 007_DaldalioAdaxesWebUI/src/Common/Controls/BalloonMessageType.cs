namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// Specifies the type of a balloon message.
    /// </summary>
    public enum BalloonMessageType
    {
        /// <summary>
        /// Balloon message contains some information.
        /// </summary>
        Information = 0,

        /// <summary>
        /// Balloon message contains some warning.
        /// </summary>
        Warning = 1,

        /// <summary>
        /// Balloon message contains some error.
        /// </summary>
        Error = 2
    }
}
