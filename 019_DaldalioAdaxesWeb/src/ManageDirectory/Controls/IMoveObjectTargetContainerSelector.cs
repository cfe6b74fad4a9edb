using System;
using System.Web.UI;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// Represents a control that allows selecting a container to move an object to.
	/// </summary>
	public interface IMoveObjectTargetContainerSelector : IWebControl
	{
		/// <summary>
		/// Occurs when a move operation is performed.
		/// </summary>
		event EventHandler<DirectoryContainerSelectedEventArgs> ContainerSelected;
	}
}
