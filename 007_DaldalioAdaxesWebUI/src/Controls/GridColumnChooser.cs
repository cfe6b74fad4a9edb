namespace Daldalio.Adaxes.Web.UI.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Security.Permissions;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Web.UI.Core;

    /// <summary>
    /// Provides ability for a user to select the columns that to be displayed
    /// in the related grid. It is automatically synchronized with the grid columns
    /// and spans the panel displayed over the grid.
    /// </summary>
    [ClientScriptComponentType("Daldalio.Adaxes.GridColumnChooserControl")]
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/Controls/GridColumnChooserControl.js")]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class GridColumnChooser : RollupButton, IPostBackEventHandler
    {
        /// <summary>
        /// Title panel of the control.
        /// </summary>
        private Panel titlePanel;

        /// <summary>
        /// Panel, containing <see cref="CheckBox"/> controls.
        /// </summary>
        private Panel checkBoxesPanel;

        /// <summary>
        /// The footer panel.
        /// </summary>
        private Panel footerPanel;

        /// <summary>
        /// OK button of the control.
        /// </summary>
        private Button okButton;

        /// <summary> 
        /// Cancel button of the control.
        /// </summary>
        private HtmlInputButton cancelButton;

        /// <summary>
        /// Related grid.
        /// </summary>
        private ScriptGridView parentGrid;

        /// <summary>
        /// List of all grid <see cref="CheckBox"/> controls.
        /// </summary>
        private List<CheckBox> checkBoxes;

        /// <summary>
        /// When implemented by a class, it signals the server control to process the
        /// passed argument.
        /// </summary>
        /// <param name="eventArgument">A <see cref="String"/> that represents an optional event argument to
        /// be passed to the event handler.</param>
        /// <remarks>
        /// Since we explicitly call the <see cref="RaiseBubbleEvent" /> metod in this class
        /// (which is a technique used to prevent the actual postback to the server
        /// if it is a postback-generating event), we need to explicitly call the
        /// <see cref="RaiseBubbleEvent"/> when the event comes from the client.
        /// </remarks>
        public void RaisePostBackEvent(string eventArgument)
        {
            // A postback raised from client script arrives here rather than through the OK
            // button's Click, so the bubble is raised again to reach the same handlers the OK
            // button reaches.
            RaiseBubbleEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the parent grid.
        /// </summary>
        /// <value>The parent grid.</value>
        public ScriptGridView ParentGrid
        {
            // Must be set before OnInit runs, because OnInit throws when it is null and builds one
            // checkbox per selective column from it.
            get { return parentGrid; }
            set { parentGrid = value; }
        }

        /// <summary>
        /// Gets or sets title panel cascading style sheet (CSS) class to be rendered
        /// for the server control on the client.
        /// </summary>
        /// <value>The title panel CSS class.</value>
        public string TitlePanelCssClass
        {
            // The CSS accessors call EnsureChildControls first because the panels and buttons
            // exist only after PopulateContentPanel has run; setting a class from markup before
            // that would otherwise dereference null.
            get
            {
                EnsureChildControls();

                return titlePanel.CssClass;
            }
            set
            {
                EnsureChildControls();

                titlePanel.CssClass = value;
            }
        }

        /// <summary>
        /// Gets or sets panel with checkboxes cascading style sheet (CSS) class
        /// to be rendered for the server control on the client.
        /// </summary>
        /// <value>The panel with checkboxes CSS class.</value>
        public string CheckBoxesPanelCssClass
        {
            get
            {
                EnsureChildControls();

                return checkBoxesPanel.CssClass;
            }
            set
            {
                EnsureChildControls();

                checkBoxesPanel.CssClass = value;
            }
        }

        /// <summary>
        /// Gets or sets the cascading style sheet (CSS) class
        /// that to be rendered for the server control's footer
        /// on the client.
        /// </summary>
        /// <value>The footer panel CSS class.</value>
        [DefaultValue("")]
        public string FooterPanelCssClass
        {
            get
            {
                EnsureChildControls();

                return footerPanel.CssClass;
            }
            set
            {
                EnsureChildControls();

                footerPanel.CssClass = value;
            }
        }

        /// <summary>
        /// Gets or sets the cascading style sheet (CSS) class rendered by the related
        /// webserver control on the client.
        /// </summary>
        /// <value>The OK button's CSS class.</value>
        [DefaultValue("")]
        public string OkButtonCssClass
        {
            get
            {
                EnsureChildControls();

                return okButton.CssClass;
            }
            set
            {
                EnsureChildControls();

                okButton.CssClass = value;
            }
        }

        /// <summary>
        /// Gets or sets the cascading style sheet (CSS) class rendered by the related
        /// webserver control on the client.
        /// </summary>
        /// <value>The cancel button's CSS class.</value>
        [DefaultValue("")]
        public string CancelButtonCssClass
        {
            get
            {
                EnsureChildControls();

                // The cancel button is an HtmlInputButton, which has no CssClass property, so the
                // class goes through the raw "class" attribute.
                return cancelButton.Attributes["class"];
            }
            set
            {
                EnsureChildControls();

                cancelButton.Attributes["class"] = value;
            }
        }

        /// <summary>
        /// Synchronizes the checkboxes with grid columns.
        /// </summary>
        internal void SyncronizeColumnsWithCheckBoxes()
        {
            // checkBoxes is null until OnInit has run, in which case there is nothing to sync.
            if (checkBoxes != null)
            {
                for (int i = 0; i < checkBoxes.Count; i++)
                {
                    CheckBox checkBox = checkBoxes[i];

                    int index;
                    // Each checkbox ID is the grid column index written in invariant culture by
                    // OnInit, for example "3" for Columns[3]; IDs that do not parse or fall
                    // outside the current column range are skipped rather than throwing.
                    if (int.TryParse(checkBox.ID, NumberStyles.Integer, CultureInfo.InvariantCulture, out index) && (index >= 0) && (index < parentGrid.Columns.Count))
                    {
                        // Visibility is written only when it differs, so columns whose state is
                        // unchanged are not touched.
                        if (parentGrid.Columns[index].Visible != checkBox.Checked)
                        {
                            parentGrid.Columns[index].Visible = checkBox.Checked;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Binds a data source to the control and all its child controls.
        /// </summary>
        public override void DataBind()
        {
            // Text and Checked are refreshed from the grid columns here, while the checkboxes
            // themselves were created in OnInit.
            base.DataBind();

            for (int i = 0; i < parentGrid.Columns.Count; i++)
            {
                DataControlField column = parentGrid.Columns[i];

                IGridColumn gridColumn = column as IGridColumn;

                if ((gridColumn != null) && (gridColumn.IsSelective))
                {
                    // FindControl relies on the same index-as-ID rule as OnInit; a column that
                    // became selective after OnInit has no checkbox and is skipped.
                    CheckBox checkbox = (CheckBox)FindControl(i.ToString(CultureInfo.InvariantCulture));
                    if (checkbox != null)
                    {
                        checkbox.Text = gridColumn.Title;
                        checkbox.Checked = column.Visible;
                    }
                }
            }

            // Sort checkboxes
            checkBoxes.Sort(ComparerCheckBoxes);

            // The panel is emptied and rebuilt so that the wrapper panels follow the new sorted
            // order; rebuilding without clearing would add every checkbox a second time.
            checkBoxesPanel.Controls.Clear();
            InsertCheckBoxPanels();
        }

        /// <summary>
        /// Comparer used to sort checkboxes.
        /// </summary>
        /// <param name="x">First checkbox.</param>
        /// <param name="y">Second checkbox.</param>
        /// <returns>Integer with sign like:
        /// negative integer --- if x is less than y;
        /// zero --- if x is equal to y;
        /// positive integer --- if x is greater than y.
        /// </returns>
        private static int ComparerCheckBoxes(CheckBox x, CheckBox y)
        {
            // Checked items sort before unchecked ones, and within each group they sort by their
            // text in the current culture, for example checked "Name", checked "Phone", then
            // unchecked "Email".
            if (x.Checked && (!y.Checked))
            {
                return -1;
            }
            else if ((!x.Checked) && y.Checked)
            {
                return 1;
            }
            else
            {
                return StringComparer.CurrentCulture.Compare(x.Text, y.Text);
            }
        }

        /// <summary>
        /// Creates child controls and inserts them to parent.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // Checkboxes are created during Init, before view state and posted values load, so
            // their checked state can be restored on postback; the IDs must stay the same between
            // requests.
            base.OnInit(e);

            // Validate properties
            if (parentGrid == null)
            {
                // ParentGrid is required; the exception names the property and this control's
                // ClientID.
                string message = global::Resources.Strings.RequiredPropertyIsNotSpecifiedTemplate;

                message = ExceptionHelper.FormatMessage(message, "ParentGrid", ClientID);

                throw new InvalidOperationException(message);
            }

            checkBoxes = new List<CheckBox>();
            for (int i = 0; i < parentGrid.Columns.Count; i++)
            {
                DataControlField column = parentGrid.Columns[i];

                IGridColumn gridColumn = column as IGridColumn;

                if ((gridColumn != null) && (gridColumn.IsSelective))
                {
                    CheckBox checkBox = new CheckBox();
                    // The column index doubles as the ID and is later read back by
                    // SyncronizeColumnsWithCheckBoxes and DataBind.
                    checkBox.ID = i.ToString(CultureInfo.InvariantCulture);

                    checkBoxes.Add(checkBox);
                }
            }

            // The first placement is in grid column order; DataBind later reorders them.
            InsertCheckBoxPanels();
        }

        /// <summary>
        /// Populates the content panel.
        /// </summary>
        /// <remarks>
        /// Content panel is an actual dialog box, being extended by the <see cref="RollupButton"/>
        /// class to pop up over the button.
        /// </remarks>
        protected override void PopulateContentPanel()
        {
            // The IDs given here are used to build the client IDs that BuildScriptDescriptor
            // passes to the client script.
            titlePanel = new Panel();
            titlePanel.ID = "titlePanel";
            titlePanel.Controls.Add(new LiteralControl(global::Resources.Strings.AddRemoveColumn));
            this.ContentPanel.Controls.Add(titlePanel);

            checkBoxesPanel = new Panel();
            checkBoxesPanel.ID = "CheckBoxesPanel";
            this.ContentPanel.Controls.Add(checkBoxesPanel);

            footerPanel = new Panel();
            this.ContentPanel.Controls.Add(footerPanel);

            okButton = new Button();
            okButton.ID = "OkBtn";
            okButton.Text = global::Resources.Strings.Ok;
            this.okButton.Click += new EventHandler(this.OkButton_Click);
            footerPanel.Controls.Add(okButton);

            // Cancel is a plain HTML input with no server Click handler, so pressing it never
            // causes a postback from this button.
            cancelButton = new HtmlInputButton();
            cancelButton.ID = "CancelBtn";
            cancelButton.Value = global::Resources.Strings.Cancel;
            footerPanel.Controls.Add(cancelButton);
        }

        /// <summary>
        /// Handles the Click event of the OkButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OkButton_Click(object sender, EventArgs e)
        {
            // The click is bubbled up to parent controls instead of exposing an event of its own,
            // so a containing control can apply the selection.
            RaiseBubbleEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Inserts the check box panels.
        /// </summary>
        private void InsertCheckBoxPanels()
        {
            // Each checkbox gets its own wrapping panel, which renders as a div and so puts one
            // checkbox per line.
            for (int i = 0; i < checkBoxes.Count; i++)
            {
                CheckBox checkBox = checkBoxes[i];

                Panel panel = new Panel();
                panel.Controls.Add(checkBox);

                checkBoxesPanel.Controls.Add(panel);
            }
        }

        /// <summary>
        /// Builds the script descriptor.
        /// </summary>
        /// <param name="descriptor">The script descriptor.</param>
        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            base.BuildScriptDescriptor(descriptor);

            // The client component is given the element references for the panel and buttons,
            // along with the script statement that posts the form back to this control and raises
            // RaisePostBackEvent.
            descriptor.AddElementProperty("checkBoxesPanelElement", checkBoxesPanel.ClientID);
            descriptor.AddElementProperty("okButton", okButton.ClientID);
            descriptor.AddElementProperty("cancelButton", cancelButton.ClientID);
            descriptor.AddProperty("submitFormStatement", Page.ClientScript.GetPostBackEventReference(this, null));
        }
    }
}
