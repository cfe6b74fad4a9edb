/*
 * Group header that adds an editable description to the Exchange task buttons.
 */
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	public interface IGroupHeader : IExchangeTasksEnableObjectHeader
	{
        string Description
        {
            get;
            set;
        }
	}
}
