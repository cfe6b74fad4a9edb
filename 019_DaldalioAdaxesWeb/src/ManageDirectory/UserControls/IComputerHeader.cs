/*
 * Computer header that the presenter asks to show reset, enable or disable account buttons.
 */
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	public interface IComputerHeader : ISimpleDirectoryObjectHeader
	{
	    void DisplayResetAccountButton();
        void DisplayEnableAccountButton();
        void DisplayDisableAccountButton();
	}
}
