/*
 * Holds an enable flag and a text fixed at construction and marked for runtime serialization. The
 * text is unchecked and may be null even when enabled.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Configuration.Base
{
    [Serializable]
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
            get
            {
                return enabled;
            }
        }

        public string Text
        {
            get
            {
                return text;
            }
        }
    }
}
