using System.Net;

namespace Daldalio.Adaxes.Utils;

/// <summary>
/// Minimal HTTP client.
/// </summary>
internal interface IWebClient
{
	/// <summary>
	/// Headers sent with the request.
	/// </summary>
	WebHeaderCollection Headers { get; }

	/// <summary>
	/// Headers of the last response.
	/// </summary>
	WebHeaderCollection ResponseHeaders { get; }

	/// <exception cref="WebException">
	/// The operation completes in a time-out state (HTTP error 408).
	/// </exception>
	byte[] DownloadData(string address);

	/// <exception cref="WebException">
	/// The operation completes in a time-out state (HTTP error 408).
	/// </exception>
	byte[] UploadData(string address, string method, byte[] data);
}
