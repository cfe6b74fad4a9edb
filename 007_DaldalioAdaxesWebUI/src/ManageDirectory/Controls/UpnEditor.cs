/*
 * Splits a user principal name into an editable name box and a read-only box that shows the domain
 * suffix, all inside one div. The domain box always holds the suffix with a leading at sign:
 * DomainName adds it on set and strips it on get. Value joins the name to DomainName when the
 * typed name has no at sign. When an assigned UPN has a suffix other than DomainName, the whole
 * UPN goes into the name box instead. The client script component receives the client IDs of both
 * boxes.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    using System;
    using System.ComponentModel;
    using System.Security.Permissions;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Daldalio.Adaxes.Web.UI.Common;
    using Daldalio.Adaxes.Web.UI.Common.Controls;
    using TextBox = Daldalio.Adaxes.Web.UI.Common.Controls.TextBox;

    /// <summary>
    /// Validators attached to this control read the joined UPN from the Value property, not from
    /// either text box.
    /// </summary>
    [ClientScriptComponentType("Daldalio.Adaxes.UpnEditor")]
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [ValidationProperty("Value")]
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/UpnEditor.js")]
    public class UpnEditor : ScriptControlBase, INamingContainer
    {
        /// <summary>
        /// Separates the name from the suffix, and prefixes the text shown in the domain box.
        /// </summary>
        const char atChar = '@';

        private TextBox nameTextBox;
        private TextBox domainTextBox;
        
        [DefaultValue("")]
        public string DomainName
        {
            get
            {
                this.EnsureChildControls();
                if (String.IsNullOrEmpty(domainTextBox.Text))
                    return String.Empty;

                // Drops the leading at sign that the setter stores, so "@example.com" in the box
                // reads back as "example.com".
                return domainTextBox.Text.Substring(1);
            }
            set
            {
                this.EnsureChildControls();
                if (String.IsNullOrEmpty(value))
                    domainTextBox.Text = String.Empty;
                else
                    domainTextBox.Text = atChar + value;
            }
        }

        [DefaultValue("")]
        public string DomainTextBoxCssClass
        {
            get
            {
                this.EnsureChildControls();
                return domainTextBox.CssClass;
            }
            set
            {
                this.EnsureChildControls();
                domainTextBox.CssClass = value;
            }
        }

        public Unit DomainTextBoxWidth
        {
            get
            {
                this.EnsureChildControls();
                return domainTextBox.Width;
            }
            set
            {
                this.EnsureChildControls();
                domainTextBox.Width = value;
            }
        }

        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                // Sets the control itself first, then passes the same flag to both child boxes so
                // they are enabled or disabled together.
                base.Enabled = value;
                this.EnsureChildControls();
                nameTextBox.Enabled = value;
                domainTextBox.Enabled = value;
            }
        }

        [DefaultValue("")]
        public string NameTextBoxCssClass
        {
            get
            {
                this.EnsureChildControls();
                return nameTextBox.CssClass;
            }
            set
            {
                this.EnsureChildControls();
                nameTextBox.CssClass = value;
            }
        }

        public Unit NameTextBoxWidth
        {
            get
            {
                this.EnsureChildControls();
                return nameTextBox.Width;
            }
            set
            {
                this.EnsureChildControls();
                nameTextBox.Width = value;
            }
        }

        public string Value
        {
            get
            {
                this.EnsureChildControls();
                // Surrounding whitespace is trimmed first, so a name of only spaces gives an empty
                // Value.
                string name = nameTextBox.Text.Trim();
                if (String.IsNullOrEmpty(name))
                    return String.Empty;

                if (name.IndexOf(atChar) < 0)
                    return name + atChar + DomainName;

                return name;
            }
            set
            {
                this.EnsureChildControls();

                if (value == null)
                    value = String.Empty;

                // LastIndexOf splits at the final at sign, so everything before it counts as the
                // name even if it holds another at sign.
                int index = value.LastIndexOf(atChar);
                string name;
                string suffix = String.Empty;
                if (index >= 0)
                {
                    name = value.Substring(0, index);
                    // A trailing at sign leaves the suffix empty. It then matches only an empty
                    // DomainName.
                    if (index != value.Length - 1)
                        suffix = value.Substring(index + 1);
                }
                else
                {
                    name = value;
                    // A value with no at sign is taken as belonging to the current domain, so the
                    // comparison below always matches.
                    suffix = DomainName;
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(DomainName, suffix))
                {
                    nameTextBox.Text = name;
                }
                else
                {
                    nameTextBox.Text = value;
                    domainTextBox.Style[HtmlTextWriterStyle.Visibility] = "hidden";
                }
            }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }

        protected override bool IsClientSideInjectionEnabled
        {
            get
            {
                return true;
            }
        }

        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
                throw new ArgumentNullException("descriptor");

            base.BuildScriptDescriptor(descriptor);

            // Hands the client component the rendered IDs of both boxes, so the fields must
            // already exist when the descriptor is built.
            descriptor.AddElementProperty("nameTextBox", nameTextBox.ClientID);
            descriptor.AddElementProperty("domainTextBox", domainTextBox.ClientID);
        }

        protected override void CreateChildControls()
        {
            nameTextBox = new TextBox();
            nameTextBox.ID = "Name";
            nameTextBox.Style[HtmlTextWriterStyle.MarginRight] = "5px";
            this.Controls.Add(nameTextBox);

            domainTextBox = new TextBox();
            domainTextBox.ID = "Suffix";
            // Read-only, so users can edit only the name part and the suffix comes from
            // DomainName.
            domainTextBox.ReadOnly = true;
            this.Controls.Add(domainTextBox);
        }
    }
}
