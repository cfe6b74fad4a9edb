/*
 * Pairs a message text with a flag for whether it is used. Both are fixed at construction, and
 * text may be null.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base
{
    public class CustomMessage
    {
        private readonly bool enabled;
        private readonly string text;

        public CustomMessage(bool enabled, string text)
        {
            this.enabled = enabled;
            this.text = text;
        }

        public bool Enabled
        {
            get { return enabled; }
        }

        public string Text
        {
            get { return text; }
        }
    }
}
