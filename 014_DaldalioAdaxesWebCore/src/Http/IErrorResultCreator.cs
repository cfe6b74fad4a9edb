using System;
using System.Net.Http;

namespace Daldalio.Adaxes.Web.Core.Http
{
    /// <summary>
    /// Provides methods for building error results.
    /// </summary>
    public interface IErrorResultCreator
    {
        /// <summary>
        /// Creates an <see cref="HttpResponseMessage"/> based on an instance of the exception.
        /// </summary>
        /// <param name="source">An instance of the exception to create error result for.</param>
        /// <param name="request">The request that caused the error.</param>
        /// <remarks>
        /// Result content contains error message and stack trace.
        /// </remarks>
        HttpResponseMessage CreateErrorFor(Exception source, HttpRequestMessage request);
    }
}
