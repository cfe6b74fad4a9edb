/*
 * Bit flags for tree nodes; None is 0 and CannotInitiatePostBack is 1.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region TreeViewNodeFlags

	[Flags]
	public enum TreeViewNodeFlags
	{
		None					= 0,
		CannotInitiatePostBack	= 1 << 0
	}

	#endregion
}
