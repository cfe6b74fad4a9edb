/*
 * Header view contract for computer objects, adding commands to show the reset, enable and disable
 * account buttons.
 */
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
	public interface IComputerHeader : ISimpleDirectoryObjectHeader
	{
		void DisplayResetAccountButton();
		void DisplayEnableAccountButton();
		void DisplayDisableAccountButton();
	}
}
