using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Messages.Suspend
{
    /// <summary>
    /// IsActive class.
    /// </summary>
    public class IsActive
        : QueryClause
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IsActive"/> class.
        /// </summary>
        public IsActive()
        {
        }
        #endregion
    }
}
