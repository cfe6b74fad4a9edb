/*
 * Adapts the ASP.NET file upload control to the application's IControl and IFileUpload interfaces
 * through explicit implementations. Each forwards to the inherited member, so code written against
 * those interfaces can read the posted file's bytes, stream, name and presence.
 */
namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	using System.IO;

	using Daldalio.Adaxes.Web.Common;
	using Daldalio.Adaxes.Web.Common.Controls;
	using Daldalio.Adaxes.Web.Common.Pages;

	public class FileUpload : System.Web.UI.WebControls.FileUpload, IFileUpload
	{

		#region IControl Members

		IHttpContext IControl.Context
		{
			get { return HttpContextImpl.GetCurrent(this.Context); }
		}

		IPage IControl.Page
		{
			// The hosting page must implement IPage, or this cast throws InvalidCastException.
			get { return (IPage)this.Page; }
		}

		string Web.Common.Controls.IControl.ResolveUrl(string relativeUrl)
		{
			return this.ResolveUrl(relativeUrl);
		}

		#endregion

		#region IFileUpload Members

		byte[] IFileUpload.FileBytes
		{
			get { return this.FileBytes; }
		}

		Stream IFileUpload.FileContent
		{
			get { return this.FileContent; }
		}

		string IFileUpload.FileName
		{
			get { return this.FileName; }
		}

		bool IFileUpload.HasFile
		{
			get { return this.HasFile; }
		}

		#endregion
	}
}
