/*
 * Abstracts the web client used to upload raw bytes, with credentials, encoding, proxy and
 * headers, either synchronously or asynchronously with completion raised as an event.
 */
using System;
using System.Net;
using System.Text;

namespace Daldalio.Spml2Library.Client
{
    public interface IWebClient : IDisposable
    {
        ICredentials Credentials { get; set; }
        Encoding Encoding { get; set; }
        IWebProxy Proxy { get; set; }
        WebHeaderCollection Headers { get; }

        event UploadDataCompletedEventHandler UploadDataCompleted;

        byte[] UploadData(Uri address, string method, byte[] data);
        void UploadDataAsync(Uri address, string method, byte[] data, object userToken);
    }
}
