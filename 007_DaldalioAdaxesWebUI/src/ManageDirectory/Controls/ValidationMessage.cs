using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    /// <summary>
    /// A message collected while a property editor validates its values.
    /// </summary>
    internal class ValidationMessage : Message
    {
        public ValidationMessage(MessageType messageType, string text)
            : base(messageType, text)
        {
        }
    }
}
