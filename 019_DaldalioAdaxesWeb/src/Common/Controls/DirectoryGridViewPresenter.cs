/*
 * Grid presenter for directory views; its data load runs through a
 * LoadDirectoryGridViewDataOperation whose pending status shows the loading text.
 */
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	public class DirectoryGridViewPresenter : GridViewPresenter
	{
		public DirectoryGridViewPresenter(IDirectoryGridView view)
			: base(view)
		{
		}

		protected override LoadGridViewDataOperation CreateLoadDataOperation()
		{
			var operation = new LoadDirectoryGridViewDataOperation(
				new PendingOperationStatus(false, Strings.Loading));
			return operation;
		}
	}
}
