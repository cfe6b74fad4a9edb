using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using System.Security.Permissions;
using System.Web;

namespace Daldalio.Adaxes.Web.UI.Controls
{
    /// <summary>
    /// Ancestor of the text-box control containing dialog selector
    /// with the button for confirm the selection. Implements
    /// <see cref="IPostBackDataHandler"/> interface.
    /// </summary>
    [ValidationProperty("Value")]
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [Daldalio.Adaxes.Web.UI.Core.ClientScriptReference(ScriptFilePath = "~/ClientSide/Controls/DialogTextBoxControl.js")]
    [Daldalio.Adaxes.Web.UI.Core.ScriptBlockProvider("RegisterScriptBlock")]
    public abstract class DialogTextBox : Daldalio.Adaxes.Web.UI.Core.ScriptControlBase, IPostBackDataHandler
    {

        #region Constants

        internal const string EditButtonResourceName = "Daldalio.Adaxes.Web.UI.Controls.Resources.DialogTextBox.edit.png";
        internal const string ClearButtonResourceName = "Daldalio.Adaxes.Web.UI.Controls.Resources.DialogTextBox.clear.png";

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the dialog title.
        /// </summary>
        /// <value>The dialog title.</value>
        [Daldalio.Adaxes.Web.UI.Core.ClientProperty, DefaultValue(""), Localizable(true)]
        [Daldalio.Adaxes.Web.UI.Core.ClientPropertyName("dialogTitle")]
        public string DialogTitle
        {
            get
            {
                return ViewStateAccessor.GetValue<String>("DialogTitle", String.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue("DialogTitle", value);
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public virtual string Value
        {
            get
            {
                return ViewStateAccessor.GetValue<String>("Value", String.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue("Value", value);
            }
        }

        /// <summary>
        /// When overridden in a derived class, gets the string
        /// representation of the <see cref="DialogTextBox"/> object.
        /// </summary>
        /// <value>The display value.</value>
        protected abstract string DisplayValue
        {
            get;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Registers the script block with DialogTextBox controls.
        /// </summary>
        /// <param name="clientScriptManager">The client script manager.</param>
        public static void RegisterScriptBlock(ClientScriptManager clientScriptManager)
        {
            if (clientScriptManager == null)
            {
                throw new ArgumentNullException("clientScriptManager");
            }

            // The block defines one page-level variable, so it is written once however many picker
            // boxes the page has.
            if (clientScriptManager.IsClientScriptBlockRegistered(typeof(DialogTextBox), "DialogTextBoxScriptBlock"))
            {
                return;
            }

            Dictionary<String, String> map =
                new Dictionary<String, String>();
            map.Add("editImgUrl", clientScriptManager.GetWebResourceUrl(
                typeof(DialogTextBox), EditButtonResourceName));
            map.Add("clearImgUrl", clientScriptManager.GetWebResourceUrl(
                typeof(DialogTextBox), ClearButtonResourceName));

            StringBuilder script = new StringBuilder();
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // The client script reads the image addresses from this variable.
            script.Append("var Daldalio$Adaxes$DialogTextBoxControl = ");
            // Serializing the map gives a properly escaped script object literal rather than one
            // built by hand.
            script.Append(serializer.Serialize(map));
            script.Append(";");

            clientScriptManager.RegisterClientScriptBlock(
                typeof(DialogTextBox),
                "DialogTextBoxScriptBlock",
                script.ToString(),
                true);
        }

        /// <summary>
        /// Renders the control to the specified HTML writer.
        /// </summary>
        /// <param name="writer">The <see cref="T:System.Web.UI.HtmlTextWriter"/> that receives the control content.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (!this.DesignMode)
            {
                // Script descriptors need a ScriptManager on the page; design mode has none, so
                // this step is skipped there.
                EnsureScriptManager();
                ScriptManager.GetCurrent(Page).RegisterScriptDescriptors(this);
            }

            writer.WriteBeginTag("table");
            writer.WriteAttribute("id", this.ClientID);
            writer.WriteAttribute("cellpadding", "0");
            writer.WriteAttribute("cellspacing", "0");
            if (!String.IsNullOrEmpty(CssClass))
            {
                writer.WriteAttribute("class", CssClass);
            }
            writer.Write(HtmlTextWriter.TagRightChar);

            writer.WriteBeginTag("tr");
            writer.Write(HtmlTextWriter.TagRightChar);

            WriterTextBoxCell(writer);
            // Order counts: the text cell comes first, then edit, then clear, and client script
            // may find cells by position.
            WriteButtonCell(writer,
                Page.ClientScript.GetWebResourceUrl(typeof(DialogTextBox),
                EditButtonResourceName),
                18, 15, Strings.Edit);
            WriteButtonCell(writer,
                Page.ClientScript.GetWebResourceUrl(typeof(DialogTextBox),
                ClearButtonResourceName),
                17, 15, Strings.Clear);
            
            writer.WriteEndTag("tr");
            writer.WriteEndTag("table");
        }

        #endregion

        #region Event handlers
        
        /// <summary>
        /// Processes postback data for ASP.NET server controls that implement the <see cref="IPostBackDataHandler"/> interface.
        /// </summary>
        /// <param name="postDataKey">The key identifier for the control.</param>
        /// <param name="postCollection">The collection of all incoming name values.</param>
        /// <returns>
        /// true if the server control's state changes as a result of the postback; otherwise false.
        /// </returns>
        public bool LoadPostData(String postDataKey,
            NameValueCollection postCollection)
        {
            if (postCollection == null)
            {
                throw new ArgumentNullException("postCollection");
            }

            // A missing field gives null here; the base conversion keeps it, and Value then falls
            // back to its stored default.
            string value = ConvertPostBackValue(postCollection[postDataKey]);

            // Compared ordinally so any change in case or character counts as a change and the new
            // value is kept.
            if (!StringComparer.Ordinal.Equals(value, Value))
            {
                Value = value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Signals the control that it should raise a change event to the server.
        /// </summary>
        public void RaisePostDataChangedEvent()
        {
        }
        #endregion

        #region Other methods

        /// <summary>
        /// Called to convert postback value from client-side to server-side
        /// representation of the object.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>Converted postback value or null in case on any problem.</returns>
        protected virtual string ConvertPostBackValue(string value)
        {
            // Subclasses may return null for a value they reject.
            return value;
        }

        /// <summary>
        /// Writes the text box cell.
        /// </summary>
        /// <param name="writer">The writer.</param>
        private void WriterTextBoxCell(HtmlTextWriter writer)
        {
            //Start table cell for edit box tag
            writer.WriteBeginTag("td");
            writer.Write(HtmlTextWriter.TagRightChar);

            //Write hidden input
            writer.WriteBeginTag("input");
            writer.WriteAttribute("type", "hidden");
            // The hidden input carries the UniqueID name, so its value is the data passed back to
            // LoadPostData.
            writer.WriteAttribute("name", UniqueID);
            writer.WriteAttribute("value", Value, true);
            writer.Write(" />");

            //Write input
            writer.WriteBeginTag("input");
            writer.WriteAttribute("type", "text");
            // Read-only, and it has no name, so the displayed text never posts back; only the
            // hidden value does.
            writer.WriteAttribute("readonly", "readonly");
            // The last argument encodes the text, so names with quotes or angle brackets stay
            // inside the attribute.
            writer.WriteAttribute("value", DisplayValue, true);
            if (!Enabled)
            {
                writer.WriteAttribute("disabled", "disabled");
            }
            writer.Write(" />");

            //End cell for edit box tag
            writer.WriteEndTag("td");
        }

        /// <summary>
        /// Writes the button cell.
        /// </summary>
        /// <param name="writer">The writer.</param>
        private void WriteButtonCell(HtmlTextWriter writer,
            String url, int width, int height, string title)
        {
            //Start table cell tag
            writer.WriteBeginTag("td");
            writer.Write(HtmlTextWriter.TagRightChar);

            //Write link start tag
            writer.WriteBeginTag("a");
            writer.WriteAttribute("href", "javascript:{}");
            if (!Enabled)
            {
                // Hidden rather than left out, so the cell layout stays the same when disabled.
                writer.WriteAttribute("style", "visibility:hidden;");
            }
            writer.Write(HtmlTextWriter.TagRightChar);

            //Write image tag
            writer.WriteBeginTag("img");
            // Writes the attribute name only; the value is written next through URL encoding.
            writer.WriteAttribute("src", null);
            writer.Write('=');
            writer.Write('\"');
            writer.WriteEncodedUrl(url);
            writer.Write('\"');
            writer.WriteAttribute("width", 
                width.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttribute("height", 
                height.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttribute("alt", title);
            writer.WriteAttribute("title", title);
            writer.WriteAttribute("border", "0");
            writer.Write(" />");

            //Write link end tag
            writer.WriteEndTag("a");
            
            //End cell tag
            writer.WriteEndTag("td");
        }

        #endregion

    }
}
