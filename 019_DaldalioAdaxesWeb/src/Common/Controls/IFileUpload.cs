/*
 * Upload control exposing the file as bytes or a stream, its name and a HasFile flag.
 */
using System.IO;
using System.Web;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region IFileUpload

	public interface IFileUpload : IWebControl
	{
		byte[] FileBytes { get; }
		Stream FileContent { get; }
		string FileName { get; }
		bool HasFile { get; }
	}

	#endregion
}
