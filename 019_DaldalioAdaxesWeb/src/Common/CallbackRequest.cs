using System.Collections.Generic;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common
{
    /// <summary>
    /// Represents a callback request coming from a web-page.
    /// </summary>
    public sealed class CallbackRequest
    {
        private IDictionary<string, object> arguments;
        private string handlerKey;
        /// <summary>
        /// Only the arguments dictionary may change after construction; the name and key are fixed.
        /// </summary>
        private readonly string operationName;

        /// <summary>
        /// Initializes a new instance of the <see cref="CallbackRequest"/> class.
        /// </summary>
        /// <param name="operationName">Name of the operation.</param>
        /// <param name="handlerKey">The handler key.</param>
        public CallbackRequest(string operationName, string handlerKey)
            : this(operationName, handlerKey, null)
        {
        }

        internal CallbackRequest(string operationName, string handlerKey, IDictionary<string, object> arguments)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(operationName, "operationName");
            ExceptionHelper.ThrowIfNullOrEmpty(handlerKey, "handlerKey");

            this.operationName = operationName;
            this.handlerKey = handlerKey;
            // A null argument set becomes an empty dictionary, so Arguments is never null. A
            // dictionary that is passed in is kept as it is, not copied.
            if (arguments == null)
            {
                this.arguments = new Dictionary<string, object>();
            }
            else
            {
                this.arguments = arguments;
            }

        }

        /// <summary>
        /// Gets the args.
        /// </summary>
        /// <value>The args.</value>
        public IDictionary<string, object> Arguments
        {
            get { return arguments; }
        }

        /// <summary>
        /// Gets the handler key.
        /// </summary>
        /// <value>The handler key.</value>
        public string HandlerKey
        {
            get { return handlerKey; }
        }

        /// <summary>
        /// Gets the name of the operation.
        /// </summary>
        /// <value>The name of the operation.</value>
        public string OperationName
        {
            get { return operationName; }
        }
    }
}
