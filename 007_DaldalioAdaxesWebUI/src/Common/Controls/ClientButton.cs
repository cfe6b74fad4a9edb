using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// A button that works on the client only: it renders as &lt;input type="button"&gt; and never
    /// posts back; scripts attach to it by ClientID.
    /// </summary>
    public class ClientButton : WebControl
    {
        public ClientButton()
            : base(HtmlTextWriterTag.Input)
        {
        }

        /// <summary>
        /// The caption of the button.
        /// </summary>
        [DefaultValue("")]
        [Localizable(true)]
        public string Text
        {
            get { return (string)ViewState["Text"] ?? String.Empty; }
            set { ViewState["Text"] = value; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            writer.AddAttribute(HtmlTextWriterAttribute.Type, "button");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            base.AddAttributesToRender(writer);
        }
    }
}
