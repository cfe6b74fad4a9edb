/*
 * Lists one operation's object type overrides and lets the user mark each type as hidden or, for
 * non-standard operations, shown in the other menu. Only types that have a customized form or view
 * get a row. SetData builds the rows: each row's Tag holds its override object, and each checkbox
 * state is a bool in a sub-item Tag. GetDataFromControl writes those Tags back into the same
 * override objects. Column widths are recomputed by TuneColumnsWidth on every size and layout
 * event, which also adds or removes the third column; the context menu follows whether that column
 * is present.
 */
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.Base;
using static Daldalio.Adaxes.Web.UI.Configuration.Controls.ListViewEx;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeOperations.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeOperations
{
    internal class ObjectViewsControl : BaseOperationTabPane
    {
        private ColumnHeader  objectTypeColumnHeader;
        private ColumnHeaderEx dontDisplayColumnHeader;
        private ColumnHeaderEx displayInOtherColumnHeader;
        /// <summary>
        /// Re-entrancy guard: resizing or adding columns inside TuneColumnsWidth can raise Layout
        /// or Resize, which would call it again.
        /// </summary>
        private bool tuneColumnsBusy;        
        /// <summary>
        /// Chooses the three-column layout when true and the two-column layout when false; SetData
        /// sets it from the operation type.
        /// </summary>
        private bool showColumnShowInOtherMenu = true;
        private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;

        private IContainer components;
        private Panel topPanel;
        private Panel midPanel;
        private Panel bottPanel;
        private Label customizeLabel;
        private Label label;
        private IconLabel iconLabel2;
        private ObjectTypeListView objectTypeListView;
        private ContextMenuStrip objectTypeListContextMenuStrip;
        private ListViewCopyStripMenuItem listViewCopyStripMenuItem1;
        private ListViewToggleStripMenuItem objectTypeListToggleDontDisplayMenuItem;
        private ListViewToggleStripMenuItem objectTypeListToggleDisplayInOtherMenuItem;

        public ObjectViewsControl()
        {
            InitializeComponent();
            InitControls();
        }

        /// <summary>
        /// Row Tags are the override objects placed there by SetData, so the settings are updated
        /// in place; rows whose Tag is not an override are skipped.
        /// </summary>
        public override void GetDataFromControl(WebInterfaceOperationSettings operation)
        {            
            foreach (ListViewItem item in objectTypeListView.Items)
            {
                WebInterfaceObjectTypeOperationOverrideSettings objType 
                    = item.Tag as WebInterfaceObjectTypeOperationOverrideSettings;
                if (objType != null)
                {
                    // Sub-item 1 stores "don't display", the inverse of Enabled. Convert.ToBoolean
                    // turns a null Tag into false, so an unset box means enabled.
                    objType.Enabled = !Convert.ToBoolean(
                        item.SubItems[1].Tag, CultureInfo.CurrentCulture);
                    var addOverride 
                        = objType as WebInterfaceObjectTypeAdditionalOperationOverrideSettings;
                    // Only additional-operation overrides were given a third sub-item in SetData,
                    // so index 2 is read only for them.
                    if (addOverride != null)
                    {
                        addOverride.DisplayInOther = Convert.ToBoolean(
                            item.SubItems[2].Tag, CultureInfo.CurrentCulture);
                    }
                }
            }
        }

        public override void SetData(WebInterfaceOperationSettings operation)
        {
            // Takes effect when the layout pass at the end of this method runs TuneColumnsWidth.
            showColumnShowInOtherMenu
                = !operation.OperationType.Has(WebInterfaceOperationType.Standard);
                    
            
            // The list is hidden and updates are batched so it is not redrawn once per added row.
            objectTypeListView.Visible = false;
            objectTypeListView.SuspendLayout();
            objectTypeListView.BeginUpdate();
            objectTypeListView.Items.Clear();

            var instance = WebInterfaceConfigurationManager.Instance;
            var schema = instance.GetServiceSchema(operation.ConfigurationType, e => { });
            // Names of object types with a customized form or view; overrides for any other type
            // get no row, compared case-insensitively below.
            var customizedTypeNames = instance
                .GetConfiguration(operation.ConfigurationType).ConfigurationSettings
                .ObjectTypesSettings.Items.Where(o => o.HasCustomizedFormOrView()).Select(o => o.Name).ToList();
            objectTypeListView.Initialize(operation.ConfigurationType, schema);
            
            foreach (var item in operation.ObjectTypeOverrides.Values)
            {
                var typeName = item.ObjectType;
                if (!customizedTypeNames.Contains(typeName, cmp))
                {
                    continue;
                }
                var lvItem = objectTypeListView.AddObjectTypeItem(typeName);
                // Keeping the override itself lets GetDataFromControl write the checkbox states
                // back without a lookup.
                lvItem.Tag = item;
                var lvSubItem = new ListViewItem.ListViewSubItem();
                // Stores the inverse of Enabled, e.g. Enabled false gives a checked "don't
                // display" box.
                lvSubItem.Tag = !item.Enabled;
                lvItem.SubItems.Add(lvSubItem);
                var override_ 
                    = item as WebInterfaceObjectTypeAdditionalOperationOverrideSettings;
                if (override_ != null)
                {
                    lvSubItem = new ListViewItem.ListViewSubItem();
                    lvSubItem.Tag = override_.DisplayInOther;
                    lvItem.SubItems.Add(lvSubItem);
                }
            }
            
            
            objectTypeListView.EndUpdate();
            objectTypeListView.ResumeLayout();
            // Raises Layout, so TuneColumnsWidth runs with the new showColumnShowInOtherMenu and
            // adds or drops the third column.
            objectTypeListView.PerformLayout();
            objectTypeListView.Visible = true;
            
        }

        private void InitControls()
        {
            objectTypeListView.UseCompatibleStateImageBehavior = false;
            
            // The width of 10 is a placeholder; TuneColumnsWidth sets the real widths.
            objectTypeColumnHeader = objectTypeListView.Columns.Add(Strings.columnObjectTypeText, 10);
            dontDisplayColumnHeader = objectTypeListView.AddColumn(Strings.columnHeaderDontDisplayText, 10,
                                              HorizontalAlignment.Center, true);
            displayInOtherColumnHeader = objectTypeListView.AddColumn(
                Strings.columnHeaderDisplayInOtherMenuText, 10, 
                HorizontalAlignment.Center, true);

            objectTypeListView.Items.Clear();            
            TuneColumnsWidth();  
        }
        
        private void TuneColumnsWidth()
        {
            // Size and layout handlers are wired in InitializeComponent, before InitControls
            // creates the headers, so the method waits until all three exist.
            if (objectTypeColumnHeader == null) return;
            if (dontDisplayColumnHeader == null) return;
            if (displayInOtherColumnHeader == null) return;
            if (tuneColumnsBusy) return;
             

            tuneColumnsBusy = true;

            objectTypeListView.SuspendLayout();
            objectTypeListView.BeginUpdate();
            // One percent of the client width. At width 400, part is 4. With three columns the
            // widths are 160, 97 and 143. With two columns they are 300 and 97.
            double part = objectTypeListView.ClientSize.Width/100.0;

            if (showColumnShowInOtherMenu)
            {
                objectTypeColumnHeader.Width = (int)(40 * part);
                dontDisplayColumnHeader.Width = (int)(25 * part - 3);
                // Re-adding appends the header, so it returns as column 2, the index the second
                // toggle menu item uses.
                if (!objectTypeListView.Columns.Contains(displayInOtherColumnHeader))
                {
                    objectTypeListView.Columns.Add(displayInOtherColumnHeader);
                }
                // The last column takes the remainder so the three widths add up to the full
                // client width.
                displayInOtherColumnHeader.Width = objectTypeListView.ClientSize.Width
                                                   - objectTypeColumnHeader.Width
                                                   - dontDisplayColumnHeader.Width;
            }
            else
            {
                if (objectTypeListView.Columns.Contains(displayInOtherColumnHeader))
                {
                    objectTypeListView.Columns.Remove(displayInOtherColumnHeader);
                }
                objectTypeColumnHeader.Width = (int)(75 * part);
                dontDisplayColumnHeader.Width = objectTypeListView.ClientSize.Width
                                                 - objectTypeColumnHeader.Width
                                                 - 3;
            }

            objectTypeListView.EndUpdate();
            objectTypeListView.ResumeLayout(true);
            tuneColumnsBusy = false;
        }

        /// <summary>
        /// Keeps "don't display" and "display in other" mutually exclusive: checking one clears the
        /// other. Rows with no third sub-item, and unchecking, are left alone. For example,
        /// checking sub-item 2 sets sub-item 1's Tag to false.
        /// </summary>
        private void objectTypeListView_SubItemChecked(object sender, SubItemCheckedEventArgs e)
        {
            if (e.Item.SubItems.Count<=2        //no override item
                || !Convert.ToBoolean(e.SubItem.Tag, CultureInfo.CurrentCulture)) // unchecking
                return;
            var checkedIndex = e.Item.SubItems.IndexOf(e.SubItem);
            for (int i = 1; i < 3; i++)
            {
                if(i!=checkedIndex)
                    e.Item.SubItems[i].Tag = false;

            }
        }

        private void objectTypeListView_SizeChanged(object sender, EventArgs e)
        {
            TuneColumnsWidth();
        }

        private void objectTypeListView_Layout(object sender, LayoutEventArgs e)
        {
            TuneColumnsWidth();
        }
        
        /// <summary>
        /// Resets the item texts each time, and shows the column-2 toggle only while that column is
        /// in the list.
        /// </summary>
        void objectTypeListContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            objectTypeListToggleDontDisplayMenuItem.Text = Strings.MenuItemDontDisplayText;
            objectTypeListToggleDisplayInOtherMenuItem.Text = Strings.MenuItemDisplayInOtherText;
            var items = objectTypeListContextMenuStrip.Items;
            if (objectTypeListView.Columns.Contains(displayInOtherColumnHeader))
            {
                if (!items.Contains(objectTypeListToggleDisplayInOtherMenuItem))
                    items.Add(objectTypeListToggleDisplayInOtherMenuItem);
            }
            else
            {
                if (items.Contains(objectTypeListToggleDisplayInOtherMenuItem))
                    items.Remove(objectTypeListToggleDisplayInOtherMenuItem);
            }
        }

        private void objectTypeListView_Resize(object sender, EventArgs e)
        {
            TuneColumnsWidth();
        }

        private void objectTypeListView_ClientSizeChanged(object sender, EventArgs e)
        {
            TuneColumnsWidth();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the panels, list and context menu from localized resources and wires the list
        /// events; the toggle items' ColumnIndex values 1 and 2 match the sub-item indexes used
        /// above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObjectViewsControl));
            this.objectTypeListContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.listViewCopyStripMenuItem1 = new Daldalio.Adaxes.WinForms.Common.Controls.ListViewCopyStripMenuItem();
            this.objectTypeListToggleDontDisplayMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ListViewToggleStripMenuItem();
            this.objectTypeListToggleDisplayInOtherMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ListViewToggleStripMenuItem();
            this.midPanel = new System.Windows.Forms.Panel();
            this.objectTypeListView = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ObjectTypeListView();
            this.bottPanel = new System.Windows.Forms.Panel();
            this.label = new System.Windows.Forms.Label();
            this.iconLabel2 = new Daldalio.Adaxes.WinForms.Common.Controls.IconLabel();
            this.topPanel = new System.Windows.Forms.Panel();
            this.customizeLabel = new System.Windows.Forms.Label();
            this.objectTypeListContextMenuStrip.SuspendLayout();
            this.midPanel.SuspendLayout();
            this.bottPanel.SuspendLayout();
            this.topPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // objectTypeListContextMenuStrip
            // 
            resources.ApplyResources(this.objectTypeListContextMenuStrip, "objectTypeListContextMenuStrip");
            this.objectTypeListContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.listViewCopyStripMenuItem1,
            this.objectTypeListToggleDontDisplayMenuItem,
            this.objectTypeListToggleDisplayInOtherMenuItem});
            this.objectTypeListContextMenuStrip.Name = "objectTypeListContextMenuStrip";
            this.objectTypeListContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.objectTypeListContextMenuStrip_Opening);
            // 
            // listViewCopyStripMenuItem1
            // 
            resources.ApplyResources(this.listViewCopyStripMenuItem1, "listViewCopyStripMenuItem1");
            this.listViewCopyStripMenuItem1.Name = "listViewCopyStripMenuItem1";
            // 
            // objectTypeListToggleDontDisplayMenuItem
            // 
            resources.ApplyResources(this.objectTypeListToggleDontDisplayMenuItem, "objectTypeListToggleDontDisplayMenuItem");
            this.objectTypeListToggleDontDisplayMenuItem.ColumnIndex = 1;
            this.objectTypeListToggleDontDisplayMenuItem.Name = "objectTypeListToggleDontDisplayMenuItem";
            // 
            // objectTypeListToggleDisplayInOtherMenuItem
            // 
            resources.ApplyResources(this.objectTypeListToggleDisplayInOtherMenuItem, "objectTypeListToggleDisplayInOtherMenuItem");
            this.objectTypeListToggleDisplayInOtherMenuItem.ColumnIndex = 2;
            this.objectTypeListToggleDisplayInOtherMenuItem.Name = "objectTypeListToggleDisplayInOtherMenuItem";
            // 
            // midPanel
            // 
            resources.ApplyResources(this.midPanel, "midPanel");
            this.midPanel.Controls.Add(this.objectTypeListView);
            this.midPanel.Name = "midPanel";
            // 
            // objectTypeListView
            // 
            resources.ApplyResources(this.objectTypeListView, "objectTypeListView");
            this.objectTypeListView.ContextMenuStrip = this.objectTypeListContextMenuStrip;
            this.objectTypeListView.FullRowSelect = true;
            this.objectTypeListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.objectTypeListView.Name = "objectTypeListView";
            this.objectTypeListView.OwnerDraw = true;
            this.objectTypeListView.SortItems = false;
            this.objectTypeListView.UseCompatibleStateImageBehavior = false;
            this.objectTypeListView.View = System.Windows.Forms.View.Details;
            this.objectTypeListView.SubItemChecked += new Daldalio.Adaxes.Web.UI.Configuration.Controls.SubItemCheckedEventHandler(this.objectTypeListView_SubItemChecked);
            this.objectTypeListView.ClientSizeChanged += new System.EventHandler(this.objectTypeListView_ClientSizeChanged);
            this.objectTypeListView.SizeChanged += new System.EventHandler(this.objectTypeListView_SizeChanged);
            this.objectTypeListView.Layout += new System.Windows.Forms.LayoutEventHandler(this.objectTypeListView_Layout);
            this.objectTypeListView.Resize += new System.EventHandler(this.objectTypeListView_Resize);
            // 
            // bottPanel
            // 
            resources.ApplyResources(this.bottPanel, "bottPanel");
            this.bottPanel.Controls.Add(this.label);
            this.bottPanel.Controls.Add(this.iconLabel2);
            this.bottPanel.Name = "bottPanel";
            // 
            // label
            // 
            resources.ApplyResources(this.label, "label");
            this.label.Name = "label";
            // 
            // iconLabel2
            // 
            resources.ApplyResources(this.iconLabel2, "iconLabel2");
            this.iconLabel2.Icon = Daldalio.Adaxes.WinForms.Common.Controls.IconLabel.IconType.Information;
            this.iconLabel2.Name = "iconLabel2";
            // 
            // topPanel
            // 
            resources.ApplyResources(this.topPanel, "topPanel");
            this.topPanel.Controls.Add(this.customizeLabel);
            this.topPanel.Name = "topPanel";
            // 
            // customizeLabel
            // 
            resources.ApplyResources(this.customizeLabel, "customizeLabel");
            this.customizeLabel.Name = "customizeLabel";
            // 
            // ObjectViewsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.midPanel);
            this.Controls.Add(this.bottPanel);
            this.Controls.Add(this.topPanel);
            this.DoubleBuffered = true;
            this.Name = "ObjectViewsControl";
            this.objectTypeListContextMenuStrip.ResumeLayout(false);
            this.midPanel.ResumeLayout(false);
            this.bottPanel.ResumeLayout(false);
            this.topPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

    }
}
