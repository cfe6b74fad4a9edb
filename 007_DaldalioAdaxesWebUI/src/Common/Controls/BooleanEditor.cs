/*
 * Renders a three-state boolean editor, either as a select with blank, true and false options or
 * as a checkbox with a label. The value is read back from a posted hidden input. RenderContents
 * always writes that hidden input, named by UniqueID and holding Value. LoadPostData parses the
 * field posted under that key: "True" or "False" set Value, and anything else sets it to null.
 * Every setting is stored in view state and marked as a client property for the client-side
 * component named in the class attributes.
 */
using System;
using System.Collections.Specialized;
using System.Web.UI;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.UI.ClientSide;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// Class for rendering boolean editor.
    /// </summary>
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/BooleanEditor.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.BooleanEditor")]
    [ValidationProperty("Value")]
    public class BooleanEditor : ScriptControlBase, IPostBackDataHandler, INamingContainer
    {
        #region IPostBackDataHandler interface implementation
        /// <inheritdoc />
        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            if (postDataKey == null)
            {
                throw new ArgumentNullException("postDataKey");
            }
            if (postCollection == null)
            {
                throw new ArgumentNullException("postCollection");
            }
            
            // A missing field gives null here; bool.TryParse then fails and Value becomes null.
            // TryParse ignores case, so "true" and "True" both give true.
            var postValueString = postCollection[postDataKey];
            bool postValue;
            if (bool.TryParse(postValueString, out postValue))
            {
                Value = postValue;
            }
            else
            {
                Value = null;
            }

            // Returning false means ASP.NET does not call RaisePostDataChangedEvent, so this
            // control raises no change event.
            return false;
        }

        /// <inheritdoc />
        public void RaisePostDataChangedEvent()
        {
        }
        #endregion

        #region ScriptControl

        /// <inheritdoc />
        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        /// <inheritdoc />
        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            // The select and checkbox below have no name attribute, so this hidden input is the
            // only field the control posts. A null Value renders as an empty string, which
            // TryParse rejects, so null survives a round trip; true renders as "True", which
            // parses back to true.
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Value.ToString());
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag(); //Input

            // The EditorMode getter defaults to DropDown, so a control whose mode was never set
            // renders the drop-down, not the checkbox.
            if (EditorMode == BooleanEditorMode.DropDown)
            {
                // The disabled attribute is added before RenderBeginTag so it lands on the select
                // tag itself.
                if (!IsEnabled)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "true");
                }

                writer.RenderBeginTag(HtmlTextWriterTag.Select);

                // The first option has no value and no text. It is selected only for a null Value,
                // so an unset value shows as blank.
                if (Value == null)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Option);
                writer.RenderEndTag(); //Option

                // Comparing a bool? with true or false is false when it is null, so exactly one of
                // the three options is marked selected.
                if (Value == true)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
                }
                // bool.TrueString is "True", the same text the hidden input uses and TryParse
                // accepts.
                writer.AddAttribute(HtmlTextWriterAttribute.Value, bool.TrueString);
                writer.RenderBeginTag(HtmlTextWriterTag.Option);
                // CustomTrueText defaults to an empty string, so an editor without custom text
                // shows the shared Yes string.
                writer.WriteEncodedText(String.IsNullOrEmpty(CustomTrueText) ? 
                    ClientStrings.Yes : CustomTrueText);
                writer.RenderEndTag(); //Option

                if (Value == false)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
                }
                writer.AddAttribute(HtmlTextWriterAttribute.Value, bool.FalseString);
                writer.RenderBeginTag(HtmlTextWriterTag.Option);
                // As with the true option, an empty CustomFalseText falls back to the shared No
                // string.
                writer.WriteEncodedText(String.IsNullOrEmpty(CustomFalseText) ? 
                    ClientStrings.No : CustomFalseText);
                writer.RenderEndTag(); //Option

                writer.RenderEndTag(); //Select
            }
            else //defaults to checkbox
            {
                // In checkbox mode null and false both render unchecked, so the blank state cannot
                // be shown here.
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "checkbox");
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                {
                    if (!IsEnabled)
                    {
                        writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "true");
                    }
                    writer.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
                    if (Value == true)
                    {
                        writer.AddAttribute(HtmlTextWriterAttribute.Checked, bool.TrueString);
                    }
                    // The label below points at this id through its for attribute. For example, a
                    // ClientID of "ctl00_Flag" gives "ctl00_Flag_Cbox", and clicking the label
                    // then toggles the box.
                    var checkboxId = ClientID + "_Cbox";
                    writer.AddAttribute(HtmlTextWriterAttribute.Id, checkboxId);
                    writer.RenderBeginTag(HtmlTextWriterTag.Input);
                    writer.RenderEndTag(); //Input

                    writer.AddAttribute(HtmlTextWriterAttribute.For, checkboxId);
                    // A required property is marked only by a bold label; no check is made here.
                    if (PropertyRequired)
                    {
                        writer.AddAttribute(HtmlTextWriterAttribute.Class, "bold");
                    }
                    writer.RenderBeginTag(HtmlTextWriterTag.Label);
                    {
                        // Without a display name the label is still rendered, but it is empty.
                        if (!String.IsNullOrEmpty(PropertyDisplayName))
                        {
                            writer.WriteEncodedText(PropertyDisplayName);
                        }
                    }
                    writer.RenderEndTag(); //Label
                }
                writer.RenderEndTag(); //Span
            }

            // The base contents are written after this control's own markup.
            base.RenderContents(writer);
        }
        #endregion
        #region ScriptControlBase

        /// <inheritdoc />
        protected override bool IsClientSideInjectionEnabled
        {
            get { return true; }
        }

        /// <summary>
        /// Gets or sets editor value.
        /// </summary>
        [ClientProperty, ClientPropertyName("value")]
        public bool? Value
        {
            get
            {
                // A null default keeps "never set" apart from false.
                return ViewStateAccessor.GetValue<bool?>("value", null);
            }
            set
            {
                ViewStateAccessor.SetValue<bool?>("value", value);
            }
        }

        /// <summary>
        /// Gets or sets editor mode: checkbox or select.
        /// </summary>
        [ClientPropertyName("editorMode"), ClientProperty]
        public BooleanEditorMode EditorMode
        {
            get
            {
                return ViewStateAccessor.GetValue<BooleanEditorMode>(
                    "editorMode", BooleanEditorMode.DropDown);
            }
            set
            {
                ViewStateAccessor.SetValue("editorMode", value);
            }
        }

        /// <summary>
        /// Gets or sets text when checkbox is checked.
        /// </summary>
        [ClientProperty, ClientPropertyName("customTrueText")]
        public string CustomTrueText
        {
            get
            {
                return ViewStateAccessor.GetValue("customTrueText", String.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue("customTrueText", value);
            }
        }

        /// <summary>
        /// Gets or sets text when checkbox is unchecked.
        /// </summary>
        [ClientPropertyName("customFalseText"), ClientProperty]
        public string CustomFalseText
        {
            get
            {
                return ViewStateAccessor.GetValue("customFalseText", String.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue("customFalseText", value);
            }
        }

        /// <summary>
        /// Gets or sets property display name.
        /// </summary>
        /// <remarks>
        /// Specified field will be displayed along with checkbox.
        /// </remarks>
        [ClientProperty, ClientPropertyName("propertyDisplayName")]
        public string PropertyDisplayName
        {
            get
            {
                return ViewStateAccessor.GetValue("propertyDisplayName", String.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue("propertyDisplayName", value);
            }
        }

        /// <summary>
        /// Gets or sets the flag which highlight specified field to be required.
        /// </summary>
        [ClientProperty, ClientPropertyName("propertyRequired")]
        public bool PropertyRequired
        {
            get
            {
                // Unless set, the label is rendered without the bold class.
                return ViewStateAccessor.GetValue("propertyRequired", false);
            }
            set
            {
                ViewStateAccessor.SetValue("propertyRequired", value);
            }
        }
        #endregion
    }
}
