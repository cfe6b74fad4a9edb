namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
    using System;
    using System.Text;
    using System.Web.UI;
    using global::Resources;
    using Daldalio.Adaxes.Web.UI.Common.Controls;
    using Daldalio.Adaxes.Web.Common.Controls;
    using Daldalio.Adaxes.Web.UI.Common;
    using Daldalio.Adaxes.Web.Utils;
    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Interop.Adsi.Exchange;
   
    /// <summary>
    /// Defines a user control that allows to select or unselect recipients that are allowed to send e-mail to a recipient
    /// </summary>
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/AcceptMessagesFromControl.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.AcceptMessagesFromControl")]
    public class AcceptMessagesFromControl : ScriptControlBase, INamingContainer
    {
        private const string DefaultCssClass = "acceptMsgFromCtrl";
        private const string sendersInOrgCssClass  = "sendersInOrgRB";
        private const string allSendersCssClass = "allSendersRB";
        private const string sendersInListCssClass = "sendersInListRB";
        private Panel radioButtonSetPanel;
        private RadioButton sendersInOrganisationRadioButton;
        private RadioButton allSendersRadioButton;
        private RadioButton sendersInListRadioButton;
        private SelectDirectoryObjectListBox listBox;
   
        /// <summary>
        /// Gets the type of tag that should be created.
        /// </summary>
        /// <value>Div</value>
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }
  
        /// <summary>
        /// Gets a value indicating whether content can be injected dynamically.
        /// </summary>
        /// <returns>true</returns>
        protected override bool IsClientSideInjectionEnabled
        {
            get
            {
                return true;
            }
        }
   
        /// <summary>
        /// Initializes child controls.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
  
            //radio button set
            this.radioButtonSetPanel = new Panel();
            this.Controls.Add(this.radioButtonSetPanel);

            this.sendersInOrganisationRadioButton = new RadioButton();
            this.sendersInOrganisationRadioButton.ID = "insideOrgRB";
            this.AddRadioButton(this.radioButtonSetPanel, this.sendersInOrganisationRadioButton, ManageDirectoryStrings.OnlySendersInsideMyOrganization);
            // The option class is appended after AddRadioButton because that method resets
            // CssClass to "radioBtn".
            this.sendersInOrganisationRadioButton.CssClass += " " +AcceptMessagesFromControl.sendersInOrgCssClass;

            this.allSendersRadioButton = new RadioButton();
            // The CSS class constant doubles as the control ID here, so renaming the constant also
            // changes the client ID.
            this.allSendersRadioButton.ID = AcceptMessagesFromControl.allSendersCssClass;
            this.AddRadioButton(this.radioButtonSetPanel, this.allSendersRadioButton, ManageDirectoryStrings.AllSenders);
            this.allSendersRadioButton.CssClass += " " + AcceptMessagesFromControl.allSendersCssClass;

            this.sendersInListRadioButton = new RadioButton();
            this.sendersInListRadioButton.ID = AcceptMessagesFromControl.sendersInListCssClass;
            this.AddRadioButton(this.radioButtonSetPanel, this.sendersInListRadioButton, ManageDirectoryStrings.OnlySendersInList);
            this.sendersInListRadioButton.CssClass += " " + AcceptMessagesFromControl.sendersInListCssClass;
          
            //list box
            this.listBox = new SelectDirectoryObjectListBox();
            this.listBox.ID = "listBox";
            this.Controls.Add(this.listBox);
            // Resolved against this control's location, so the dialog URL stays correct wherever
            // the control is placed.
            this.listBox.DialogPage = this.ResolveClientUrl("~/SelectObject.aspx");
            this.listBox.DialogMultipleSelection = true;
            this.listBox.DialogFooterPanelVisible = true;
            this.listBox.SearchOnlyInCurrentForest = false;
            this.listBox.LdapFilter = "mailrecipientsinexchange";
            this.listBox.DialogTitle = ManageDirectoryStrings.SelectSenderCaption;
            this.listBox.PageControlTitle = ManageDirectoryStrings.SelectSenderTitle;
            // These extra properties are requested for every selected sender, so the list items
            // carry GUID, mail and UPN.
            this.listBox.AdditionalProperties = new string[] { "objectGuid", "mail", "userPrincipalName" };

            this.listBox.TableWidth = 520;
            this.listBox.ShowHeader = true;
            this.listBox.ItemNameColumnTitle = ManageDirectoryStrings.Sender;
            // The parent column is added after the built-in item name column, giving the order
            // sender then parent.
            ListBoxColumn parentColumn = new ListBoxColumn("parent", ManageDirectoryStrings.Parent, 1);
            this.listBox.Columns.Add(parentColumn);
            // Validation makes an empty sender list an error, using the message and description
            // set below.
            this.listBox.ValidationEnabled = true;
            this.listBox.EmptyListErrorMessage = ManageDirectoryStrings.NoSenderSpecified;
            this.listBox.EmptyListErrorDescription = ManageDirectoryStrings.SpecifySenders;

        }

        /// <summary>
        /// Builds the CSS class.
        /// </summary>
        /// <param name="cssClassBuilder">The CSS class builder.</param>
        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            #region Contract
            if (cssClassBuilder == null)
            {
                throw new ArgumentNullException("cssClassBuilder");
            }
            #endregion

            base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, AcceptMessagesFromControl.DefaultCssClass);
        }


        /// <summary>
        /// Gets or sets the target directory object for which the control allows to accept messages
        /// </summary>
        /// <returns>Target directory object</returns>
        public BoundDirectoryObjectInfo TargetObject
        {
            // Both accessors go through EnsureChildControls because the value is stored on the
            // list box, which exists only after child controls are created.
            get
            {
                EnsureChildControls();
                return this.listBox.TargetObject;
            }

            set
            {
                EnsureChildControls();
                this.listBox.TargetObject = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the validation group for embedded controls postbacks.
        /// </summary>
        /// <returns>Validation group.</returns>
        public string ValidationGroup
        {
            get
            {
                EnsureChildControls();
                return this.listBox.ValidationGroup; 
            }
            set 
            {
                EnsureChildControls();
                this.listBox.ValidationGroup = value; 
            }
        }

        /// <summary>
        /// Gets control that represents option that allows to accept messages from senders inside organization 
        /// </summary>
        public RadioButton SendersInOrganisationRadioButton
        {
            get
            {
                EnsureChildControls();
                return this.sendersInOrganisationRadioButton;
            }
        }
        
        /// <summary>
        /// Gets control that represents option that allows to accept messages from any sender
        /// </summary>
        public RadioButton AllSendersRadioButton
        {
            get
            {
                EnsureChildControls();
                return this.allSendersRadioButton;
            }
        }

        /// <summary>
        /// Gets control that represents option that allows to accept messages only from specified senders list
        /// </summary>
        public RadioButton SendersInListRadioButton
        {
            get
            {
                EnsureChildControls();
                return this.sendersInListRadioButton;
            }
        }

        /// <summary>
        /// Gets control to display the list of senders
        /// </summary>
        public SelectDirectoryObjectListBox ListBox
        {
            get
            {
                EnsureChildControls();
                return this.listBox;
            }
        }
       
        /// <summary>
        /// Every option gets its own wrapping panel so each renders on its own line; all three
        /// share one group name.
        /// </summary>
        private void AddRadioButton(Panel panel, RadioButton radioButton, string title)
        {
            Panel p = new Panel();
            panel.Controls.Add(p);
            p.Controls.Add(radioButton); 
            // Using UniqueID as the group name makes the three buttons mutually exclusive within
            // this instance only, so several instances on one page do not interfere.
            radioButton.GroupName = this.UniqueID; 
            radioButton.Text =  title;
            // Overwrites any CSS class set earlier, which is why callers append their
            // option-specific class only after this method returns.
            radioButton.CssClass = "radioBtn";
        }

        /// <summary>
        /// Office 365 targets get a different LDAP filter; every other version resets to the
        /// default, so calling this again with a new version switches back correctly.
        /// </summary>
        public void ApplyExchangeVersionRestrictions(ADM_EXCHANGE_VERSION exchangeVersion)
        {
            EnsureChildControls();

            if (exchangeVersion ==  ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE)
            {
                this.listBox.LdapFilter = "o365mailrecipientsinexchange";
                return;
            }
               
            this.listBox.LdapFilter = "mailrecipientsinexchange";
        }
    }
}
