/*
 * Adds directory options to the generic grid: the usage context, an add-to-basket flag, photo
 * display with a width and height, and factories that create columns and row operations by name.
 */
namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
	#region IDirectoryGridViewBase

	public interface IDirectoryGridViewBase : IGridView
	{
        bool IncludeAddToBasketOperation { get; }
		DirectoryGridViewUsage Usage { get; }
		bool DisplayPhotoInsteadIcon { get; set; }

		int PhotoWidth { get; set; }
		int PhotoHeight { get; set; }


		IGridViewColumn CreateDirectoryPropertyColumn(string propertyName);
		IGridViewSelectedRowOperation CreateSelectedRowOperation(string operationName);
	}

	#endregion
}
