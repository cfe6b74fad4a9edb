/*
 * Reports a successful move-mailbox operation with the move-request-sent text instead of the
 * default success string.
 */
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Pages;
using Daldalio.Adaxes.Web.UI.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	public class MoveMailboxOperationVisualizer : OperationInfoDirectoryObjectVisualizer
    {
        protected override string GetSuccessOperationStatusDisplayString()
        {
            return global::Resources.ManageDirectoryStrings.MoveRequestSent;
        }
	}
}
