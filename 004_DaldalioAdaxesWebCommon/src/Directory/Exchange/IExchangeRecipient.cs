using Daldalio.Adaxes.Web.Common.Directory.Exchange;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    /// <summary>
    /// Implemented by objects that can be Exchange recipients. It gives access to their recipient
    /// operations.
    /// </summary>
    public interface IExchangeRecipient
    {
        /// <summary>
        /// Gets the operations that are available for the Exchange recipient.
        /// </summary>
        IExchangeRecipientOps GetRecipientOperations();
    }
}
