/*
 * Collection of operation panels that also supports inserting a panel at a given index.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region IOperationPanelCollection

	public interface IOperationPanelCollection : ICollection<IOperationPanel>
	{
		void AddAt(int index, IOperationPanel item);
	}

	#endregion
}
