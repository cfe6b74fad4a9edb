/*
 * Wraps System.Net.WebClient behind IWebClient; each instance owns one WebClient, and headers and
 * the download and upload calls pass straight through to it.
 */
using System.Net;

namespace Daldalio.Adaxes.Utils
{
	internal class WebClientImpl : IWebClient
	{
		private readonly WebClient webClient;

		public WebClientImpl()
		{
			this.webClient = new WebClient();
		}

        public WebHeaderCollection Headers => webClient.Headers;

        public WebHeaderCollection ResponseHeaders => webClient.ResponseHeaders;

        public byte[] DownloadData(string address)
		{
			return webClient.DownloadData(address);
		}

		public byte[] UploadData(string address, string method, byte[] data)
		{
			return webClient.UploadData(address, method, data);
		}
	}
}
