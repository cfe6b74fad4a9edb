/*
 * Computer creation control that also exposes the read-only Pre-Windows 2000 checkbox state.
 */
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	public interface IComputerCreator : IDirectoryObjectCreator
	{
		bool IsPreWindows2000ComputerChecked { get; }
	}
}
