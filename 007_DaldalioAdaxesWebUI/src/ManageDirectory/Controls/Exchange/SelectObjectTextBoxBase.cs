/*
 * Implements a read-only text box that shows a chosen directory object's display text, while the
 * object's identifier travels in a separate hidden input named with the control's UniqueID.
 * DisplayObject sets both the identifier and the shown text, GetObject turns the identifier back
 * into an object reference, and LoadPostData reads the posted hidden field back into the
 * identifier. A select button is always added, and a clear button only when AllowEmpty is set. The
 * script descriptor passes the enabled state and button command names to the client component, and
 * control state carries the identifier across requests while the control is hidden.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using TextBox = Daldalio.Adaxes.Web.UI.Common.Controls.TextBox;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
    /// <summary>
    /// Validators attached to this control check the Value property, which is the identifier rather
    /// than the shown text.
    /// </summary>
    [ValidationProperty("Value")]
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/SelectObjectTextBoxBase.js")]
    [RequiredScript(typeof(BalloonExtender))]
    [ClientScriptComponentType("Daldalio.Adaxes.SelectObjectTextBoxBase")]
    public class SelectObjectTextBoxBase : ScriptControlBase, ISelectObjectTextBoxBase, INamingContainer, IPostBackDataHandler
    {
        #region Constants
        private const string DefaultCssClass = "sObjTBoxBase";
        private const string TextBoxCssClass = "sObjTBoxBase-tBox";
        private const string TextBoxNoEmptyCssClass = "sObjTBoxBase-tBox-noEmpty";
        private const string ValueFieldCssClass = "sObjTBoxBase-valField";
        #endregion

        #region Fields

        /// <summary>
        /// Child text box that holds only the display text; the identifier is kept in the value
        /// field and rendered separately.
        /// </summary>
        private Daldalio.Adaxes.Web.UI.Common.Controls.ExtendedTextBox valueTextBox;
        private ExtendedTextBoxButtonInfo selectButton;
        /// <summary>
        /// Stays null until OnPreRender runs with AllowEmpty set.
        /// </summary>
        private ExtendedTextBoxButtonInfo clearButton;
        private bool allowEmpty;
        /// <summary>
        /// Identifier of the selected object; GetObject treats null or empty as no selection.
        /// </summary>
        private string value;
        #endregion
        #region Constructor
        public SelectObjectTextBoxBase()
        {
        }

        #endregion
        #region Implementation of ISelectObjectTextBoxBase

        string ISelectObjectTextBoxBase.Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        string ISelectObjectTextBoxBase.DisplayValue
        {
            get { return DisplayValue; }
            set { DisplayValue = value; }
        }

        void ISelectObjectTextBoxBase.DisplayObject(IAdmObjectReference objectReference)
        {
            DisplayObject(objectReference);
        }

        AdmObjectReference ISelectObjectTextBoxBase.GetObject()
        {
            return GetObject();
        }
        #endregion
        #region Implementation of IPostBackDataHandler

        /// <summary>
        /// Returns true only when the posted identifier differs from the current one, and replaces
        /// it in that case. A missing key yields null, which counts as a change whenever a value
        /// was set.
        /// </summary>
        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            if (postDataKey == null) throw new ArgumentNullException("postDataKey");
            if (postCollection == null) throw new ArgumentNullException("postCollection");

            string post = postCollection[postDataKey];
            if (post != value)
            {
                value = post;
                return true;
            }
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        #endregion
        /// <summary>
        /// The enabled state is stored on the inner text box, not on this control, and
        /// BuildScriptDescriptor sends it to the client.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                EnsureChildControls();
                return valueTextBox.Enabled;
            }
            set
            {
                EnsureChildControls();
                this.valueTextBox.Enabled = value;
            }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override bool IsClientSideInjectionEnabled
        {
            get { return true; }
        }

        #region Page Overridable Methods

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            //This is required in case the text box is not visible.
            //In this case valueField.Text will be lost.
            Page.RegisterRequiresControlState(this);
        }

        [SuppressMessage("Microsoft.Portability", "CA1903:UseOnlyApiFromTargetedFramework", MessageId = "System.Web.UI.Page.RegisterRequiresControlState", Justification = "The execution comes here only if ASP.NET version is 2+.")]
        protected override object SaveControlState()
        {
            // Saves only when the control is hidden and holds an identifier; otherwise nothing is
            // stored, and the posted hidden field supplies the value.
            if (!Visible && !string.IsNullOrEmpty(value))
            {
                return value;
            }
            return null;
        }

        protected override void LoadControlState(object savedState)
        {
            // A null state means nothing was saved, so the current value is kept.
            if (savedState != null)
            {
                value = (string)savedState;
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            valueTextBox = new Daldalio.Adaxes.Web.UI.Common.Controls.ExtendedTextBox();
            this.Controls.Add(valueTextBox);

            // The select button is always present; BuildScriptDescriptor later sends its command
            // name to the client.
            selectButton = new ExtendedTextBoxButtonInfo("openDialog", 0, Strings.Edit);
            selectButton.DisabledIconIndex = 1;
            valueTextBox.Buttons.Add(selectButton);

            valueTextBox.ButtonWidth = 19;
            // Read-only so the user cannot type into the shown text; it is filled through
            // DisplayValue.
            valueTextBox.ReadOnly = true;
            valueTextBox.CssClass = TextBoxCssClass;
        }

        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null) throw new ArgumentNullException("descriptor");
            base.BuildScriptDescriptor(descriptor);

            descriptor.AddProperty("enabled", valueTextBox.Enabled);
            descriptor.AddProperty("selectCommandName", selectButton.CommandName);
            // clearButton exists only if OnPreRender ran with AllowEmpty set, so the clear command
            // name is sent only in that case.
            if (clearButton != null)
            {
                descriptor.AddProperty("clearCommandName", clearButton.CommandName);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The buttons are decided here at pre-render, so AllowEmpty must be set before this
            // stage to have any effect. The clear button is added before the base OnPreRender
            // call.
            if (allowEmpty)
            {
                clearButton = new ExtendedTextBoxButtonInfo("clear", 2, Strings.Clear);
                clearButton.DisabledIconIndex = 3;
                valueTextBox.Buttons.Add(clearButton);
            }
            else
            {
                valueTextBox.CssClass += " " + TextBoxNoEmptyCssClass;
            }

            base.OnPreRender(e);
        }
        #endregion

        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null) throw new ArgumentNullException("cssClassBuilder");
            base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
            HtmlUtils.AddCssClass(cssClassBuilder, "inline-block");
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (writer == null) throw new ArgumentNullException("writer");

            // The hidden input is written before the child text box and named with UniqueID, the
            // key under which LoadPostData later finds the identifier.
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Class, ValueFieldCssClass);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, value);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();

            base.RenderContents(writer);
        }

        #region Properties
        /// <summary>
        /// Gets or sets a value indicating whether it is allowed to set this text box empty
        /// (empty in sense of there is no Value set).
        /// </summary>
        public bool AllowEmpty
        {
            get { return allowEmpty; }
            set { allowEmpty = value; }
        }

        public ExtendedTextBox ValueTextBox
        {
            get
            {
                EnsureChildControls();
                return valueTextBox;
            }
        }

        /// <summary>
        /// Holds only the shown text; setting it does not change Value.
        /// </summary>
        public string DisplayValue
        {
            get
            {
                EnsureChildControls();
                return valueTextBox.Text;
            }
            set
            {
                EnsureChildControls();
                valueTextBox.Text = value;
            }
        }

        public string Value
        {
            // Plain field access without EnsureChildControls, since the identifier does not depend
            // on child controls.
            get { return value; }
            set { this.value = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// With a reference, Value becomes its identifier and the shown text comes from
        /// BuildDisplayValue. With null, both are set to empty strings, so GetObject then returns
        /// null.
        /// </summary>
        public void DisplayObject(IAdmObjectReference objectReference)
        {
            if (objectReference != null)
            {
                Value = objectReference.Identifier;
                var directoryObjectReference = new DirectoryObjectReference(objectReference);
                DisplayValue = BuildDisplayValue(directoryObjectReference);
            }
            else
            {
                Value = String.Empty;
                DisplayValue = String.Empty;
            }
        }

        /// <summary>
        /// Returns null when Value is null or empty, otherwise a new reference built from the
        /// stored identifier; for example, after DisplayObject(null) this yields null.
        /// </summary>
        public AdmObjectReference GetObject()
        {
            AdmObjectReference objectReference = null;
            if (!String.IsNullOrEmpty(Value))
            {
                objectReference = new AdmObjectReference(Value);
            }
            return objectReference;
        }
        #endregion
        
        /// <summary>
        /// Derived controls can override this to change the shown text; the default uses the
        /// reference's Name.
        /// </summary>
        protected virtual string BuildDisplayValue(DirectoryObjectReference directoryObjectReference)
        {
            return directoryObjectReference.Name;
        }
    }
}
