namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    using Daldalio.Adaxes.Web.UI.Common;
    using Daldalio.Adaxes.Web.UI.Common.Controls;
    using System.Web.UI;
    using Daldalio.Adaxes.Web.Utils;
    using Daldalio.Adaxes.Web.Common.Controls;
    using Daldalio.Adaxes.Web.Common;

    /// <summary>
    /// Represents base class for controls that use a list in combination with buttons under it
    /// </summary>
    [ClientScriptComponentType("Daldalio.Adaxes.SelectObjectListBoxBase")]
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/SelectObjectListBoxBase.js")]
    public abstract class SelectObjectListBoxBase: ScriptControlBase, INamingContainer
    {
        /// <summary>
        /// Keeps the error balloon above neighbouring content when validation is enabled.
        /// </summary>
        private const int ValidatorBalloonExplicitZIndex = 5;
        private const string selectObjectListBoxCssClass = "selectObjectListBox";
        private const string listBoxPanelCssClass = "selectObjectListBox-listBoxPanel";
        private const string objectListBoxCssClass = "selectObjectListBox-listBox";
        private const string addButtonCssClass = "selectObjectListBox-addButton";
        private const string editButtonCssClass = "selectObjectListBox-editButton";
        private const string removeButtonCssClass = "selectObjectListBox-removeButton";
        private const string buttonPanelCssClass = "selectObjectListBox-buttonPanel";
        private BoundDirectoryObjectInfo targetObject;
        private ListBox objectListBox;
        private ClientButton addButton;
        private ClientButton editButton;
        private ClientButton removeButton;
        private CustomValidator validator;
        private ValidatorCalloutExtender extender;
  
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

        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            #region Contract
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }
            #endregion

            base.BuildScriptDescriptor(descriptor);

            // The client component is told about a disabled state only; by default it is treated
            // as enabled.
            if (!this.IsEnabled)
            {
                descriptor.AddProperty("enabled", false);
            }
        }

        /// <summary>
        /// Initializes child controls.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            #region ObjectListBoxPanel
            Panel listBoxPanel = new Panel();
            this.Controls.Add(listBoxPanel);
            // The button panel is nested inside this same panel, so the buttons render together
            // with the list.
            listBoxPanel.CssClass = SelectObjectListBoxBase.listBoxPanelCssClass + " inline-block";

            this.objectListBox = new ListBox();
            this.objectListBox.ID = "ObjLBox";
            listBoxPanel.Controls.Add(this.objectListBox);
            this.objectListBox.CssClass = SelectObjectListBoxBase.objectListBoxCssClass + " pane";
            this.objectListBox.ShowHeader = false;
            this.objectListBox.ShowIcons = true;
            this.objectListBox.AllowMultipleSelection = true;
            // These sizes are defaults; TableWidth and TableHeight replace them with pixel values.
            this.objectListBox.Height = 100;
            this.objectListBox.Width = 250;
            #endregion
            
            #region ButtonPanel
            Panel buttonPanel = new Panel();
            listBoxPanel.Controls.Add(buttonPanel);
            buttonPanel.CssClass = SelectObjectListBoxBase.buttonPanelCssClass;

            this.addButton = new ClientButton();
            this.addButton.ID = "addButton";
            buttonPanel.Controls.Add(this.addButton);
            this.addButton.Text = global::Resources.Strings.Add;
            this.addButton.CssClass = "button " + SelectObjectListBoxBase.addButtonCssClass;

            this.editButton = new ClientButton();
            this.editButton.ID = "editButton";
            buttonPanel.Controls.Add(this.editButton);
            this.editButton.Text = global::Resources.Strings.Edit;
            this.editButton.CssClass = "button " + SelectObjectListBoxBase.editButtonCssClass;

            this.removeButton = new ClientButton();
            this.removeButton.ID = "removeButton";
            buttonPanel.Controls.Add(this.removeButton);
            this.removeButton.Text = global::Resources.Strings.Remove;
            this.removeButton.CssClass = "button " + SelectObjectListBoxBase.removeButtonCssClass;
            #endregion
        }

        /// <summary>
        /// The validator is created here, not in CreateChildControls, so the ValidationEnabled and
        /// message values set after creation are the ones used.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            if (this.ValidationEnabled)
            {
                AddValidator(this.objectListBox);
                // The extender field is assigned only inside AddValidator, so this line must stay
                // inside the same branch.
                extender.BalloonExplicitZIndex = SelectObjectListBoxBase.ValidatorBalloonExplicitZIndex;

            }

            // Applied at pre-render so a late change to EditButtonVisible still takes effect.
            this.editButton.Visible = EditButtonVisible;
            
            base.OnPreRender(e);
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

            HtmlUtils.AddCssClass(cssClassBuilder, SelectObjectListBoxBase.selectObjectListBoxCssClass);
        }


        /// <summary>
        /// Adds the HTML attributes and styles that need to be rendered.
        /// </summary>
        /// <param name="writer">Markup writer.</param>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            #region Contract
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            #endregion

            // The base renders with Enabled forced to true, so no disabled attribute is written on
            // the outer element. The real value is put back straight after; the disabled state
            // reaches the client through the script descriptor instead.
            bool isEnabled = this.Enabled;
            this.Enabled = true;

            base.AddAttributesToRender(writer);

            this.Enabled = isEnabled;
        }

        /// <summary>
        /// Gets or sets a target object that loads entries from a list.
        /// </summary>
        /// <returns>Target object.</returns>
        public BoundDirectoryObjectInfo TargetObject
        {
            get
            {
                return this.targetObject;
            }
            set
            {
                this.targetObject = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether "Edit" button is visible
        /// </summary>
        /// <value>
        ///   <c>true</c> if "Edit" button is visible; otherwise, <c>false</c>.
        /// </value>
        public bool EditButtonVisible
        {
            get
            {
                // Defaults to false, so the Edit button is hidden unless it is turned on
                // explicitly.
                return ViewStateAccessor.GetValue<bool>("editButtonVisible", false);
            }

            set
            {
                ViewStateAccessor.SetValue("editButtonVisible", value);
            }
        }

        /// <summary>
        /// Gets or sets the width of the list, in pixels.
        /// </summary>
        /// <value>Table width.</value>
        public int TableWidth
        {
            get
            {
                EnsureChildControls();
                // Truncates the unit value to an int and ignores the unit type; the setter always
                // stores pixels.
                return (int) this.objectListBox.Width.Value;
            }
            set
            {
                EnsureChildControls();
                this.objectListBox.Width = System.Web.UI.WebControls.Unit.Pixel(value);
            }
        }

        /// <summary>
        /// Gets or sets the height of the list, in pixels.
        /// </summary>
        /// <value>Table height.</value>
        public int TableHeight
        {
            get
            {
                EnsureChildControls();
                return (int) this.objectListBox.Height.Value;
            }
            set
            {
                EnsureChildControls();
                this.objectListBox.Height = System.Web.UI.WebControls.Unit.Pixel(value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the list should show header.
        /// </summary>
        /// <value>
        /// true to show header, otherwise false.
        /// </value>
        public bool ShowHeader
        {
            get
            {
                EnsureChildControls();
                return this.objectListBox.ShowHeader;
            }
            set
            {
                EnsureChildControls();
                this.objectListBox.ShowHeader = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the list should show the object icons.
        /// </summary>
        /// <value>
        /// true to show icons, otherwise false.
        /// </value>
        public bool ShowIcons
        {
            get
            {
                EnsureChildControls();
                return this.objectListBox.ShowIcons;
            }
            set
            {
                EnsureChildControls();
                this.objectListBox.ShowIcons = value;
            }
        }

        /// <summary>
        /// Gets a collection that contains information about columns of the list.
        /// </summary>
        public IList<ListBoxColumn> Columns
        {
            get
            {
                EnsureChildControls();
                return this.objectListBox.Columns;
            }
        }

        /// <summary>
        /// Gets or sets the title of the Item Name column (the first column of the list).
        /// </summary>
        public string ItemNameColumnTitle
        {
            get
            {
                EnsureChildControls();
                return this.objectListBox.ItemNameColumnTitle;
            }
            set
            {
                EnsureChildControls();
                this.objectListBox.ItemNameColumnTitle = value;
            }
        }

        /// <summary>
        /// Gets or sets a message that will be displayed if the list is empty.
        /// </summary>
        /// <value>Message.</value>
        public string EmptyListMessage
        {
            get
            {
                EnsureChildControls();
                return this.objectListBox.EmptyListMessage;
            }
            set
            {
                EnsureChildControls();
                this.objectListBox.EmptyListMessage = value;
            }
        }

        /// <summary>
        /// Gets or sets the validation group for embedded controls postbacks.
        /// </summary>
        /// <returns>Validation group.</returns>
        public string ValidationGroup
        {
            // These view-state-backed values survive postbacks. They are read in OnPreRender, so
            // set them before then.
            get { return ViewStateAccessor.GetValue<string>("validationGroup", string.Empty); }
            set { ViewStateAccessor.SetValue("validationGroup", value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether validation is enabled.
        /// </summary>
        /// <value>true if validation should be performed</value>
        public bool ValidationEnabled
        {
            get { return ViewStateAccessor.GetValue<bool>("validationEnabled", false); }
            
            set { ViewStateAccessor.SetValue("validationEnabled", value); }
        }

        /// <summary>
        /// Gets or sets the error message that should be displayed if the emply emptylist validation.
        /// </summary>
        /// <value>The error message.</value>
        public string EmptyListErrorMessage
        {
            get { return this.ViewStateAccessor.GetValue<string>("emptyListErrorMessage", string.Empty); }

            set { this.ViewStateAccessor.SetValue("emptyListErrorMessage", value); }
        }

        /// <summary>
        /// Gets or sets the error description that should be displayed in an error balloon when the emply emptylist validation fails.
        /// </summary>
        /// <value>The error description.</value>
        public string EmptyListErrorDescription
        {
            get { return this.ViewStateAccessor.GetValue<string>("emptyListErrorDescription", string.Empty); }

            set { this.ViewStateAccessor.SetValue("emptyListErrorDescription", value); }
        }

        public IList<ListBoxItem> Items
        {
            get
            {
                EnsureChildControls();
                return this.objectListBox.Items;
            }
        }

        /// <summary>
        /// Adds the validator to the validation list
        /// </summary>
        /// <param name="controlToValidate">control that requires validation</param>
        private void AddValidator(Control controlToValidate)
        {
            // Runs once per pre-render while validation is on, adding a fresh validator and
            // extender each time.
            validator = new CustomValidator();
            validator.ID = controlToValidate.ID + "Val";
            validator.ControlToValidate = controlToValidate.ID;
            // No inline text is shown; the callout extender is the only visible sign of the error.
            validator.Display = System.Web.UI.WebControls.ValidatorDisplay.None;
            validator.SetFocusOnError = true;
            // Needed so the client function runs even when the list is empty; otherwise an empty
            // list would never be checked.
            validator.ValidateEmptyText = true;
            validator.ClientValidationFunction = "Daldalio.Adaxes.SelectObjectListBoxBase._validateEmptyList";
            validator.ValidationGroup = this.ValidationGroup;
            validator.ErrorMessage = EmptyListErrorMessage;
            
            this.Controls.Add(validator);

            extender = new ValidatorCalloutExtender();
            // Kept short on purpose, because the naming container adds the parent control IDs as a
            // prefix.
            extender.ID = validator.ID + "_Ex"; // this ID will be prefixed with parent controls IDs
            extender.TargetControlID = validator.ID;
            extender.Width = new System.Web.UI.WebControls.Unit(250, System.Web.UI.WebControls.UnitType.Pixel);
            extender.Position = BoxSide.Top;
            extender.ErrorDescription = EmptyListErrorDescription;
            
            this.Controls.Add(extender);
        }
    }
}
