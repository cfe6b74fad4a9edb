using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// Provides a set of methods to visualize an operation target Active Directory object.
    /// </summary>
    public abstract class OperationInfoTargetObjectVisualizer
    {
        /// <summary>
        /// Creates an icon for an operation target Active Directory object.
        /// </summary>
        /// <param name="operationInfo">
        /// The <see cref="OperationInfo"/> value to create the target object icon for.
        /// </param>
        /// <returns>
        /// A <see cref="Image"/> value that represents the icon of the <paramref name="operationInfo"/>.
        /// </returns>
        public abstract Image CreateTargetObjectIcon(OperationInfo operationInfo);

        /// <summary>
        /// Creates a <see cref="System.Web.UI.WebControls.Panel"/> that contains information about an operation target Active Directory object.
        /// </summary>
        /// <param name="operationInfo">
        /// The <see cref="OperationInfo"/> value to create the panel for.
        /// </param>
        /// <returns>
        /// A <see cref="System.Web.UI.WebControls.Panel"/> object that contains formatted information about the specified operation.
        /// </returns>
        public abstract System.Web.UI.WebControls.Panel CreateTargetObjectInfoPanel(OperationInfo operationInfo);
    }
}
