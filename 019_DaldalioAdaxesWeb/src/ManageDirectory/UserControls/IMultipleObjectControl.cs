/*
 * View acting on several target objects at once; it keeps the id of a pending operation and shows
 * a panel with that operation's status text.
 */
using System.Collections;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	public interface IMultipleObjectControl : IView
	{
        int PendingOperationId
        {
            get;
            set;
        }

        IList TargetObjects
        {
            get;
        }

        void DisplayPendingOperationPanel(string operationStatusText);
	}
}
