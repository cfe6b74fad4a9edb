/*
 * Turns an XML operation description into child controls. These are coloured labels for tagged
 * names, types, values and patterns, plain text, separators, and nested collapsible details panels
 * and titled groups. Setting DescriptionXml to a new value rebuilds the children at once.
 * CreateChildControls parses with a stack whose top is the control receiving new children. An
 * XmlException raises XmlParsingFailed instead of propagating, and any controls added before the
 * error stay in place.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using Daldalio.Adaxes.Web.Utils;
using Image = System.Web.UI.WebControls.Image;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    public class OperationDescriptionViewer : Panel
    {
        /// <summary>
        /// Element names recognised by ParseXml. Only LocalName is compared, so namespace prefixes
        /// do not affect matching.
        /// </summary>
        private const string tagMessage = "message";
        private const string tagObjectName = "objectName";
        private const string tagObjectType = "objectType";
        private const string tagPropertyName = "propertyName";
        private const string tagPropertyValue = "propertyValue";
        private const string tagRegexp = "regexp";
        private const string tagSeparator = "separator";
        private const string tagAdditionalData = "additionalData";
        private const string tagAdditionalDataGroup = "additionalDataGroup";
        private const string attrTitle = "title";

        private const string defaultCssClass = "opDescrViewer";

        /// <summary>
        /// Shared key under which XmlParsingFailed handlers are kept in the control's Events list.
        /// </summary>
        private static readonly object eventKeyXmlParsingFailed = new object();

        /// <summary>
        /// Created on first use by the ViewStateAccessor property.
        /// </summary>
        private ViewStateAccessor viewStateAccessor;

        /// <summary>
        /// Each colour property starts with the RGB value given here; markup or code can override
        /// it afterwards.
        /// </summary>
        public OperationDescriptionViewer()
        {
            ObjectNameColor = Color.FromArgb(163, 21, 21);
            ObjectTypeColor = Color.FromArgb(30, 80, 255);
            PropertyNameColor = Color.FromArgb(0, 45, 0);
            PropertyValueColor = Color.FromArgb(30, 80, 255);
            RegExpColor = Color.FromArgb(231, 0, 231);
        }

        public event EventHandler XmlParsingFailed
        {
            add
            {
                this.Events.AddHandler(eventKeyXmlParsingFailed, value);
            }

            remove
            {
                this.Events.RemoveHandler(eventKeyXmlParsingFailed, value);
            }
        }

        /// <summary>
        /// Appends the viewer's own class after whatever classes the base builds.
        /// </summary>
        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                throw new ArgumentNullException("cssClassBuilder");
            }

            base.BuildCssClass(cssClassBuilder);

            HtmlUtils.AddCssClass(cssClassBuilder,
                defaultCssClass);
        }

        [System.ComponentModel.DefaultValue(typeof(Color), "")]
        [System.ComponentModel.TypeConverter(typeof(WebColorConverter))]
        public Color ObjectNameColor
        {
            get
            {
                return this.ViewStateAccessor.GetValue<Color>("ObjectNameColor", Color.Empty);
            }

            set
            {
                this.ViewStateAccessor.SetValue<Color>("ObjectNameColor", value);
            }
        }

        [System.ComponentModel.DefaultValue(typeof(Color), "")]
        [System.ComponentModel.TypeConverter(typeof(WebColorConverter))]
        public Color ObjectTypeColor
        {
            get
            {
                return this.ViewStateAccessor.GetValue<Color>("ObjectTypeColor", Color.Empty);
            }

            set
            {
                this.ViewStateAccessor.SetValue<Color>("ObjectTypeColor", value);
            }
        }

        [System.ComponentModel.DefaultValue(typeof(Color), "")]
        [System.ComponentModel.TypeConverter(typeof(WebColorConverter))]
        public Color PropertyNameColor
        {
            get
            {
                return this.ViewStateAccessor.GetValue<Color>("PropertyNameColor", Color.Empty);
            }

            set
            {
                this.ViewStateAccessor.SetValue<Color>("PropertyNameColor", value);
            }
        }

        [System.ComponentModel.DefaultValue(typeof(Color), "")]
        [System.ComponentModel.TypeConverter(typeof(WebColorConverter))]
        public Color PropertyValueColor
        {
            get
            {
                return this.ViewStateAccessor.GetValue<Color>("PropertyValueColor", Color.Empty);
            }

            set
            {
                this.ViewStateAccessor.SetValue<Color>("PropertyValueColor", value);
            }
        }

        [System.ComponentModel.DefaultValue(typeof(Color), "")]
        [System.ComponentModel.TypeConverter(typeof(WebColorConverter))]
        public Color RegExpColor
        {
            get
            {
                return this.ViewStateAccessor.GetValue<Color>("RegExpColor", Color.Empty);
            }

            set
            {
                this.ViewStateAccessor.SetValue<Color>("RegExpColor", value);
            }
        }

        [System.ComponentModel.DefaultValue("")]
        public string DescriptionXml
        {
            get
            {
                return this.ViewStateAccessor.GetValue<string>("DescriptionXml", string.Empty);
            }

            // An unchanged value does nothing, so reassigning the same XML does not reparse it.
            set
            {
                if (value != this.DescriptionXml)
                {
                    this.ViewStateAccessor.SetValue<string>("DescriptionXml", value);
                    // Setting ChildControlsCreated to false clears the existing children, and
                    // EnsureChildControls then parses the new XML straight away.
                    this.RecreateChildControls();
                }
            }
        }

        private ViewStateAccessor ViewStateAccessor
        {
            get
            {
                if (viewStateAccessor == null)
                {
                    viewStateAccessor = new ViewStateAccessor(this.ViewState);
                }

                return viewStateAccessor;
            }
        }

        /// <summary>
        /// Called only from CreateChildControls when parsing throws XmlException.
        /// </summary>
        protected virtual void OnXmlParsingFailed(EventArgs args)
        {
            EventHandler eventHandler = this.Events[eventKeyXmlParsingFailed] as EventHandler;

            if (eventHandler != null)
            {
                eventHandler(this, args);
            }
        }

        private void RecreateChildControls()
        {
            this.ChildControlsCreated = false;
            EnsureChildControls();
        }

        protected override void CreateChildControls()
        {
            string description = DescriptionXml;

            // Empty or missing XML produces no children and raises no event.
            if (string.IsNullOrEmpty(description))
            {
                return;
            }

            // Whitespace is kept so that spaces between tagged parts survive as literal text,
            // while comments and processing instructions are dropped.
            using (MemoryStream descriptionStream = new MemoryStream(Encoding.UTF8.GetBytes(description)))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                settings.IgnoreWhitespace = false;
                settings.IgnoreProcessingInstructions = true;

                using (XmlReader reader = XmlReader.Create(descriptionStream, settings))
                {
                    // Only XmlException is caught; any other exception thrown while parsing
                    // propagates.
                    try
                    {
                        ParseXml(reader);
                    }
                    catch (XmlException)
                    {
                        OnXmlParsingFailed(EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the nodes in document order and adds each piece to the control on top of the
        /// stack. For example, "&lt;message&gt;Set &lt;propertyName&gt;x&lt;/propertyName&gt; to
        /// &lt;propertyValue&gt;1&lt;/propertyValue&gt;&lt;/message&gt;" yields the literal "Set ",
        /// a label "x", the literal " to " and a label "1", then returns.
        /// </summary>
        private void ParseXml(XmlReader reader)
        {
            reader.MoveToContent();

            // A self-closing root element has no content, so nothing is added.
            if (reader.IsEmptyElement)
            {
                return;
            }

            Stack<Control> currentlyAddingControlHolder = new Stack<Control>();
            currentlyAddingControlHolder.Push(this);

            while (!reader.EOF)
            {
                // The end tag of message ends parsing, so anything after it is ignored.
                if (reader.LocalName == tagMessage)
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        reader.ReadStartElement();
                    }
                    else
                    {
                        reader.ReadEndElement();
                        return;
                    }
                }
                else if (reader.LocalName == tagAdditionalData)
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        AdditionalDataPanel additionalDataPanel = new AdditionalDataPanel();
                        // The ID uses the holder's child count before the add, so a holder that
                        // already has two children gives "AddDataPnl2". This keeps IDs distinct
                        // among panels added to the same holder.
                        additionalDataPanel.ID = "AddDataPnl" + currentlyAddingControlHolder.Peek().Controls.Count;
                        currentlyAddingControlHolder.Peek().Controls.Add(additionalDataPanel);

                        // Reading ContentPanel creates the panel's children, and pushing it sends
                        // the nested content into the collapsible area.
                        currentlyAddingControlHolder.Push(additionalDataPanel.ContentPanel);
                        reader.ReadStartElement();
                    }
                    else
                    {
                        // A well-formed end tag pops the holder pushed by its start tag, so text
                        // that follows goes back to the outer holder.
                        currentlyAddingControlHolder.Pop();
                        reader.ReadEndElement();
                    }
                }
                else if (reader.LocalName == tagAdditionalDataGroup)
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        AdditionalDataGroupPanel additionalDataGroupPanel = new AdditionalDataGroupPanel();
                        currentlyAddingControlHolder.Peek().Controls.Add(additionalDataGroupPanel);

                        // The title attribute is HTML-encoded here because Title is written into a
                        // Label's text unencoded.
                        additionalDataGroupPanel.Title = HttpUtility.HtmlEncode(reader[attrTitle]);

                        currentlyAddingControlHolder.Push(additionalDataGroupPanel.ContentPanel);
                        reader.ReadStartElement();
                    }
                    else
                    {
                        currentlyAddingControlHolder.Pop();
                        reader.ReadEndElement();
                    }
                }
                else if (reader.LocalName == tagSeparator)
                {
                    // Each separator adds a comma and a line break. ReadStartElement assumes the
                    // separator element has no content.
                    currentlyAddingControlHolder.Peek().Controls.Add(
                        new LiteralControl(",<br/>"));
                    reader.ReadStartElement();
                }
                else if (reader.LocalName == tagObjectName ||
                    reader.LocalName == tagObjectType ||
                    reader.LocalName == tagPropertyName ||
                    reader.LocalName == tagPropertyValue ||
                    reader.LocalName == tagRegexp)
                {
                    // An empty tagged element produces no label.
                    if (reader.IsEmptyElement)
                    {
                        reader.ReadStartElement();
                    }
                    else
                    {
                        Label label = new Label();
                        label.ForeColor = GetColorForTagName(reader.LocalName);
                        // ReadElementString throws XmlException if the element holds child
                        // elements. That exception is caught in CreateChildControls and raises
                        // XmlParsingFailed.
                        label.Text = HttpUtility.HtmlEncode(reader.ReadElementString());
                        currentlyAddingControlHolder.Peek().Controls.Add(label);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Text ||
                    reader.NodeType == XmlNodeType.Whitespace ||
                    reader.NodeType == XmlNodeType.SignificantWhitespace)
                {
                    // ReadString joins adjacent text and whitespace up to the next markup, and the
                    // result is encoded before display.
                    currentlyAddingControlHolder.Peek().Controls.Add(
                        new LiteralControl(HttpUtility.HtmlEncode(reader.ReadString())));
                }
                else
                {
                    // Any other node, including unrecognised elements, is stepped over, but the
                    // text inside those elements is still read on later passes.
                    reader.Read();
                }
            }
        }

        /// <summary>
        /// Maps a recognised tag to its colour property. Any other name gives Color.Empty, which
        /// leaves the label with no colour of its own.
        /// </summary>
        private Color GetColorForTagName(string tagName)
        {
            if (tagName == tagObjectName)
            {
                return ObjectNameColor;
            }
            else if (tagName == tagObjectType)
            {
                return ObjectTypeColor;
            }
            else if (tagName == tagPropertyName)
            {
                return PropertyNameColor;
            }
            else if (tagName == tagPropertyValue)
            {
                return PropertyValueColor;
            }
            else if (tagName == tagRegexp)
            {
                return RegExpColor;
            }
            else
            {
                return Color.Empty;
            }
        }

        /// <summary>
        /// A collapsible section: a trigger link with an image and a "Details" label, a content
        /// panel, and an extender that toggles the content and starts collapsed. As a naming
        /// container, it keeps the fixed child IDs distinct between instances.
        /// </summary>
        private class AdditionalDataPanel : Panel, INamingContainer
        {
            private const string defaultCssClass = "opDescrViewer-addDataPnl";
            private const string triggerPanelCssClass = "opDescrViewer-addDataPnl-tPnl";
            private const string contentPanelCssClass = "opDescrViewer-addDataPnl-cPnl";

            private Panel triggerPanel;
            private Panel contentPanel;

            protected override void CreateChildControls()
            {
                triggerPanel = new Panel();
                triggerPanel.ID = "TriggerPnl";
                this.Controls.Add(triggerPanel);
                triggerPanel.CssClass = triggerPanelCssClass;

                HyperLink link = new HyperLink();
                link.ID = "TriggerLnk";
                triggerPanel.Controls.Add(link);
                // The href does nothing when clicked; expanding and collapsing is left to the
                // extender.
                link.NavigateUrl = "javascript:{}";
                link.CssClass = "link";

                Image image = new Image();
                image.ID = "TriggerImg";
                link.Controls.Add(image);
                image.ImageUrl = CommonImages.BuildImageUrl("plus.png");

                Label label = new Label();
                label.ID = "TriggerLbl";
                link.Controls.Add(label);
                label.Text = global::Resources.Strings.Details;

                contentPanel = new Panel();
                contentPanel.ID = "ContentPnl";
                this.Controls.Add(contentPanel);
                contentPanel.CssClass = contentPanelCssClass;

                // The extender refers to the image, label, link and content panel by their server
                // IDs inside this naming container. Collapsed and expanded texts are the same
                // string, so the label text never changes.
                CollapsiblePanelExtender extender = new CollapsiblePanelExtender();
                extender.ID = "CPnlEx";
                this.Controls.Add(extender);
                extender.Collapsed = true;
                extender.CollapsedImageUrl = CommonImages.BuildImageUrl("plus.png");
                extender.ExpandedImageUrl = CommonImages.BuildImageUrl("minus.png");
                extender.ImageElementID = image.ID;
                extender.TextLabelID = label.ID;
                extender.TriggerElementID = link.ID;
                extender.TargetControlID = contentPanel.ID;
                extender.CollapsedText = global::Resources.Strings.Details;
                extender.ExpandedText = global::Resources.Strings.Details;
            }

            protected override void BuildCssClass(StringBuilder cssClassBuilder)
            {
                if (cssClassBuilder == null)
                {
                    throw new ArgumentNullException("cssClassBuilder");
                }

                base.BuildCssClass(cssClassBuilder);

                HtmlUtils.AddCssClass(cssClassBuilder,
                    defaultCssClass);
            }

            /// <summary>
            /// Ensures the children exist, so the parser can add content immediately after creating
            /// the panel.
            /// </summary>
            public Panel ContentPanel
            {
                get
                {
                    this.EnsureChildControls();
                    return contentPanel;
                }
            }
        }

        /// <summary>
        /// A titled group: a label followed by a content panel that receives the group's nested
        /// content. Its children get automatic IDs.
        /// </summary>
        private class AdditionalDataGroupPanel : Panel, INamingContainer
        {
            private const string defaultCssClass = "opDescrViewer-addDataGroupPnl";
            private const string titleLabelCssClass = "opDescrViewer-addDataGroupPnl-tLbl";
            private const string contentPanelCssClass = "opDescrViewer-addDataGroupPnl-cPnl";

            private Label titleLabel;
            private Panel contentPanel;

            protected override void CreateChildControls()
            {
                titleLabel = new Label();
                this.Controls.Add(titleLabel);
                titleLabel.CssClass = titleLabelCssClass;

                contentPanel = new Panel();
                this.Controls.Add(contentPanel);
                contentPanel.CssClass = contentPanelCssClass;
            }

            protected override void BuildCssClass(StringBuilder cssClassBuilder)
            {
                if (cssClassBuilder == null)
                {
                    throw new ArgumentNullException("cssClassBuilder");
                }

                base.BuildCssClass(cssClassBuilder);

                HtmlUtils.AddCssClass(cssClassBuilder,
                    defaultCssClass);
            }

            /// <summary>
            /// Write-only, and the value is written into the label unencoded, so callers must
            /// encode it first, as ParseXml does.
            /// </summary>
            public string Title
            {
                set
                {
                    this.EnsureChildControls();
                    titleLabel.Text = value;
                }
            }

            public Panel ContentPanel
            {
                get
                {
                    this.EnsureChildControls();
                    return contentPanel;
                }
            }
        }
    }
}
