/*
 * Puts the members of the System.DirectoryServices.Protocols LdapConnection class behind an
 * interface, adding a Task-based send, so callers can work with a connection without the concrete
 * class. Session settings go through SessionOptions, and credentials go through the write-only
 * Credential before a parameterless Bind.
 */
using System;
using System.DirectoryServices.Protocols;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Ldap
{
    public interface ILdapConnection: IDisposable
    {
        AuthType AuthType { get; set; }
        bool AutoBind { get; set; }
        X509CertificateCollection ClientCertificates { get; }
        NetworkCredential Credential { set; }
        DirectoryIdentifier Directory { get; }
        ILdapSessionOptions SessionOptions { get; }
        TimeSpan Timeout { get; set; }
        LdapConnection UnderlyingConnection { get; }

        /// <summary>
        /// Each IAsyncResult from BeginSendRequest is finished either with EndSendRequest, which
        /// returns the response or throws the request's error, or with Abort, which cancels it.
        /// </summary>
        void Abort(IAsyncResult asyncResult);
        IAsyncResult BeginSendRequest(DirectoryRequest request, PartialResultProcessing partialMode, AsyncCallback callback, object state);
        IAsyncResult BeginSendRequest(DirectoryRequest request, TimeSpan requestTimeout, PartialResultProcessing partialMode, AsyncCallback callback, object state);
        void Bind();
        void Bind(NetworkCredential newCredential);
        DirectoryResponse EndSendRequest(IAsyncResult asyncResult);
        DirectoryResponse SendRequest(DirectoryRequest request);
        DirectoryResponse SendRequest(DirectoryRequest request, TimeSpan requestTimeout);
        Task<DirectoryResponse> SendRequestAsync(DirectoryRequest request, TimeSpan requestTimeout, CancellationToken cancellationToken);
    }
}
