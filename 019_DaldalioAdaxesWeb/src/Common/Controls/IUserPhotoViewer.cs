/*
 * Overlayable panel that binds a directory object's info, with a flag to postpone image loading.
 */
using Daldalio.Adaxes.Web.Common.UserControls;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region IUserPhotoViewer

	public interface IUserPhotoViewer : IOverlayablePanel
	{
		void DataBind(DirectoryObjectInfo directoryObjectInfo,
			bool postponeImageLoading);
	}

	#endregion
}
