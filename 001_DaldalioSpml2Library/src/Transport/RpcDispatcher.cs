using System;
using System.IO;
using Daldalio.Spml2Library.Configuration;
using Daldalio.Spml2Library.Provider;
using Daldalio.Spml2Library.Resources;

namespace Daldalio.Spml2Library.Transport
{
    /// <summary>
    /// Implements <see cref="IRpcDispatcher"/> interface on provider side
    /// and encapsulate some common logic.
    /// </summary>
    public abstract class RpcDispatcher : IRpcDispatcher, IConfigurableObject
    {
        #region IRpcDispatcher Members

        /// <summary>
        /// Gets content type.
        /// </summary>
        public abstract string ContentType
        {
            // Derived dispatchers report the content type of the responses they write.
            get;
        }

        /// <summary>
        /// Dispatches SPML request to an appropriate request processor.
        /// </summary>
        /// <param name="input">The input <see cref="Stream"/> that
        /// contains request message.
        /// </param>
        /// <param name="output">The output <see cref="Stream"/> that
        /// will receive a response.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="input"/> is <c>null</c> OR
        /// <paramref name="output"/> is <c>null</c>.
        /// </exception>
        public abstract void DispatchRequest(Stream input, Stream output);

        #endregion IRpcDispatcher Members

        #region IConfigurableObject Members

        /// <inheritdoc />
        public virtual void Configure(InitObjectElement configurationElement)
        {
        }
        #endregion
    }
}
