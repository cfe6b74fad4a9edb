/*
 * A Windows Forms dialog for choosing, per object type, which sections and fields appear in each
 * of four web-interface controls: viewer, creator, editor and rename form. The user picks an
 * object type on the left, then a tab for the control type, then a section, and the lower panel
 * shows either the section's property list or a section-specific parameter control. Data goes back
 * and forth through pairs of methods that take a save or fromControls flag. A true flag copies
 * control state into the settings objects, and a false flag fills the controls from them. These
 * copies are triggered from selection-change handlers and from the UpdateData override. One panel
 * of section controls is shared by all four tabs and moved onto whichever tab is selected. Object
 * types that are not listed in the UI are kept aside and merged back into the settings when the
 * list is written out.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration;
    using System.DirectoryServices;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;

    using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
    using Daldalio.Adaxes.Web.Configuration;
    using Daldalio.Adaxes.Web.Configuration.Exchange;
    using Daldalio.Adaxes.Web.UI.Configuration.Controls;
    using Daldalio.Adaxes.Web.UI.Configuration.Controls.ExchangeProperties;
    using Daldalio.Adaxes.Web.UI.Configuration.Controls.O365;
    using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams;
    using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.Exchange;
    using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.Members;
    using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.O365;
    using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.MemberOf;
    using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs;
    using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.EditSectionField;
    using Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.DirectoryObjectSection;
    using Daldalio.Adaxes.Web.UI.Configuration.Resources;
    using Daldalio.Adaxes.Web.UI.Configuration.Settings;
    using Daldalio.Adaxes.Web.UI.Configuration.Settings.Helpers;
    using Daldalio.Adaxes.Web.UI.Configuration.Utils;
    using Daldalio.Adaxes.Web.Utils;
    using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

    /// <summary>
    /// The dialog's state hangs together through currentObjectControl, the selected list items, and
    /// the Tag of each list item, which holds the settings object that the item edits.
    /// </summary>
    internal class ObjectsViewsSectionsDialog : ConfigurationSettingsBaseForm
    {
        /// <summary>
        /// This enum is stored in the Tag of each section item's second subitem, where it stands
        /// for WebInterfaceSectionSettings.HiddenByDefault. Always maps to false and
        /// AllPropertiesClicked maps to true, and the enum name is also the resource key for the
        /// visibility text.
        /// </summary>
        internal enum VisibilityType
        {
            Always,
            AllPropertiesClicked
        }

        private const StringComparison oic = StringComparison.OrdinalIgnoreCase;

        /// <summary>
        /// Field names are compared case-insensitively through this comparer when fields are
        /// deduplicated, looked up and grouped into dictionaries.
        /// </summary>
        private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;
        /// <summary>
        /// The invariant culture is used only to format the single-property deletion prompt.
        /// </summary>
        private static readonly CultureInfo ic = CultureInfo.InvariantCulture;

        private IAdmService admService;

        /// <summary>
        /// This can be null; CreatePropertyItem then falls back to the text-property icon instead
        /// of asking the schema.
        /// </summary>
        Interop.Adsi.Schema.IAdmServiceSchema serviceSchema;

        private ComponentResourceManager resources;

        /// <summary>
        /// This holds the viewer or form-view settings object whose sections the section list shows
        /// at the moment. It must be written back by UpdateObjectControl(true, ...) before it is
        /// replaced, or edits made in the list are lost.
        /// </summary>
        private object currentObjectControl;
        /// <summary>
        /// This is the live settings collection that the dialog edits, saves and reloads;
        /// UpdateObjectTypes rebuilds its Items from the UI.
        /// </summary>
        private WebInterfaceObjectTypesSettings objectTypesSettings;
        /// <summary>
        /// For each control type this stores the index of the section last selected on that tab,
        /// with -1 for none. SelectRecentSection reads it when a tab is shown again, so all four
        /// keys must be present before the first read.
        /// </summary>
        private Dictionary<WebInterfaceObjectControlType, int> lastSelectedSections;
        /// <summary>
        /// These object types stay in the settings without appearing in the list. Some are hidden
        /// by the schema helper or have no customized form, and others were deleted in this
        /// session; UpdateObjectTypes appends them after the listed ones.
        /// </summary>
        private List<WebInterfaceObjectTypeSettings> notShownObjectTypes;
        /// <summary>
        /// This maps each control type to its tab page. It lets pages be removed and put back in a
        /// fixed order when the selected object type hides some controls.
        /// </summary>
        private Dictionary<WebInterfaceObjectControlType, TabPage> objectControlTabPagesMap;

        #region VisualFileds

        /// <summary>
        /// This is the property item whose Configure link is shown underlined at the moment, or
        /// null. The hover logic keeps it so the font is only swapped when the hovered item
        /// changes.
        /// </summary>
        private ListViewItem hoveredItem;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.Label objectTypeListLabel;
        private Daldalio.Adaxes.Web.UI.Configuration.Controls.ObjectTypeListView objectTypeListView;
        private System.Windows.Forms.ContextMenuStrip objectTypeListContextMenuStrip;
        private Daldalio.Adaxes.WinForms.Common.Controls.ToolStripMenuItemEx objectTypeListAddStripMenuItem;
        private Daldalio.Adaxes.WinForms.Common.Controls.ToolStripMenuItemEx objectTypeListDeleteStripMenuItem;
        private System.Windows.Forms.Button addObjectTypeButton;
        private System.Windows.Forms.Button deleteObjectTypeButton;
        private System.Windows.Forms.TabControl viewsTabControl;
        private System.Windows.Forms.Label separatorLabel;
        private System.Windows.Forms.TabPage viewViewTabPage;
        private System.Windows.Forms.CheckBox displayNavigationLinksCheckBox;
        private System.Windows.Forms.Label navigationLinksLabel;
        private System.Windows.Forms.Label selectSectionLabel;
        private System.Windows.Forms.Button propertyDownButton;
        private System.Windows.Forms.Button propertyUpButton;
        private System.Windows.Forms.Button deletePropertyButton;
        private System.Windows.Forms.Button addPropertyButton;
        private System.Windows.Forms.Button sectionDownButton;
        private System.Windows.Forms.Button sectionUpButton;
        private System.Windows.Forms.Button deleteSectionButton;
        private System.Windows.Forms.Button editSectionButton;
        private System.Windows.Forms.Button addSectionButton;
        private System.Windows.Forms.ListView propertyListView;
        private System.Windows.Forms.ContextMenuStrip propertyListContextMenuStrip;
        private Daldalio.Adaxes.WinForms.Common.Controls.ToolStripMenuItemEx propertyListAddStripMenuItem;
        private Daldalio.Adaxes.WinForms.Common.Controls.ToolStripMenuItemEx propertyListDeleteStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator propertyListSeparatorMenuItem1;
        private Daldalio.Adaxes.WinForms.Common.Controls.ToolStripMenuItemEx propertyListMoveUpStripMenuItem;
        private Daldalio.Adaxes.WinForms.Common.Controls.ToolStripMenuItemEx propertyListMoveDownStripMenuItem;
        private System.Windows.Forms.Label propertyListLabel;
        private System.Windows.Forms.ListView sectionListView;
        private System.Windows.Forms.ColumnHeader sectionNameColumn;
        private System.Windows.Forms.ColumnHeader visibilityColumn;
        private System.Windows.Forms.ContextMenuStrip sectionListContextMenuStrip;
        private Daldalio.Adaxes.WinForms.Common.Controls.ToolStripMenuItemEx sectionListAddStripMenuItem;
        private Daldalio.Adaxes.WinForms.Common.Controls.ToolStripMenuItemEx sectionListEditStripMenuItem;
        private Daldalio.Adaxes.WinForms.Common.Controls.ToolStripMenuItemEx sectionListDeleteStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator sectionListSeparatorMenuItem1;
        private Daldalio.Adaxes.WinForms.Common.Controls.ToolStripMenuItemEx sectionListMoveUpStripMenuItem;
        private Daldalio.Adaxes.WinForms.Common.Controls.ToolStripMenuItemEx sectionListMoveDownStripMenuItem;
        private System.Windows.Forms.Label sectionListLabel;
        private System.Windows.Forms.TabPage createViewTabPage;
        private System.Windows.Forms.TabPage modifyViewTabPage;
        private System.Windows.Forms.TabPage renameViewTabPage;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button applyButton;
        private System.Windows.Forms.ImageList upDownImageList;
        private System.Windows.Forms.ImageList propertyImageList;
        protected System.Windows.Forms.Button saveToAllButton;
        private System.Windows.Forms.Button resetToDefaultsButton;
        private System.Windows.Forms.GroupBox additionalSectionDescriptionGroupBox;
        private Label additionalSectionDescriptionLabel;
        private Panel objectControlPanel;
        private System.Windows.Forms.Label selectObjectTypeLabel;
        private System.Windows.Forms.Panel sectionPanel;
        private System.Windows.Forms.Panel fieldSectionPanel;
        private O365SectionParametersControl o365SectionParametersControl;
        private ExchangeSectionParametersControl exchangeSectionParametersControl;
        private MembersSectionParamsControl membersSectionParamsControl;
        private MemberOfSectionParamsControl memberOfSectionParamsControl;
        private ToolTip toolTip;
        private System.Windows.Forms.Timer timer;

        #endregion

        #region Constructors

        /// <summary>
        /// The constructor needs a non-null settings object and an admin service. Everything else
        /// is built from those two.
        /// </summary>
        public ObjectsViewsSectionsDialog(
           WebInterfaceConfigurationSettings settings
           , IAdmService admServiceArg
        )
        {
            // A null settings object is rejected at once, because every later step reads
            // settings.ObjectTypesSettings.
            if (settings == null)
            {
                throw new InvalidOperationException();
            }

            // InitializeComponent must run first, because the tab page fields used by
            // CreateControlTabPagesMap and InitializeControls are created there.
            this.InitializeComponent();

            this.objectTypesSettings = settings.ObjectTypesSettings;
            this.lastSelectedSections = new Dictionary<WebInterfaceObjectControlType, int>();
            this.notShownObjectTypes = new List<WebInterfaceObjectTypeSettings>();

            this.objectControlTabPagesMap = this.CreateControlTabPagesMap();

            this.admService = admServiceArg;

            // The schema is fetched once and shared by the object type list, the add dialogs and
            // the property display-name lookups.
            this.serviceSchema = this.admService.GetSchemaOrDefault();

            // The O365 license cache is started before the controls are filled, so the O365
            // section control can use it when a section is loaded.
            O365LicenseResolver.TryInitCache(admServiceArg);

            // InitializeControls selects the first object type, and that selection loads the first
            // tab's sections through the selection handlers.
            this.InitializeControls();
        }

        #endregion

        #region Private

        /// <summary>
        /// The startup sequence tags the tabs, splits the object types into listed and hidden ones,
        /// selects the first listed type, and only then wires the parameter controls' Changed
        /// events.
        /// </summary>
        private void InitializeControls()
        {
            // The hover timer and the two-column layout of the property list are set up before any
            // property items are created.
            TunePropList();

            //
            // initialize binding
            //
            this.viewViewTabPage.Tag = WebInterfaceObjectControlType.Viewer;
            // GetCurrentObjectControlType unboxes these Tags, so each of the four tabs must carry
            // its control type before any handler reads the selected tab.
            this.createViewTabPage.Tag = WebInterfaceObjectControlType.Creator;
            this.modifyViewTabPage.Tag = WebInterfaceObjectControlType.Editor;
            this.renameViewTabPage.Tag = WebInterfaceObjectControlType.RenameControl;

            // Clearing this list keeps a second run from adding the same hidden types twice.
            this.notShownObjectTypes.Clear();
            this.objectTypeListView.Initialize(this.objectTypesSettings.ConfigurationType, this.serviceSchema);
            foreach (var ots in this.objectTypesSettings.Items)
            {
                // A type gets a list row only when the schema helper allows it in the UI and it
                // has a customized form or view. Every other type goes to notShownObjectTypes, so
                // its settings still survive a save.
                if (WebInterfaceSchemaHelper.ShowObjectTypeInUi(this.serviceSchema, ots.Name) && ots.HasCustomizedFormOrView())
                {
                    ListViewItem item = this.objectTypeListView.AddObjectTypeItem(ots.Name);
                    item.Tag = ots;
                }
                else
                {
                    this.notShownObjectTypes.Add(ots);
                }
            }
            // Selecting item 0 raises objectTypeListView_ItemSelectionChanged, which resets recent
            // sections and loads the tab. With an empty list nothing would raise it, so the type
            // controls are updated directly.
            if (this.objectTypeListView.Items.Count > 0)
            {
                this.objectTypeListView.Items[0].Selected = true;
            }
            else
            {
                this.UpdateObjectTypeControls();
            }
            // When the list is empty the selection handler never runs, so this call is what puts
            // all four keys into lastSelectedSections before a tab change reads them.
            this.ClearRecentSections();

            // These handlers are attached after the initial load, so filling the controls at
            // startup does not reach them. A user change writes the selected section back at once
            // and refreshes the Apply button; the Exchange control has no such handler and is read
            // back only through UpdateSection.
            this.membersSectionParamsControl.Changed += (s, e) => { this.UpdateSection(true); this.UpdateApplyButtonState(); };
            this.memberOfSectionParamsControl.Changed += (s, e) => { this.UpdateSection(true); this.UpdateApplyButtonState(); };
            this.o365SectionParametersControl.Changed += (s, e) => { this.UpdateSection(true); this.UpdateApplyButtonState(); };

            // The apply-to-all button is both disabled and hidden, and nothing else in the class
            // turns it back on.
            this.saveToAllButton.Enabled = false;
            this.saveToAllButton.Visible = false;
        }

        /// <summary>
        /// This sets up the property list: a polling timer for hover tracking, two columns sized
        /// from the Configure link text, and double buffering.
        /// </summary>
        private void TunePropList()
        {
            var li = this.propertyListView;

            // The timer ticks every 70 ms, and TimerTick reads the cursor position each time. The
            // list gets no MouseMove once the cursor has left it, so without polling an underline
            // could remain.
            timer.Interval = 70;
            this.timer.Tick += TimerTick;
            this.timer.Start();

            SizeF textSize;
            // The width is measured on "Configure" plus an extra "+" so that the second column has
            // a little room to spare around the link text.
            using (var gr = li.CreateGraphics())
                textSize = gr.MeasureString(global::Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.Resources.Strings.Configure + "+", li.Font);

            // Column 0 takes the client width less the link width and the vertical scrollbar
            // width, and column 1 is exactly the measured link width. Example: client width 431,
            // text width 60 and scrollbar 17 give 354 and 60.
            li.Columns.Add(string.Empty, li.ClientRectangle.Width - (int) textSize.Width - SystemInformation.VerticalScrollBarWidth);
            li.Columns.Add(string.Empty, (int)textSize.Width);

            // SetStyle is protected on Control, so it is called through reflection to turn on
            // OptimizedDoubleBuffer. That cuts flicker when fonts change on hover.
            var propertyInfo = typeof(Control).GetMethod("SetStyle", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            propertyInfo.Invoke(li, new object[] { ControlStyles.OptimizedDoubleBuffer, true });
        }

        /// <summary>
        /// On each tick the code checks which window is under the cursor. If it is not the property
        /// list, the hover underline is cleared. If it is, a synthetic mouse move at the cursor's
        /// client position goes through the normal hover logic.
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            // Ticks can still arrive while the form is being torn down, and touching a disposed
            // control would throw.
            if (this.IsDisposed)
                return;

            if(!this.propertyListView.IsHandleCreated)
                return;

            // WindowFromPoint returns the native handle under the screen point. Comparing handles
            // catches the cursor being over a child or overlapping window, not just outside the
            // list bounds.
            var mousePosition = System.Windows.Forms.Cursor.Position;
            var mouseControl = UnsafeNativeMethods.WindowFromPoint(mousePosition);

            // The early return leaves hoveredItem set. That is harmless, because PropListResetFont
            // does nothing once the underline is gone, and the next real hover replaces the item.
            if (IntPtr.Zero == mouseControl || this.propertyListView.Handle != mouseControl)
            {
                PropListResetFont(this.hoveredItem);
                return;
            }

            // The cursor position is converted to client coordinates, because HitTest and
            // GetSubItemAt expect points relative to the list.
            var relativeLocation = this.propertyListView.PointToClient(System.Windows.Forms.Cursor.Position);
            PropListView_MouseMove(sender, new MouseEventArgs(MouseButtons.None, 0, relativeLocation.X, relativeLocation.Y, 0));
        }
        
        /// <summary>
        /// This handles real and timer-made mouse moves alike. It underlines an item's Configure
        /// link only when the pointer is over column 1 of an item whose subitem Tag is true, and it
        /// clears the previous hover otherwise.
        /// </summary>
        private void PropListView_MouseMove(object sender, MouseEventArgs e)
        {
            if(this.propertyListView.IsDisposed)
                return;

            var hitTestInfo = this.propertyListView.HitTest(e.X, e.Y);

            // Items with fewer than two subitems have no link column. Every item built by
            // CreatePropertyItem has two, so this mainly filters empty space and the text column.
            if (hitTestInfo.SubItem == null || hitTestInfo.Item == null || hitTestInfo.Item.SubItems.Count < 2)
            {
                PropListResetFont(this.hoveredItem);
                this.hoveredItem = null;
                return;
            }

            var subItem = hitTestInfo.Item.GetSubItemAt(e.X, e.Y);
            // The Tag is a boxed bool. The test `is bool?` matches a boxed bool, and only a true
            // value marks an item that has an editor.
            if (subItem == null || !(subItem.Tag is bool?) || ((bool?) subItem.Tag).GetValueOrDefault(false) == false)
            {
                PropListResetFont(this.hoveredItem);
                this.hoveredItem = null;
                return;
            }

            // Column 0 is the item text, so hovering the name never shows the link styling; only
            // index 1 and above continue.
            var column = hitTestInfo.Item.SubItems.IndexOf(subItem);
            if (column < 1)
            {
                PropListResetFont(this.hoveredItem);
                this.hoveredItem = null;
                return;
            }

            // If the pointer is still on the same item, nothing changes. This avoids making a new
            // Font on each 70 ms tick.
            if (object.ReferenceEquals(hitTestInfo.Item, this.hoveredItem))
                return;

            // The old item is reset before the new one is recorded, so at most one link is
            // underlined at a time.
            PropListResetFont(this.hoveredItem);
            this.hoveredItem = hitTestInfo.Item;
            PropListSetFontHovered(this.hoveredItem);
        }
            
        /// <summary>
        /// A single left click on column 1 of an editable item opens the field editor, which makes
        /// the Configure text act as a link. Double clicks go to PropertyListView_MouseDoubleClick
        /// instead.
        /// </summary>
        private void PropertyListView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            var hitTestInfo = this.propertyListView.HitTest(e.Location);
            if (hitTestInfo.Item == null)
            {
                return;
            }

            if (hitTestInfo.Item.SubItems.Count < 2)
            {
                return;
            }

            // Items without an editor have an empty second subitem and a false Tag, so clicks on
            // them never open a dialog.
            if (!HasPropertyEditor(hitTestInfo.Item))
            {
                return;
            }

            // Only single clicks open the editor here; the double-click handler covers the other
            // case. Both start TryEditPropertyItem.
            if(e.Clicks == 1)
            {
                var subItem = hitTestInfo.Item.GetSubItemAt(e.X, e.Y);
                if (subItem == null)
                {
                    return;
                }

                var column = hitTestInfo.Item.SubItems.IndexOf(subItem);
                // Only column 1, the Configure link, counts for a single click. Clicking the field
                // name just selects the row.
                if (column != 1)
                {
                    return;
                }

                this.TryEditPropertyItem(hitTestInfo.Item);
            }
        }

        /// <summary>
        /// A left double click anywhere on an editable item opens its field editor, whatever column
        /// the click is in.
        /// </summary>
        private void PropertyListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            var hitTestInfo = this.propertyListView.HitTest(e.Location);
            if (hitTestInfo.Item == null)
            {
                return;
            }

            if (hitTestInfo.Item.SubItems.Count < 2)
            {
                return;
            }

            if (!HasPropertyEditor(hitTestInfo.Item))
            {
                return;
            }

            this.TryEditPropertyItem(hitTestInfo.Item);
        }

        /// <summary>
        /// The hover look is applied to the link subitem: an underlined copy of its font and a hand
        /// cursor on the whole list. It returns quietly for null, detached or disposed items and
        /// for items without a link column.
        /// </summary>
        private static void PropListSetFontHovered(ListViewItem item)
        {
            if (item == null)
            {
                return;
            }

            if (item.ListView == null)
            {
                return;
            }

            if (item.ListView.IsDisposed)
            {
                return;
            }

            if (item.SubItems.Count < 2)
            {
                return;
            }

            // A new Font is built from the subitem's current font. That keeps its family and size
            // and only adds the underline.
            item.SubItems[1].Font = new Font(item.SubItems[1].Font, FontStyle.Underline);
            item.ListView.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// This undoes PropListSetFontHovered. It also takes the same guards, so it can be called
        /// freely with a stale or null hoveredItem.
        /// </summary>
        private static void PropListResetFont(ListViewItem item)
        {
            if (item == null)
            {
                return;
            }

            if (item.ListView == null)
            {
                return;
            }

            if (item.ListView.IsDisposed)
            {
                return;
            }

            if (item.SubItems.Count < 2)
            {
                return;
            }

            var subItem = item.SubItems[1];
            // If the link is not underlined there is nothing to undo. Timer ticks often call this
            // while nothing is hovered, and this return keeps them from creating fonts.
            if (!subItem.Font.Underline)
                return;

            // The regular font is rebuilt from the item's own font, not the subitem's, so the link
            // goes back to the list item's base typeface.
            subItem.Font = new Font(item.Font, FontStyle.Regular);
            item.ListView.Cursor = Cursors.Default;
        }

        /// <summary>
        /// This moves a control's section list between the settings and the section ListView. With
        /// save set to true, the list order, titles and visibility are written into the viewer
        /// DetailsView or form FormView. With false, the list is rebuilt from those settings. Any
        /// other object, including null, changes no settings.
        /// </summary>
        private void UpdateObjectControl(bool save, object objectControl)
        {
            var objectViewerSettings = objectControl as WebInterfaceObjectViewerSettings;
            var objectFormSettings = objectControl as WebInterfaceObjectFormViewControlSettings;

            // Saving clears the settings' Sections and re-adds the items in on-screen order.
            // Deleting or reordering items is therefore what removes or reorders sections in the
            // settings.
            if (save)
            {
                if (objectViewerSettings != null)
                {
                    objectViewerSettings.DetailsView.DisplaySectionNavigationLinks = this.displayNavigationLinksCheckBox.Checked;
                    objectViewerSettings.DetailsView.Sections.Clear();
                    foreach (ListViewItem item in this.sectionListView.Items)
                    {
                        var section = item.Tag as WebInterfaceSectionSettings;
                        if (section != null)
                        {
                            section.Title = item.Text;
                            // The visibility column is removed on the Viewer tab, but
                            // UpdateSectionItem still sets SubItems[1].Tag on every item. This
                            // cast therefore works for viewer sections as well.
                            section.HiddenByDefault = (VisibilityType)item.SubItems[1].Tag == VisibilityType.AllPropertiesClicked;
                            objectViewerSettings.DetailsView.Sections.Add(section);
                        }
                    }
                }
                else if (objectFormSettings != null)
                {
                    objectFormSettings.FormView.DisplaySectionNavigationLinks = this.displayNavigationLinksCheckBox.Checked;
                    objectFormSettings.FormView.Sections.Clear();
                    foreach (ListViewItem item in this.sectionListView.Items)
                    {
                        var section = item.Tag as WebInterfaceSectionSettings;
                        if (section != null)
                        {
                            section.Title = item.Text;
                            section.HiddenByDefault = (VisibilityType)item.SubItems[1].Tag == VisibilityType.AllPropertiesClicked;
                            objectFormSettings.FormView.Sections.Add(section);
                        }
                    }
                }
            }
            else
            {
                // IsBusy stays set while items are re-added. It is the flag that
                // objectTypeListView_ItemSelectionChanged checks before reacting.
                this.IsBusy = true;

                this.sectionListView.Items.Clear();
                if (objectViewerSettings != null)
                {
                    this.displayNavigationLinksCheckBox.Checked = objectViewerSettings.DetailsView.DisplaySectionNavigationLinks;
                    foreach (var section in objectViewerSettings.DetailsView.Sections)
                    {
                        this.AddSectionItem(section);
                    }
                }
                else if (objectFormSettings != null)
                {
                    this.displayNavigationLinksCheckBox.Checked = objectFormSettings.FormView.DisplaySectionNavigationLinks;
                    foreach (var section in objectFormSettings.FormView.Sections)
                    {
                        this.AddSectionItem(section);
                    }
                }

                this.IsBusy = false;
            }

            // Both directions end by refreshing the reset button and the visibility column, since
            // either depends on which tab is active.
            this.UpdateObjectControlControls();
        }

        /// <summary>
        /// This returns the live section list of a viewer or form-view control, and null for any
        /// other object. TryEditPropertyItem hands the result to the field editor dialog.
        /// </summary>
        private static IList<WebInterfaceSectionSettings> GetSections(object objectControl)
        {
            var objectViewerSettings = objectControl as WebInterfaceObjectViewerSettings;
            var objectFormSettings = objectControl as WebInterfaceObjectFormViewControlSettings;

            if (objectViewerSettings != null)
            {
                return objectViewerSettings.DetailsView.Sections;
            }

            if (objectFormSettings != null)
            {
                return objectFormSettings.FormView.Sections;
            }

            return null;
        }

        /// <summary>
        /// The settings' Items list is rebuilt from the object type list in display order, followed
        /// by the hidden types. A type removed from the list therefore survives only if it is in
        /// notShownObjectTypes.
        /// </summary>
        private void UpdateObjectTypes()
        {
            // This set uses the default case-sensitive string comparison on ots.Name.
            var existsOts = new HashSet<string>();

            this.objectTypesSettings.Items.Clear();
            foreach (ListViewItem item in this.objectTypeListView.Items)
            {
                var ots = item.Tag as WebInterfaceObjectTypeSettings;
                if (ots != null)
                {
                    this.objectTypesSettings.Items.Add(ots);
                    existsOts.Add(ots.Name);
                }
            }

            // A hidden type whose name is already in the list is skipped, so a type added back
            // through AddObjectType is not written twice.
            foreach (var ots in this.notShownObjectTypes)
            {
                if(!existsOts.Contains(ots.Name))
                    this.objectTypesSettings.Items.Add(ots);
            }
        }

        /// <summary>
        /// This runs when the object type or the tab changes. The old section's parameters and the
        /// old control's section list are saved first, then the new control is loaded and its
        /// recent section is selected again.
        /// </summary>
        private void ObjectControlSelected()
        {
            // This step must come before the next one. It writes the panel edits into the selected
            // section object, which UpdateObjectControl then copies into the outgoing control's
            // settings.
            this.UpdateSection(true);
            // This still refers to the previous control, so the section list built from it goes
            // back to the right settings before currentObjectControl is replaced.
            this.UpdateObjectControl(true, this.currentObjectControl);

            // This is null when no object type is selected; the load below then just empties the
            // section list.
            this.currentObjectControl = this.GetSelectedObjectControl();

            // Loading refills sectionListView. Selection is restored in the next step, which
            // raises the section selection handler and fills the parameter panel.
            this.UpdateObjectControl(false, this.currentObjectControl);
            this.SelectRecentSection();
        }

        /// <summary>
        /// This picks the first selected section item, or null, and syncs it in the given
        /// direction.
        /// </summary>
        private void UpdateSection(bool fromControls)
        {
            var section = this.sectionListView.SelectedItems.Count > 0 ? this.sectionListView.SelectedItems[0].Tag as WebInterfaceSectionSettings : null;
            this.UpdateSection(fromControls, section);
        }


        /// <summary>
        /// Work is dispatched by the runtime section type. With fromControls set, the matching
        /// panel's state is written into the section; otherwise the panel is filled from the
        /// section and the lower area is rearranged. A null or unmatched section syncs nothing.
        /// </summary>
        private void UpdateSection(bool fromControls, WebInterfaceSectionSettings section)
        {
            // Only loading sets IsBusy, because that is the direction that changes selection state
            // in the controls.
            if (!fromControls)
            {
                this.IsBusy = true;

            }

            // The Exchange test comes first, so a section that would also match a later branch is
            // handled as an Exchange section.
            var exchangeSection = section as WebInterfaceExchangeSectionSettings;
            if (exchangeSection != null)
            {
                this.UpdateExchangeSection(fromControls, exchangeSection);
            }
            else if (section is WebInterfaceFieldSectionSettings)
            {
                this.UpdateFieldSection(fromControls, (WebInterfaceFieldSectionSettings)section);
            }
            else if (section is WebInterfaceMemberSectionSettings)
            {
                this.UpdateMemberSection(fromControls, (WebInterfaceMemberSectionSettings)section);
            }
            else if (section is WebInterfaceMemberOfSectionSettings)
            {
                this.UpdateMemberOfSection(fromControls, (WebInterfaceMemberOfSectionSettings)section);
            }
            else if (section is WebInterfaceO365SectionSettings)
            {
                this.UpdateO365Section(fromControls, section as WebInterfaceO365SectionSettings);
            }

            // After a load the lower panel visibility is rebuilt. This also runs for a null
            // section, and in that case it shows the select-or-add placeholder.
            if (!fromControls)
            {
                this.UpdateSectionControls();

                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Saving replaces the section's fields with the property list contents in display order.
        /// Each field is keyed by item Name, and its value is a copy of the item's data dictionary.
        /// Loading clears the list and adds one item per field.
        /// </summary>
        private void UpdateFieldSection(bool save, WebInterfaceFieldSectionSettings section)
        {
            if (save)
            {
                // Items whose Tag is not a field dictionary are dropped from the section when it
                // is saved.
                section.SectionFields.Clear();
                foreach (ListViewItem li in this.propertyListView.Items)
                {
                    var dataDict = li.Tag as Dictionary<string, string>;

                    if (dataDict != null)
                    {
                        // A copy is stored, so later edits to the item's dictionary do not change
                        // the saved section until the next save.
                        section.SectionFields.Add(li.Name, dataDict.GetCopy());
                    }
                }
            }
            else
            {
                // The list is cleared first, because AddPropertyItems skips names that are already
                // present and would otherwise keep the previous section's items.
                this.propertyListView.Items.Clear();
                if (section != null)
                {
                    this.AddPropertyItems(section.SectionFields);
                }
            }
        }

        /// <summary>
        /// This copies data between the members section and its parameter control, in the direction
        /// fromControls selects.
        /// </summary>
        private void UpdateMemberSection(bool fromControls, WebInterfaceMemberSectionSettings section)
        {
            if (fromControls)
            {
                membersSectionParamsControl.GetDataFromControl(section);
            }
            else
            {
                membersSectionParamsControl.SetData(section);
            }
        }

        
        private void UpdateMemberOfSection(bool fromControls, WebInterfaceMemberOfSectionSettings section)
        {
            if (fromControls)
            {
                memberOfSectionParamsControl.GetDataFromControl(section);
            }
            else
            {
                memberOfSectionParamsControl.SetData(section);
            }
        }

        /// <summary>
        /// Loading the Exchange control needs the selected object type's name. With no type
        /// selected the control is left as it was.
        /// </summary>
        private void UpdateExchangeSection(bool fromControls, WebInterfaceExchangeSectionSettings section)
        {
            if (fromControls)
            {
                exchangeSectionParametersControl.GetDataFromControl(section);
            }
            else
            {
                var ot = this.GetSelectedObjectType();
                if (ot == null)
                {
                    return;
                }

                exchangeSectionParametersControl.SetData(ot.Name, section);
            }
        }

        /// <summary>
        /// The O365 control is loaded with the current tab's control type, so what it shows depends
        /// on viewer versus form tabs.
        /// </summary>
        private void UpdateO365Section(bool fromControls, WebInterfaceO365SectionSettings section)
        {
            if (fromControls)
            {
                o365SectionParametersControl.GetDataFromControl(section);
            }
            else
            {
                var controlType = GetCurrentObjectControlType();
                o365SectionParametersControl.SetData(controlType, section);
            }
        }

        /// <summary>
        /// This enables delete, and it swaps the section panel and the select-an-object-type
        /// placeholder, based on whether an object type is selected. It then syncs which tabs are
        /// shown for that type.
        /// </summary>
        private void UpdateObjectTypeControls()
        {
            this.deleteObjectTypeButton.Enabled = this.objectTypeListView.SelectedItems.Count > 0;

            var hasSelecteObj = objectTypeListView.SelectedItems.Count > 0;
            objectControlPanel.Visible = hasSelecteObj;
            selectObjectTypeLabel.Visible = !hasSelecteObj;

            this.UpdateObjectControlTabsVisibility();
        }

        /// <summary>
        /// The tabs for control types that the selected well-known type lists in
        /// ControlsNotShownInUI are hidden, and all other tabs are put back. With no selection, or
        /// with a type that has no well-known defaults, the set is empty and all four tabs are
        /// shown.
        /// </summary>
        private void UpdateObjectControlTabsVisibility()
        {
            // An empty set is the default, so every branch below that finds nothing to hide
            // restores all tabs.
            var controlsToRemove = new HashSet<WebInterfaceObjectControlType>();
            var ots = this.GetSelectedObjectType();
            if (ots != null)
            {
                var otsd = WellKnownObjectTypeDefaultSettingsHelper.GetWellKnownObjectTypeSettings(ots.Name);
                if (otsd != null)
                {
                    controlsToRemove = otsd.ControlsNotShownInUI;
                }
            }

            this.viewsTabControl.SuspendLayout();

            // Removal is a separate pass before insertion, so the Count used for clamping in the
            // next loop only includes pages that should stay.
            foreach (var controlTypeToTabPage in this.objectControlTabPagesMap)
            {
                if(controlsToRemove.Contains(controlTypeToTabPage.Key) && this.viewsTabControl.Contains(controlTypeToTabPage.Value))
                    this.viewsTabControl.TabPages.Remove(controlTypeToTabPage.Value);
            }

            // pos is the page's place in the map's enumeration, so a restored page goes back near
            // its designed place. Example: when Rename is restored while three pages are shown,
            // pos is 3, Min(3, 3) is 3, and Rename is appended last.
            var pos = 0;
            foreach (var controlTypeToTabPage in this.objectControlTabPagesMap)
            {
                // Math.Min keeps the insert index in range when earlier pages are hidden, because
                // Insert past Count would throw.
                if (!controlsToRemove.Contains(controlTypeToTabPage.Key) && !this.viewsTabControl.Contains(controlTypeToTabPage.Value))
                    this.viewsTabControl.TabPages.Insert(Math.Min(pos, this.viewsTabControl.TabPages.Count), controlTypeToTabPage.Value);
                pos++;
            }

            this.viewsTabControl.ResumeLayout();
        }

        /// <summary>
        /// This refreshes the reset button and adds or removes the visibility column. The column is
        /// removed on the Viewer tab, where section visibility is not shown.
        /// </summary>
        private void UpdateObjectControlControls()
        {
            // CanResetToDefault loads the default configuration each time, so this line reads the
            // defaults on every refresh.
            this.resetToDefaultsButton.Enabled = this.CanResetToDefault();

            var taskType = this.GetCurrentObjectControlType();
            // The column is only added or removed when its presence changes, so widths the user
            // set are kept between refreshes on the same kind of tab.
            if (taskType == WebInterfaceObjectControlType.Viewer)
            {
                if (this.sectionListView.Columns.Contains(this.visibilityColumn))
                {
                    this.sectionListView.Columns.Remove(this.visibilityColumn);
                    this.SetDefaultSectionListViewColumnsWidth(false);
                }
            }
            else
            {
                if (!this.sectionListView.Columns.Contains(this.visibilityColumn))
                {
                    this.sectionListView.Columns.Add(this.visibilityColumn);
                    this.SetDefaultSectionListViewColumnsWidth(true);
                }
            }
        }

        /// <summary>
        /// The section list widths are split between its columns. Example: list width 435 and
        /// scrollbar width 17 give 217 and 197 with the visibility column (217 - 17 - 3), or 414
        /// for the name column alone (435 - 17 - 4).
        /// </summary>
        private void SetDefaultSectionListViewColumnsWidth(bool visibilityColumnPresent)
        {
            if (visibilityColumnPresent)
            {
                this.sectionNameColumn.Width = this.sectionListView.Width / 2;
                this.visibilityColumn.Width = this.sectionListView.Width / 2 - SystemInformation.VerticalScrollBarWidth - 3;
            }
            else
            {
                this.sectionNameColumn.Width = this.sectionListView.Width - SystemInformation.VerticalScrollBarWidth - 4;
            }
        }

        /// <summary>
        /// This moves the shared panel onto the active tab, enables the section buttons, and shows
        /// exactly one parameter area for the selected section, or the placeholder when none is
        /// selected.
        /// </summary>
        private void UpdateSectionControls()
        {
            //
            // the section list is per control tab page
            //
            this.objectControlPanel.Parent = this.viewsTabControl.SelectedTab;
            // The no-object-type placeholder moves with the panel, so UpdateObjectTypeControls can
            // toggle it on any tab.
            this.selectObjectTypeLabel.Parent = viewsTabControl.SelectedTab;

            // The section comes from the selection in the list, not from a parameter. Callers must
            // update the selection before calling this.
            var section = this.sectionListView.SelectedItems.Count > 0 ? this.sectionListView.SelectedItems[0].Tag as WebInterfaceSectionSettings : null;

            var hasSelecteSection = this.sectionListView.SelectedItems.Count > 0;
            this.deleteSectionButton.Enabled = hasSelecteSection;
            this.editSectionButton.Enabled = hasSelecteSection;

            this.sectionUpButton.Enabled = this.CanMoveUpSection();
            this.sectionDownButton.Enabled = this.CanMoveDownSection();

            this.sectionPanel.SuspendLayout();

            // Every parameter area is hidden first, so a change of section type never leaves the
            // previous type's control showing.
            this.fieldSectionPanel.Visible = false;
            this.additionalSectionDescriptionGroupBox.Visible = false;
            this.o365SectionParametersControl.Visible = false;
            this.exchangeSectionParametersControl.Visible = false;
            this.membersSectionParamsControl.Visible = false;
            this.memberOfSectionParamsControl.Visible = false;

            var exchangeSection = section as WebInterfaceExchangeSectionSettings;
            var o365Section = section as WebInterfaceO365SectionSettings;

            // The branch order matches UpdateSection, so the area shown is the one that section's
            // data was loaded into.
            if (exchangeSection != null)
            {
                this.exchangeSectionParametersControl.Visible = true;
                this.UpdateExchangeSectionControls(exchangeSection);
            }
            else if (section is WebInterfaceFieldSectionSettings)
            {
                this.fieldSectionPanel.Visible = true;
                this.UpdateFieldSectionControls();
            }
            else if (section is WebInterfaceMemberSectionSettings)
            {
                this.membersSectionParamsControl.Visible = true;
            }
            else if (section is WebInterfaceMemberOfSectionSettings)
            {
                this.memberOfSectionParamsControl.Visible = true;
            }
            else if (section is WebInterfaceAdditionalPropertiesSectionSettings)
            {
                this.additionalSectionDescriptionGroupBox.Visible = true;
            }
            else if (o365Section != null)
            {
                this.o365SectionParametersControl.Visible = true;
                this.UpdateO365SectionControls(o365Section);
            }

            // Layout is resumed without layout first and then run once explicitly. This avoids
            // relayout after each Visible change above.
            this.sectionPanel.ResumeLayout(false);
            this.sectionPanel.PerformLayout();

            this.sectionPanel.Visible = section != null;
            this.selectSectionLabel.Visible = !this.sectionPanel.Visible;
            // With no section selected the placeholder asks the user to select a section. With an
            // empty list it asks the user to add one instead.
            this.selectSectionLabel.Text = this.resources.GetString(this.sectionListView.Items.Count > 0 ? "selectSectionMessage" : "addSectionMessage");
        }

        /// <summary>
        /// This fills the O365 control for the current tab's control type whenever the O365 area is
        /// shown.
        /// </summary>
        private void UpdateO365SectionControls(WebInterfaceO365SectionSettings section)
        {
            var controlType = GetCurrentObjectControlType();
            o365SectionParametersControl.SetData(controlType, section);
        }

        /// <summary>
        /// This fills the Exchange control with the object type name it needs, and does nothing
        /// when no object type is selected.
        /// </summary>
        private void UpdateExchangeSectionControls(WebInterfaceExchangeSectionSettings section)
        {
            var ot = this.GetSelectedObjectType();
            if (ot == null)
            {
                return;
            }

            exchangeSectionParametersControl.SetData(ot.Name, section);
        }

        /// <summary>
        /// The property buttons follow the property selection: delete needs a selection, and up or
        /// down need room to move.
        /// </summary>
        private void UpdateFieldSectionControls()
        {
            var hasSelecteItem = this.propertyListView.SelectedItems.Count > 0;
            this.deletePropertyButton.Enabled = hasSelecteItem;
            this.propertyUpButton.Enabled = this.CanMoveUpProperties();
            this.propertyDownButton.Enabled = this.CanMoveDownProperties();
        }

        /// <summary>
        /// The section remembered for the current tab is selected again. Selecting raises
        /// sectionListView_ItemSelectionChanged, which loads that section. An index out of range,
        /// such as -1 or one past a shrunken list, just refreshes the panel to its placeholder.
        /// </summary>
        private void SelectRecentSection()
        {
            var controlType = this.GetCurrentObjectControlType();
            // The dictionary indexer throws for a missing key, so ClearRecentSections must have
            // filled all four control types first.
            var i = this.lastSelectedSections[controlType];

            if (i >= 0 && i < this.sectionListView.Items.Count)
            {
                this.sectionListView.Items[i].Selected = true;
                this.sectionListView.EnsureVisible(i);
            }
            else
            {
                this.UpdateSectionControls();
            }
        }

        /// <summary>
        /// The selected section index of the current tab is recorded, with -1 when nothing is
        /// selected. It runs on every section selection change, so the value follows the latest
        /// event.
        /// </summary>
        private void SaveRecentSection()
        {
            var controlType = this.GetCurrentObjectControlType();

            if (this.sectionListView.SelectedItems.Count > 0)
            {
                this.lastSelectedSections[controlType] = this.sectionListView.SelectedItems[0].Index;
            }
            else
            {
                this.lastSelectedSections[controlType] = -1;
            }
        }

        /// <summary>
        /// All four tabs are reset to their first section, so a newly chosen object type opens at
        /// section 0 on every tab.
        /// </summary>
        private void ClearRecentSections()
        {
            this.lastSelectedSections[WebInterfaceObjectControlType.Viewer] = 0;
            this.lastSelectedSections[WebInterfaceObjectControlType.Creator] = 0;
            this.lastSelectedSections[WebInterfaceObjectControlType.Editor] = 0;
            this.lastSelectedSections[WebInterfaceObjectControlType.RenameControl] = 0;
        }

        /// <summary>
        /// The add dialog is shown, and the chosen object type is then selected, reusing an
        /// existing list row when there is one. A type that was hidden gets its kept settings back;
        /// otherwise new empty settings are made.
        /// </summary>
        private void AddObjectType()
        {
            using (var addObjDlg = new AddObjectTypeDialog(this.objectTypesSettings.ConfigurationType, this.serviceSchema))
            {
                if (addObjDlg.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // An OK result with an empty type name is treated like a cancel.
                var newObjectTypeName = addObjDlg.ObjectType;
                if (string.IsNullOrEmpty(newObjectTypeName))
                {
                    return;
                }

                // Names are matched case-insensitively, so adding "User" when "user" is listed
                // selects the existing row instead of adding a duplicate.
                ListViewItem item = null;
                foreach (ListViewItem li in this.objectTypeListView.Items)
                {
                    var ots = li.Tag as WebInterfaceObjectTypeSettings;
                    if(ots != null && newObjectTypeName.Equals(ots.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        item = li;
                        break;
                    }
                }
                if (item == null)
                {
                    // Reusing the hidden settings object brings back sections that were in the
                    // configuration before, including those of a type deleted earlier in this
                    // session, which were cleared at deletion.
                    var ots = this.notShownObjectTypes.FirstOrDefault(o => o.Name.Equals(newObjectTypeName, StringComparison.OrdinalIgnoreCase));
                    if (ots == null)
                    {
                        // A new type gets empty settings bound to the same configuration type as
                        // the collection.
                        ots = new WebInterfaceObjectTypeSettings(objectTypesSettings.ConfigurationType) { Name = newObjectTypeName };
                    }
                    item = this.objectTypeListView.AddObjectTypeItem(newObjectTypeName);
                    item.Tag = ots;
                }
                // Selecting the row raises the selection handler, which loads the new type's tabs.
                item.Selected = true;
                this.objectTypeListView.EnsureVisible(item.Index);
            }
        }

        /// <summary>
        /// After a confirmation, the selected object type is removed from the list and a neighbour
        /// is selected. Its four controls are then emptied, and the type is parked in
        /// notShownObjectTypes, so that a save writes it with no sections instead of leaving it
        /// out.
        /// </summary>
        private void DeleteObjectType()
        {
            if (this.objectTypeListView.SelectedItems.Count < 1)
            {
                return;
            }

            var otsItem = this.objectTypeListView.SelectedItems[0];
            var index = otsItem.Index;
            var ots = otsItem.Tag as WebInterfaceObjectTypeSettings;
            if (ots == null)
            {
                return;
            }

            var message = this.resources.GetString("confirmObjectTypeDeletion");
            // Only Yes goes on. No and Cancel both leave everything as it was.
            if (DialogResult.Yes != MessageBox.Show(
                message,
                Strings.ConfirmDeletion,
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button1,
                MainForm.CurrentCultureMessageBoxOptions
            ))
            {
                return;
            }

            // IsBusy stops objectTypeListView_ItemSelectionChanged from running on every selection
            // change during removal and reselection. The refresh is done once, by hand, below.
            this.IsBusy = true;

            this.objectTypeListView.SuspendLayout();
            this.objectTypeListView.BeginUpdate();

            // The index was read before removal. If an item has moved up into that slot, it
            // becomes the new selection.
            otsItem.Remove();
            // Example with five items: deleting index 2 leaves four, so index 2, the old fourth
            // item, gets selected. Deleting index 4 falls to the next branch and selects the new
            // last item, index 3.
            if (this.objectTypeListView.Items.Count > index)
            {
                var selectedOts = this.objectTypeListView.SelectedItems.OfType<ListViewItem>().ToList();
                selectedOts.Do(i => { i.Selected = false; return; });
            }
            else if (this.objectTypeListView.Items.Count > 0)
            {
                // The deleted item was the last one, so the selection moves to the new last item.
                index = this.objectTypeListView.Items.Count - 1;
            }
            else
            {
                // The list is now empty, so nothing is selected and the placeholder is shown.
                index = -1;
            }

            if (index >= 0)
            {
                otsItem = this.objectTypeListView.Items[index];
                otsItem.Selected = true;
                otsItem.EnsureVisible();
            }

            // Focus goes back to the list, so keyboard shortcuts such as Delete keep working on
            // it.
            this.objectTypeListView.Focus();

            this.objectTypeListView.EndUpdate();
            this.objectTypeListView.ResumeLayout(false);

            this.IsBusy = false;

            // The selection handler was blocked by IsBusy, so the button state and tab visibility
            // are refreshed here.
            this.UpdateObjectTypeControls();

            // This first saves the panel into currentObjectControl, which still belongs to the
            // deleted type. The deleted type's controls are then cleared right below, so those
            // saved edits do not survive.
            this.ObjectControlSelected();

            // All four controls of the deleted type lose their sections and navigation links. This
            // is what a save writes for the type.
            ots.ObjectCreator.FormView.Sections.Clear();
            ots.ObjectCreator.FormView.DisplaySectionNavigationLinks = false;
            ots.ObjectEditor.FormView.Sections.Clear();
            ots.ObjectEditor.FormView.DisplaySectionNavigationLinks = false;
            ots.ObjectRenameControl.FormView.Sections.Clear();
            ots.ObjectRenameControl.FormView.DisplaySectionNavigationLinks = false;
            ots.ObjectViewer.DetailsView.Sections.Clear();
            ots.ObjectViewer.DetailsView.DisplaySectionNavigationLinks = false;

            // Any entry with the same name is removed first, so the type appears exactly once in
            // the hidden list.
            this.notShownObjectTypes.RemoveAll(o => o.Name.Equals(ots.Name, StringComparison.OrdinalIgnoreCase));
            this.notShownObjectTypes.Add(ots);

            this.UpdateApplyButtonState();
        }

        /// <summary>
        /// This collects the distinct runtime types of the sections now listed. The wizard builder
        /// gets them so it can tell when a new section would be a second one of a type that must be
        /// unique.
        /// </summary>
        private List<Type> GetExistSectionTypes()
        {
            var sectionTypes = this.sectionListView.Items.Cast<ListViewItem>()
                          .Where(item => item.Tag != null)
                          .Select(item => item.Tag.GetType())
                          .Distinct()
                          .ToList();
            return sectionTypes;
        }

        /// <summary>
        /// The section object is created from its runtime type through a constructor that takes the
        /// configuration type. A section type without such a constructor makes Activator throw.
        /// </summary>
        private WebInterfaceSectionSettings CreateSection(Type sectionType)
        {
            var section = (WebInterfaceSectionSettings)Activator.CreateInstance(sectionType, new[] { this.objectTypesSettings.ConfigurationType });
            return section;
        }
        
        /// <summary>
        /// This copies the wizard's title, description and hidden-by-default choice into a section.
        /// It is used both for new sections and for editing existing ones.
        /// </summary>
        private static void UpdateSection(WebInterfaceSectionSettings section, WizardData data)
        {
            if (section == null)
                throw new ArgumentNullException("section");
            if (data == null)
                throw new ArgumentNullException("data");

            section.Title = data.SectionName;
            section.Description = data.SectionDescription;
            section.HiddenByDefault = data.HiddenByDefaultChecked;
        }

        /// <summary>
        /// The section wizard is run for the current tab and object type. On OK, the new section is
        /// appended and selected, and any existing section of the same type is removed first when
        /// the builder reports a uniqueness clash.
        /// </summary>
        private void AddSection()
        {
            var controlType = this.GetCurrentObjectControlType();

            // This reads GetSelectedObjectType().Name without a null check. It relies on the panel
            // that holds the Add button being visible only while an object type is selected.
            var wizardData = WizardDataBuilder.BuildForAdd(this.GetExistSectionTypes(),
                controlType, this.GetSelectedObjectType().Name, WebInterfaceSchemaHelper.GetHasExchangeOrUnknown(this.admService));

            using (var wiz = new DOSWizard(wizardData))
            {
                // The wizard is centered over this dialog when it asks for CenterParent placement.
                if (FormStartPosition.CenterParent == wiz.StartPosition)
                {
                    this.TuneCenterParent(wiz);
                }

                var dr = wiz.ShowDialog(this);
                if (DialogResult.OK == dr)
                {
                    // When a section type may appear only once, the earlier section of that type
                    // is dropped. Adding it again therefore acts as a replace.
                    if (WizardDataBuilder.HasUniqueViolation(wizardData.ExistSectionsTypes, wizardData.SelectedSectionType))
                    {
                        //
                        // remove the section of the same type
                        //
                        var items = this.sectionListView.Items.Cast<ListViewItem>()
                            .Select(delItem => new { delItem, tag = delItem.Tag as WebInterfaceSectionSettings })
                            .Where(a => a.tag != null)
                            .Where(a => a.tag.GetType() == wizardData.SelectedSectionType)
                            .Select(a => a.delItem)
                            .ToList();
                        foreach (var item in items)
                        {
                            this.sectionListView.Items.Remove(item);
                        }
                    }

                    // The type comes from the wizard's choice, and the new object is filled from
                    // the same wizard data.
                    var section = this.CreateSection(wizardData.SelectedSectionType);
                    UpdateSection(section, wizardData);

                    // Selecting the new item raises the section selection handler, which loads its
                    // parameters into the panel.
                    var li = this.AddSectionItem(section);
                    li.Selected = true;
                    this.sectionListView.EnsureVisible(li.Index);
                }
            }
        }

        /// <summary>
        /// The selected section is edited in place with the wizard. The same settings object is
        /// changed and its list row refreshed, so no new section is made.
        /// </summary>
        private void EditSection()
        {
            if (this.sectionListView.SelectedItems.Count == 0)
            {
                return;
            }

            var li = this.sectionListView.SelectedItems[0];
            var section = li.Tag as WebInterfaceSectionSettings;
            var objectControlType = this.GetCurrentObjectControlType();
            // The section types listed for the builder include the edited section's own type.
            var wizardData = WizardDataBuilder.BuildForEdit(
                section,
                this.GetExistSectionTypes(),
                objectControlType,
                this.GetSelectedObjectType().Name,
                WebInterfaceSchemaHelper.GetHasExchangeOrUnknown(this.admService));
            using (var wiz = new DOSWizard(wizardData))
            {
                DialogResult dr = wiz.ShowDialog();
                if (DialogResult.OK == dr)
                {
                    // On OK the existing object is changed, so the section keeps its fields and
                    // parameters. Only the title, description and visibility come from the wizard.
                    UpdateSection(section, wizardData);
                    this.UpdateSectionItem(li, section);
                }
            }
        }

        /// <summary>
        /// After a confirmation the selected section row is removed. The section leaves the
        /// settings the next time UpdateObjectControl saves the list.
        /// </summary>
        private void DeleteSection()
        {
            if (this.sectionListView.SelectedItems.Count == 0)
            {
                return;
            }

            var message = this.resources.GetString("confirmSectionDeletion");
            if (DialogResult.Yes != MessageBox.Show(
                message,
                Strings.ConfirmDeletion,
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button1,
                MainForm.CurrentCultureMessageBoxOptions
            ))
            {
                return;
            }

            // Removing the selected row raises a deselection event for it, and that writes its
            // panel data into the section before it is dropped.
            this.sectionListView.SelectedItems[0].Remove();
            this.sectionListView.Focus();

            // The panel is reloaded from the current selection. Usually nothing is selected now,
            // so the placeholder appears.
            this.UpdateSection(false);
        }

        /// <summary>
        /// This adds fields to the selected field section through the add-field dialog. Fields
        /// picked from other sections are moved, not copied. When exactly one new field is added,
        /// its editor opens at once, and cancelling it undoes the add.
        /// </summary>
        private void AddProperty()
        {
            var objectType = this.GetSelectedObjectType();
            if (objectType == null)
            {
                return;
            }
            var taskType = this.GetCurrentObjectControlType();

            // The dialog gets a snapshot of every section's fields, taken by index, plus the
            // current section index. Later steps use both to find and restore moved fields.
            var dialogData = new AddSectionFieldDialogData
            {
                ObjectControlType = taskType,
                ObjectTypes = new[] { objectType.Name },
                ServiceSchema = this.serviceSchema,
                SectionsFields = GetSectionsFields(this.sectionListView),
                CurrentSectionIndex = GetCurrentSectionIndex(this.sectionListView),
            };

            using (var addPropDlg = new AddSectionFieldDialog(dialogData))
            {
                if (addPropDlg.ShowDialog() == DialogResult.OK)
                {
                    ICollection<string> selectedNames = addPropDlg.SelectedNames;
                    // Every chosen name is taken out of the other field sections, so a field
                    // belongs to only one section after the move.
                    RemoveForeignClones(dialogData, selectedNames);

                    // The keys are case-insensitive, so names that differ only in case go to a
                    // single entry.
                    var pairs = new Dictionary<string, Dictionary<string, string>>(cmp);
                    foreach (var cloneName in selectedNames)
                    {
                        var dict = GetFieldData(dialogData, cloneName);
                        pairs.Add(cloneName, dict);
                    }

                    // Names already in this section's list are skipped. arrPropertyItems therefore
                    // holds only the rows that were created.
                    var propertyItems = this.AddPropertyItems(pairs);
                    var arrPropertyItems = propertyItems.ToArray();

                    if (arrPropertyItems.Length > 0)
                    {
                        foreach (var propertyItem in arrPropertyItems)
                        {
                            propertyItem.Selected = true;
                        }

                        // Only a single new field opens the editor at once. Several fields are
                        // just added and selected.
                        if (1 == arrPropertyItems.Length)
                        {
                            var ok = TryEditPropertyItem(arrPropertyItems[0]);
                            if (DialogResult.Cancel == ok)
                            {
                                // If the editor is cancelled, the field goes back into its
                                // original section at its old position, and the new row is taken
                                // out of this list.
                                RestoreField(this.sectionListView, dialogData, arrPropertyItems[0].Name);
                                this.propertyListView.Items.Remove(arrPropertyItems[0]);
                            }
                        }
                    }

                    // The selection is rebuilt from all chosen names, including fields that were
                    // already in this section and were not added again.
                    this.propertyListView.SelectedItems.Clear();
                    foreach (ListViewItem li in this.propertyListView.Items)
                    {
                        if (pairs.ContainsKey(li.Name))
                        {
                            li.Selected = true;
                        }
                    }

                    //
                    // make sure the item is visible
                    //
                    if (this.propertyListView.SelectedItems.Count > 0)
                    {
                        this.propertyListView.SelectedItems[0].EnsureVisible();
                    }

                    this.propertyListView.Focus();
                }
            }

            this.UpdateFieldSectionControls();
        }

        /// <summary>
        /// When a field move is cancelled, the field is put back into the section it came from. The
        /// snapshot from dialogData gives its old index, and the field section is rebuilt with the
        /// field back at that index. The current section is never touched.
        /// </summary>
        internal static void RestoreField(ListView listView, AddSectionFieldDialogData dialogData, string fieldName)
        {
            foreach (var li in listView.Items.Cast<ListViewItem>())
            {
                var section = li.Tag as WebInterfaceFieldSectionSettings;
                if (section != null)
                {
                    var sectionIndex = li.Index;
                    // The snapshot is indexed in the same way as the list. If the list now has
                    // more items than the snapshot, the loop stops.
                    if (dialogData.SectionsFields.Count <= sectionIndex)
                    {
                        return;
                    }
                    // The current section is skipped, because the cancelled field is removed from
                    // that list separately.
                    if (dialogData.CurrentSectionIndex != sectionIndex)
                    {
                        var dict = dialogData.SectionsFields[sectionIndex].Item2;
                        if (dict != null)
                        {
                            // The position is taken from the snapshot's key order, which is the
                            // field order when the dialog opened.
                            var i = dict.Keys.ToList().IndexOf(fieldName);
                            if(i >= 0)
                            {
                                // The section's fields are copied into a fresh dictionary, with
                                // the restored field added when the copy reaches index i. Example:
                                // snapshot [a, b, c] and current fields [a, c] with b restored
                                // give i = 1, so the copy runs a, then b, then c.
                                var oldFields = new Dictionary<string, Dictionary<string, string>>(section.SectionFields.Count + 1);
                                var inserted = false;
                                var j = 0;
                                foreach(var pair in section.SectionFields)
                                {
                                    // The field is inserted before the field at position i, so it
                                    // takes back its old index.
                                    if (j == i)
                                    {
                                        oldFields[fieldName] = dict[fieldName].GetCopy();
                                        inserted = true;
                                    }
                                    oldFields[pair.Key] = pair.Value.GetCopy();
                                    ++j;
                                }

                                // If i is past the end, for example because later fields were also
                                // moved away, the field is appended.
                                if (!inserted)
                                {
                                    oldFields[fieldName] = dict[fieldName].GetCopy();
                                }

                                // The fields are rewritten by clearing and adding, so the section
                                // keeps the same dictionary object and only its order changes.
                                section.SectionFields.Clear();
                                foreach (var pair in oldFields)
                                {
                                    section.SectionFields.Add(pair.Key, pair.Value);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A field's settings are looked up by name, case-insensitively, across the snapshot of all
        /// field sections. The first match is returned as a copy, or an empty dictionary when the
        /// field exists nowhere yet.
        /// </summary>
        internal static Dictionary<string, string> GetFieldData(AddSectionFieldDialogData dialogData, string fieldName)
        {
            return (dialogData.SectionsFields.Where(t => t.Item2 != null) // exclude non field sections
                .SelectMany(t => t.Item2) // select fields from every section
                .Where(p => cmp.Equals(p.Key, fieldName)) // select only the requested field
                .Select(p => p.Value)
                .FirstOrDefault() ?? new Dictionary<string, string>(cmp))
                .GetCopy(); // copy it
        }

        /// <summary>
        /// Every chosen name is removed from all field sections except the current one. Each
        /// section is rebuilt without those names, and the remaining fields keep their order.
        /// </summary>
        private void RemoveForeignClones(AddSectionFieldDialogData dialogData, ICollection<string> selectedNames)
        {
            foreach (var li in this.sectionListView.Items.Cast<ListViewItem>())
            {
                var section = li.Tag as WebInterfaceFieldSectionSettings;
                // The current section is skipped. Its list rows are handled by AddPropertyItems,
                // which ignores names already shown.
                if (section != null && dialogData.CurrentSectionIndex != li.Index)
                {
                    var oldFields = new Dictionary<string, Dictionary<string, string>>(section.SectionFields.Count, cmp);
                    foreach (var pair in section.SectionFields)
                    {
                        // Case-insensitive matching means "Mail" chosen in the dialog also removes
                        // "mail" from another section.
                        if(!selectedNames.Contains(pair.Key, cmp))
                        {
                            oldFields.Add(pair.Key, pair.Value);
                        }
                    }
                    section.SectionFields.Clear();
                    foreach (var pair in oldFields)
                    {
                        section.SectionFields.Add(pair.Key, pair.Value);
                    }
                }
            }
        }

        /// <summary>
        /// This returns the index of the first selected list item, or -1 when nothing is selected.
        /// </summary>
        internal static int GetCurrentSectionIndex(ListView listView)
        {
            var currentSectionIndex = -1;
            if (listView.SelectedIndices.Count < 1)
            {
                return currentSectionIndex;
            }
            
            currentSectionIndex = listView.SelectedIndices[0];
            return currentSectionIndex;
        }

        /// <summary>
        /// The snapshot has exactly one entry per list row, in row order, so CurrentSectionIndex
        /// and ListViewItem.Index line up with positions in the snapshot. Non-field sections get a
        /// null field dictionary, which GetFieldData and RestoreField skip.
        /// </summary>
        internal static List<global::Daldalio.Adaxes.Web.UI.Configuration.Utils.Tuple<string, Dictionary<string, Dictionary<string, string>>>> GetSectionsFields(ListView fromListView)
        {
            var result = new List<global::Daldalio.Adaxes.Web.UI.Configuration.Utils.Tuple<string, Dictionary<string, Dictionary<string, string>>>>(fromListView.Items.Count);
            foreach (var li in fromListView.Items.Cast<ListViewItem>())
            {
                var baseSection = li.Tag as WebInterfaceSectionSettings;
                // A row without a section Tag still gets an entry, named after the row, to keep
                // the indexes aligned.
                if (baseSection == null)
                {
                    result.Add(global::Daldalio.Adaxes.Web.UI.Configuration.Utils.Tuple.Create(li.Name, default(Dictionary<string, Dictionary<string, string>>)));
                    continue;
                }

                // The title is kept for non-field sections, so the dialog can list them, but they
                // carry no fields.
                var fieldSection = li.Tag as WebInterfaceFieldSectionSettings;
                if (fieldSection == null)
                {
                    result.Add(global::Daldalio.Adaxes.Web.UI.Configuration.Utils.Tuple.Create(baseSection.Title, default(Dictionary<string, Dictionary<string, string>>)));
                    continue;
                }

                // The fields are copied, so later changes to the section do not change the
                // snapshot that RestoreField depends on.
                result.Add(global::Daldalio.Adaxes.Web.UI.Configuration.Utils.Tuple.Create(fieldSection.Title, fieldSection.SectionFields.GetCopy()));
            }

            return result;
        }

        /// <summary>
        /// One row is added for each field whose name is not already in the list, compared
        /// case-insensitively. Only the new rows are returned, and the list is redrawn once for the
        /// whole batch.
        /// </summary>
        private IEnumerable<ListViewItem> AddPropertyItems(Dictionary<string, Dictionary<string, string>> sectionFields)
        {
            // The current names are read before any rows are added, so duplicates inside
            // sectionFields itself are not filtered here.
            var oldNames = this.propertyListView.Items.Cast<ListViewItem>().Select(i => i.Name).Distinct(cmp).ToList();
            var newPairs = sectionFields.Where(f => !oldNames.Contains(f.Key, cmp));
            // ToArray runs the lazy filter and the item creation once, before the list changes.
            var propertyItems = newPairs.Select(this.CreatePropertyItem).ToArray();
            if (propertyItems.Length > 0)
            {
                this.propertyListView.SuspendLayout();
                this.propertyListView.BeginUpdate();
                // AddRange inside BeginUpdate and EndUpdate redraws the list once, not once per
                // row.
                this.propertyListView.Items.AddRange(propertyItems);
                this.propertyListView.EndUpdate();
                this.propertyListView.ResumeLayout(false);
                this.propertyListView.PerformLayout();
            }
            return propertyItems;
        }

        /// <summary>
        /// A property row is built: the display name and icon, the field key as Name, the field
        /// dictionary as Tag, and a second subitem. That subitem is either a Configure link with
        /// Tag true or an empty cell with Tag false.
        /// </summary>
        private ListViewItem CreatePropertyItem(KeyValuePair<string, Dictionary<string, string>> field)
        {
            var objectType = this.GetSelectedObjectType();
            if (objectType == null)
            {
                // Display names depend on the selected object type, so rows cannot be built
                // without one.
                throw new InvalidOperationException(Strings.ObjectTypeIsNull);
            }

            //
            // get display name
            //
            int imageIndex = -1;

            string displayName;
            // Well-known fields use their fixed display name and no icon, since imageIndex stays
            // -1. Other fields use the schema display name and a text icon (0) or a binary icon
            // (1). Without a schema they always get the text icon.
            if (!WellKnownSectionFieldsHelper.GetFieldDisplayName(field.Key, out displayName))
            {
                displayName = WebInterfaceSchemaHelper.GetPropertyDisplayName(field.Key, objectType.Name, this.serviceSchema);
                imageIndex = this.serviceSchema == null || AdsiSchemaHelper.IsHumanReadable(this.serviceSchema, field.Key) ? 0 : 1;
            }

            //
            // create item
            //
            var li = new ListViewItem(displayName);
            // The field key is kept in Name. Saving, name matching and the field editor all use
            // it, not the displayed text.
            li.Name = field.Key;
            li.ImageIndex = imageIndex;
            // The Tag refers to the given dictionary itself. Callers that must not share it pass
            // copies, as AddProperty does through GetFieldData.
            li.Tag = field.Value;

            //
            // create subItems
            //
            var controlType = this.GetCurrentObjectControlType();

            // Whether a field gets a Configure link depends on the field and on the control type
            // of the current tab.
            if (EditorControlFactory.HasEditor(serviceSchema, field.Key, controlType))
            {
                // Item styling must be turned off, or the subitem's own color and font would be
                // ignored and the link would look like plain text.
                li.UseItemStyleForSubItems = false;

                var subItem = new ListViewItem.ListViewSubItem(li, global::Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.Resources.Strings.Configure);
                subItem.ForeColor = Color.FromArgb(100, 139, 203);
                subItem.BackColor = li.BackColor;
                subItem.Font = new Font(li.Font, FontStyle.Regular);
                // The boxed true is the marker that HasPropertyEditor and the hover logic check.
                // Every row gets a bool here, so those checks can rely on the type.
                subItem.Tag = true;
                li.SubItems.Add(subItem);
            }
            else
            {
                // Without a link the second cell is empty. Its false Tag makes clicks and hovers
                // on it do nothing.
                li.UseItemStyleForSubItems = true;

                var subItem = new ListViewItem.ListViewSubItem(li, "");
                subItem.Tag = false;
                li.SubItems.Add(subItem);
            }

            return li;
        }

        /// <summary>
        /// After a confirmation, all selected property rows are removed. The prompt names a single
        /// property directly and lists up to nine names for several.
        /// </summary>
        private void DeleteProperties()
        {
            if (this.propertyListView.SelectedItems.Count == 0)
            {
                return;
            }

            string message;
            if (this.propertyListView.SelectedItems.Count == 1)
            {
                message = string.Format(ic, Strings.ConfirmSinglePropertyDeletionTemplate, this.propertyListView.SelectedItems[0].Text);
            }
            else
            {
                // At most ten names are taken, and a tenth name becomes "...". Example: fifteen
                // selected rows give nine names and an ellipsis. Exactly ten selected rows also
                // show nine names and "...".
                var list = this.propertyListView.SelectedItems.Cast<ListViewItem>().Take(10).Select(i => i.Text).ToArray();
                if (list.Length == 10)
                {
                    list[9] = "...";
                }
                var names = String.Join(System.Environment.NewLine + "    ", list);

                message = Resources.Strings.ConfirmPropertiesDeletion + System.Environment.NewLine + "    " + names;
            }

            if (DialogResult.Yes != MessageBox.Show(
                message,
                Resources.Strings.ConfirmDeletion,
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button1,
                MainForm.CurrentCultureMessageBoxOptions
            ))
            {
                return;
            }

            // The first selected index is removed until none remain. This avoids changing the
            // selection collection while looping over it.
            while (this.propertyListView.SelectedItems.Count > 0)
            {
                this.propertyListView.Items.RemoveAt(this.propertyListView.SelectedIndices[0]);
            }

            this.propertyListView.Focus();

            this.UpdateFieldSectionControls();
        }

        /// <summary>
        /// Each selected item moves up one place, and nothing moves when the first selected item is
        /// already at the top. Example: [A, B, C] with C selected becomes [A, C, B].
        /// </summary>
        private static void MoveUpSelectedItems(ListView listView)
        {
            // Checking only the first selected item is enough, because items below it always have
            // room to move up.
            if (listView.SelectedItems.Count == 0 || listView.SelectedItems[0].Index == 0)
            {
                return;
            }

            foreach (ListViewItem li in listView.SelectedItems)
            {
                int index = li.Index;
                listView.Items.RemoveAt(index);
                listView.Items.Insert(index - 1, li);
            }

            // Focus and scrolling follow the first selected item, so the moved block stays in
            // view.
            listView.SelectedItems[0].Focused = true;
            listView.EnsureVisible(listView.SelectedItems[0].Index);
        }
        
        /// <summary>
        /// Each selected item moves down one place, and nothing moves when the last selected item
        /// is already at the bottom.
        /// </summary>
        private static void MoveDownSelectedItems(ListView listView)
        {
            if (listView.SelectedItems.Count == 0 || listView.SelectedItems[listView.SelectedItems.Count - 1].Index == listView.Items.Count - 1)
            {
                return;
            }

            // Items are moved from the bottom up, so the lower selected items move first and
            // adjacent selected items do not swap with each other.
            for (int i = listView.SelectedItems.Count - 1; i >= 0; i--)
            {
                var li = listView.SelectedItems[i];
                int index = li.Index;
                listView.Items.RemoveAt(index);
                listView.Items.Insert(index + 1, li);
            }

            listView.SelectedItems[0].Focused = true;
            listView.EnsureVisible(listView.SelectedItems[0].Index);
        }
        
        /// <summary>
        /// This returns the settings behind the selected object type row, or null when nothing is
        /// selected.
        /// </summary>
        private WebInterfaceObjectTypeSettings GetSelectedObjectType()
        {
            if (this.objectTypeListView.SelectedItems.Count == 0)
            {
                return null;
            }

            return this.objectTypeListView.SelectedItems[0].Tag as WebInterfaceObjectTypeSettings;
        }

        /// <summary>
        /// This returns the DetailsView or FormView of the control being edited, or null when there
        /// is none.
        /// </summary>
        private WebInterfaceObjectViewSettings GetSelectedObjectControlSettings()
        {
            if (this.currentObjectControl == null)
            {
                return null;
            }

            WebInterfaceObjectViewSettings objViewSettings = null;
            if (this.currentObjectControl is WebInterfaceObjectViewerSettings)
            {
                objViewSettings = ((WebInterfaceObjectViewerSettings)this.currentObjectControl).DetailsView;
            }
            else if (this.currentObjectControl is WebInterfaceObjectFormViewControlSettings)
            {
                objViewSettings = ((WebInterfaceObjectFormViewControlSettings)this.currentObjectControl).FormView;
            }

            if (objViewSettings == null)
            {
                return null;
            }

            return objViewSettings;
        }

        /// <summary>
        /// The selected object type's settings for the current tab are returned: the creator,
        /// editor or rename control, or the viewer.
        /// </summary>
        private object GetSelectedObjectControl()
        {
            var objectType = this.GetSelectedObjectType();
            if (objectType == null)
            {
                return null;
            }

            var taskType = this.GetCurrentObjectControlType();

            switch (taskType)
            {
                case WebInterfaceObjectControlType.Creator:
                    return objectType.ObjectCreator;
                case WebInterfaceObjectControlType.Editor:
                    return objectType.ObjectEditor;
                case WebInterfaceObjectControlType.RenameControl:
                    return objectType.ObjectRenameControl;
                case WebInterfaceObjectControlType.Viewer:
                    return objectType.ObjectViewer;
            }

            return null;                    // we should never get here
        }

        /// <summary>
        /// The default settings are read again from DefaultConfigurationObject, and the entry for
        /// the selected type and current tab is returned. The result is null when there is no
        /// default configuration, no selection, or no default entry for the type.
        /// </summary>
        private WebInterfaceObjectViewSettings GetDefaultObjectControlSettings()
        {
            if (this.objectTypesSettings.DefaultConfigurationObject == null)
            {
                return null;
            }

            var objectType = this.GetSelectedObjectType();
            if (objectType == null)
            {
                return null;
            }

            // A new collection of the same runtime type is made, so the working settings are not
            // touched by loading the defaults.
            var defaultObjectTypesSettings = (WebInterfaceObjectTypesSettings)Activator.CreateInstance(this.objectTypesSettings.GetType(), new[] { this.objectTypesSettings.ConfigurationType });
            defaultObjectTypesSettings.ConfigurationObject = this.objectTypesSettings.DefaultConfigurationObject;
            // Load reads from the configuration object on every call, so each CanResetToDefault
            // check reads the defaults again.
            defaultObjectTypesSettings.Load();

            WebInterfaceObjectTypeSettings defaultObjectType = null;
            foreach (var defOt in defaultObjectTypesSettings.Items)
            {
                // Object type names are matched case-insensitively against the defaults.
                if (cmp.Equals(defOt.Name, objectType.Name))
                {
                    defaultObjectType = defOt;
                    break;
                }
            }
            if (defaultObjectType == null)
            {
                return null;
            }

            var controlType = this.GetCurrentObjectControlType();

            switch (controlType)
            {
                case WebInterfaceObjectControlType.Creator:
                    return defaultObjectType.ObjectCreator.FormView;
                case WebInterfaceObjectControlType.Editor:
                    return defaultObjectType.ObjectEditor.FormView;
                case WebInterfaceObjectControlType.RenameControl:
                    return defaultObjectType.ObjectRenameControl.FormView;
                case WebInterfaceObjectControlType.Viewer:
                    return defaultObjectType.ObjectViewer.DetailsView;
            }

            return null;
        }

        /// <summary>
        /// Reset is offered only when defaults exist and have at least one section for this type
        /// and tab.
        /// </summary>
        private bool CanResetToDefault()
        {
            var defObjectControlSettings = this.GetDefaultObjectControlSettings();
            return defObjectControlSettings != null && defObjectControlSettings.Sections.Count > 0;
        }

        /// <summary>
        /// A section row is created with its visibility subitem and appended. Exchange sections
        /// first get their scope from the selected object type, because that scope depends on the
        /// type.
        /// </summary>
        private ListViewItem AddSectionItem(WebInterfaceSectionSettings section)
        {
            var ot = this.GetSelectedObjectType();
            var exSection = section as WebInterfaceExchangeSectionSettings;
            if (ot != null && exSection != null)
            {
                exSection.Scope = ControlDataBuilder.GetSubset(ot.Name);
            }

            var item = new ListViewItem();
            item.Tag = section;
            // SubItems[1] must exist before UpdateSectionItem, which writes the visibility value
            // into it.
            var subItem = new ListViewItem.ListViewSubItem();
            item.SubItems.Add(subItem);
            this.sectionListView.Items.Add(item);
            this.UpdateSectionItem(item, section);
            return item;
        }

        /// <summary>
        /// The row text is set from the section title and the visibility cell from HiddenByDefault.
        /// The enum is kept in the Tag for saving, and its name is the resource key for the
        /// displayed text.
        /// </summary>
        private void UpdateSectionItem(ListViewItem item, WebInterfaceSectionSettings section)
        {
            item.Text = section.Title;
            item.SubItems[1].Tag = section.HiddenByDefault ? VisibilityType.AllPropertiesClicked : VisibilityType.Always;
            item.SubItems[1].Text = this.resources.GetString(item.SubItems[1].Tag.ToString());
        }

        /// <summary>
        /// Moving up needs a selected row that holds a section and that is not the first row.
        /// </summary>
        private bool CanMoveUpSection()
        {
            var section = this.sectionListView.SelectedItems.Count > 0 ? this.sectionListView.SelectedItems[0].Tag as WebInterfaceSectionSettings : null;
            return section != null && this.sectionListView.SelectedItems[0].Index > 0;
        }

        /// <summary>
        /// Moving down needs a selected row that is not the last row; its Tag is not checked.
        /// </summary>
        private bool CanMoveDownSection()
        {
            return this.sectionListView.SelectedItems.Count > 0 && this.sectionListView.SelectedItems[0].Index < this.sectionListView.Items.Count - 1;
        }

        /// <summary>
        /// Moving properties up needs a selection whose first item is not at the top.
        /// </summary>
        private bool CanMoveUpProperties()
        {
            return this.propertyListView.SelectedItems.Count > 0 && this.propertyListView.SelectedItems[0].Index > 0;
        }

        /// <summary>
        /// Moving properties down needs a selection whose last item is not at the bottom, because
        /// MoveDownSelectedItems moves the whole block.
        /// </summary>
        private bool CanMoveDownProperties()
        {
            return this.propertyListView.SelectedItems.Count > 0 && this.propertyListView.SelectedItems[this.propertyListView.SelectedItems.Count - 1].Index < this.propertyListView.Items.Count - 1;
        }

        /// <summary>
        /// Each control type is mapped to its tab page. UpdateObjectControlTabsVisibility uses this
        /// map for removal and reinsertion.
        /// </summary>
        private Dictionary<WebInterfaceObjectControlType, TabPage> CreateControlTabPagesMap()
        {
            var dict = new Dictionary<WebInterfaceObjectControlType, TabPage>();

            dict[WebInterfaceObjectControlType.Viewer] = viewViewTabPage;
            dict[WebInterfaceObjectControlType.Creator] = createViewTabPage;
            dict[WebInterfaceObjectControlType.Editor] = modifyViewTabPage;
            dict[WebInterfaceObjectControlType.RenameControl] = renameViewTabPage;

            return dict;
        }

        #endregion

        #region Override

        /// <summary>
        /// The whole object types collection is saved through the configuration manager, and the
        /// method reports success without checking that manager's result.
        /// </summary>
        protected override bool SaveSettings()
        {
            WebInterfaceConfigurationManager.Instance.SaveConfigurationSettings(this.objectTypesSettings);
            return true;
        }

        /// <summary>
        /// The working collection is reloaded from its configuration object.
        /// </summary>
        protected override void LoadSettings()
        {
            this.objectTypesSettings.Load();
        }

        /// <summary>
        /// All three levels are synced in the given direction: the selected section's panel, then
        /// the current control's section list, then the object type list. Order matters when
        /// saving, because each step reads what the step before it wrote.
        /// </summary>
        protected override void UpdateData(bool save)
        {
            //
            // update the section to be sure that we work with the up-to-date data
            //
            this.UpdateSection(save);
            // With save set to false this reloads the section list. The object type step after it
            // still rebuilds Items from the UI in both directions.
            this.UpdateObjectControl(save, this.currentObjectControl);
            this.UpdateObjectTypes();
        }

        /// <summary>
        /// Modification is judged only by the settings collection, so edits still sitting in
        /// controls count only after UpdateData(true) has copied them in.
        /// </summary>
        protected override bool IsModified()
        {
            return this.objectTypesSettings.IsModified();
        }

        private void SaveToAllButtonClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// After a confirmation naming the current control type, the current control's sections are
        /// replaced with the defaults. The result is logged only when the reset succeeds.
        /// </summary>
        private void resetToDefaultsButton_Click(object sender, EventArgs e)
        {
            var controlType = this.GetCurrentObjectControlType();
            string controlTypeName = null;
            if (controlType == WebInterfaceObjectControlType.Viewer)
            {
                controlTypeName = this.resources.GetString("objectViewer");
            }
            else if (controlType == WebInterfaceObjectControlType.Creator)
            {
                controlTypeName = this.resources.GetString("createForm");
            }
            else if (controlType == WebInterfaceObjectControlType.Editor)
            {
                controlTypeName = this.resources.GetString("modifyForm");
            }
            else if (controlType == WebInterfaceObjectControlType.RenameControl)
            {
                controlTypeName = this.resources.GetString("renameForm");
            }

            // If the template resource is missing, Fail returns its key. The message then falls
            // back to that key text instead of failing on a null format string.
            var message = string.Format(CultureInfo.CurrentCulture, this.resources.GetString("configurationSettingsResetConfirmationTemplate") ?? Fail("configurationSettingsResetConfirmationTemplate"), controlTypeName);
            var dr = MessageBox.Show(
                message,
                this.Text,
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Exclamation,
                MessageBoxDefaultButton.Button1,
                Forms.MainForm.CurrentCultureMessageBoxOptions
            );
            // Only Yes resets. No and Cancel leave the settings as they are.
            if (dr == DialogResult.Yes)
            {
                if (this.ResetToDefault())
                {
                    this.objectTypeListView.Focus();
                    ConfiguratorLogger.Log(MessageType.Information, this.resources.GetString("configurationSettingsResetMessage"));
                }
            }
        }

        /// <summary>
        /// The control type is unboxed from the selected tab's Tag, which InitializeControls set on
        /// all four pages.
        /// </summary>
        private WebInterfaceObjectControlType GetCurrentObjectControlType()
        {
            return (WebInterfaceObjectControlType)this.viewsTabControl.SelectedTab.Tag;
        }

        #endregion

        #region Events

        /// <summary>
        /// This returns the missing resource key itself, so it can act as fallback text.
        /// </summary>
        private static string Fail(string invalidKey)
        {
            return invalidKey;
        }

        /// <summary>
        /// The property menu items are enabled with the same rules as the matching buttons when the
        /// menu opens.
        /// </summary>
        private void propertyListContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            var anySelection = this.propertyListView.SelectedItems.Count > 0;
            this.propertyListDeleteStripMenuItem.Enabled = anySelection;
            this.propertyListMoveUpStripMenuItem.Enabled = this.CanMoveUpProperties();
            this.propertyListMoveDownStripMenuItem.Enabled = this.CanMoveDownProperties();
        }

        private void sectionListContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            var anySelection = this.sectionListView.SelectedItems.Count > 0;
            this.sectionListEditStripMenuItem.Enabled = anySelection;
            this.sectionListDeleteStripMenuItem.Enabled = anySelection;
            this.sectionListMoveUpStripMenuItem.Enabled = this.CanMoveUpSection();
            this.sectionListMoveDownStripMenuItem.Enabled = this.CanMoveDownSection();
        }

        private void objectTypeListContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            var anySelection = this.objectTypeListView.SelectedItems.Count > 0;
            this.objectTypeListDeleteStripMenuItem.Enabled = anySelection;
        }

        /// <summary>
        /// This handler runs for both deselection and selection. It is skipped while IsBusy is set,
        /// and otherwise it resets the remembered sections, updates the type controls and loads the
        /// current tab for the new type.
        /// </summary>
        private void objectTypeListView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (this.IsBusy)
            {
                return;
            }

            // Remembered section indexes belong to the previous type, so all tabs start at section
            // 0 for the new type.
            this.ClearRecentSections();
            this.UpdateObjectTypeControls();
            this.ObjectControlSelected();
        }

        /// <summary>
        /// A tab change saves the old control's data and loads the new control through
        /// ObjectControlSelected.
        /// </summary>
        private void viewsTabControl_Selected(object sender, TabControlEventArgs e)
        {
            this.ObjectControlSelected();
        }

        /// <summary>
        /// When selection changes, the event's own item is used rather than the current selection.
        /// A deselection (IsSelected false) writes the panel into the section that is losing the
        /// selection, and a selection loads the new section into the panel.
        /// </summary>
        private void sectionListView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            this.SaveRecentSection();
            // This order is what keeps edits: the old section is saved on its deselect event
            // before the newly selected section overwrites the panel.
            this.UpdateSection(!e.IsSelected, e.Item.Tag as WebInterfaceSectionSettings);
        }

        /// <summary>
        /// Activating a section row, for example by double-clicking it or pressing Enter, opens the
        /// edit wizard.
        /// </summary>
        private void sectionListView_ItemActivate(object sender, EventArgs e)
        {
            this.EditSection();
        }

        private void propertyListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.UpdateFieldSectionControls();
        }

        private void addObjectTypeButton_Click(object sender, EventArgs e)
        {
            this.AddObjectType();
        }

        private void deleteObjectTypeButton_Click(object sender, EventArgs e)
        {
            if (this.objectTypeListView.SelectedItems.Count > 0)
            {
                this.DeleteObjectType();
            }
        }

        private void addSectionButton_Click(object sender, EventArgs e)
        {
            this.AddSection();
        }

        private void deleteSectionButton_Click(object sender, EventArgs e)
        {
            if (this.sectionListView.SelectedItems.Count > 0)
            {
                this.DeleteSection();
            }
        }

        private void editSectionButton_Click(object sender, EventArgs e)
        {
            if (this.sectionListView.SelectedItems.Count > 0)
            {
                this.EditSection();
            }
        }

        private void sectionUpButton_Click(object sender, EventArgs e)
        {
            if (this.CanMoveUpSection())
            {
                MoveUpSelectedItems(this.sectionListView);
            }
        }

        private void sectionDownButton_Click(object sender, EventArgs e)
        {
            if (this.CanMoveDownSection())
            {
                MoveDownSelectedItems(this.sectionListView);
            }
        }

        private void addPropertyButton_Click(object sender, EventArgs e)
        {
            this.AddProperty();
        }

        private void deletePropertyButton_Click(object sender, EventArgs e)
        {
            if (this.propertyListView.SelectedItems.Count > 0)
            {
                this.DeleteProperties();
            }
        }

        private void propertyUpButton_Click(object sender, EventArgs e)
        {
            if (this.CanMoveUpProperties())
            {
                MoveUpSelectedItems(this.propertyListView);
            }
        }

        private void propertyDownButton_Click(object sender, EventArgs e)
        {
            if (this.CanMoveDownProperties())
            {
                MoveDownSelectedItems(this.propertyListView);
            }
        }

        /// <summary>
        /// The default settings are copied into the current control's settings, and that change is
        /// saved at once through the configuration manager, not left for Apply. The lists are then
        /// reloaded. It returns false when there are no current settings, no defaults, or the save
        /// fails.
        /// </summary>
        private bool ResetToDefault()
        {
            var taskSettings = this.GetSelectedObjectControlSettings();
            if (taskSettings == null)
            {
                return false;
            }

            var defTaskSettings = this.GetDefaultObjectControlSettings();
            if (defTaskSettings == null)
            {
                return false;
            }

            // CopyTo writes into the live settings object, so the viewer or form held by
            // currentObjectControl now has the default sections.
            defTaskSettings.CopyTo(taskSettings);
            // Only these control settings are saved here, independent of the dialog's other
            // unsaved changes.
            if (!WebInterfaceConfigurationManager.Instance.SaveConfigurationSettings(taskSettings))
            {
                return false;
            }

            // The section list is reloaded from the reset settings, and the first section is
            // selected so its panel shows.
            this.UpdateObjectControl(false, this.currentObjectControl);

            if (this.sectionListView.Items.Count > 0)
            {
                this.sectionListView.Items[0].Selected = true;
            }
            else
            {
                this.sectionListView.SelectedIndices.Clear();
            }
            this.UpdateSectionControls();

            return true;
        }

        /// <summary>
        /// The data is invalid as soon as any object type's check returns false. That check
        /// navigates to the problem and shows an error before returning.
        /// </summary>
        protected override bool IsDataValid()
        {
            foreach (var otItem in this.objectTypeListView.Items.Cast<ListViewItem>())
            {
                // HasErrorOnExchangePropertiesSection returns true when the type passes and false
                // when it has found and shown an error.
                if (!this.HasErrorOnExchangePropertiesSection(otItem))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only the first Exchange section in a type's viewer DetailsView is checked. If none of
        /// the properties in the type's subset is turned on in its property bag, the type, the
        /// Viewer tab and the section are selected, an error is shown, and false is returned. Every
        /// other case returns true.
        /// </summary>
        private bool HasErrorOnExchangePropertiesSection(ListViewItem otItem)
        {
            var ot = otItem.Tag as WebInterfaceObjectTypeSettings;
            if (ot == null)
            {
                // Rows without settings, viewers without a details view, and empty section lists
                // have nothing to check, so they pass.
                return true;
            }

            if (ot.ObjectViewer == null)
            {
                return true;
            }

            if (ot.ObjectViewer.DetailsView == null)
            {
                return true;
            }

            var secs = ot.ObjectViewer.DetailsView.Sections;
            if (secs == null)
            {
                return true;
            }

            if (secs.Count == 0)
            {
                return true;
            }

            // Only the first Exchange section is checked; any later ones are not examined.
            var exSection = secs.FirstOrDefault(s => s is WebInterfaceExchangeSectionSettings) as WebInterfaceExchangeSectionSettings;
            if (exSection == null)
            {
                return true;
            }

            // The bag holds the section's per-property flags. p.Get(bag) reads one property's flag
            // from it.
            var bag = exSection.ExchangeProperties.Bag;
            BNode subset = ControlDataBuilder.GetSubset(ot.Name);
            // One enabled property in the type's subset is enough to pass.
            var anyPropertyAvaliable = BNode.EnumerateProps(subset).Any(p => p.Get(bag));
            if (anyPropertyAvaliable)
            {
                return true;
            }

            // Selecting the row raises the object type selection handler, which loads this type's
            // tabs into the controls.
            this.objectTypeListView.SelectedItems.Clear();
            otItem.EnsureVisible();
            this.objectTypeListView.FocusedItem = otItem;
            otItem.Selected = true;

            // If the selected type hides the Viewer tab, the section cannot be shown, and the type
            // passes even though no property is enabled.
            if (!this.viewsTabControl.TabPages.Contains(this.viewViewTabPage))
            {
                return true;
            }

            // Selecting the Viewer tab raises viewsTabControl_Selected, which loads the viewer
            // sections. The loop below can then find exSection by reference among the rows.
            this.viewsTabControl.SelectTab(this.viewViewTabPage);

            foreach (ListViewItem sectionItem in this.sectionListView.Items)
            {
                if (object.ReferenceEquals(exSection, sectionItem.Tag))
                {
                    this.sectionListView.SelectedItems.Clear();
                    sectionItem.EnsureVisible();
                    this.sectionListView.FocusedItem = sectionItem;
                    sectionItem.Selected = true;
                    // The section row is selected first, so its parameters are loaded into the
                    // Exchange control before it shows the error.
                    this.exchangeSectionParametersControl.ShowError(
                        Strings.ExchangePropertiesMessageTitle_NoPropertiesSelected
                        , Strings.ExchangePropertiesMessageText_SpecifyAvailableProperties
                    );
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A key shortcut opens the field editor for the first selected property. Space alone or
        /// Ctrl+Enter opens it, and any key with Alt or Shift held is ignored.
        /// </summary>
        private void PropertyListViewOnKeyUp(object sender, KeyEventArgs e)
        {
            // Alt and Shift combinations are left to other handlers, for example Shift+Space.
            if (e.Alt || e.Shift)
            {
                return;
            }

            // With Ctrl held, only Enter counts. Without it, only Space counts.
            if (e.Control)
            {
                if (e.KeyCode != Keys.Return)
                {
                    return;
                }
            }
            else
            {
                if (e.KeyCode != Keys.Space)
                {
                    return;
                }
            }

            var sel = this.propertyListView.SelectedItems;
            if (sel.Count == 0)
            {
                return;
            }

            var li = sel[0];
            this.TryEditPropertyItem(li);

            e.Handled = true;
        }

        /// <summary>
        /// The field editor dialog opens on a copy of the row's settings. The row's Tag is replaced
        /// only on OK. The result is None when the row cannot be edited, Cancel when the dialog is
        /// dismissed, and OK when the settings were replaced.
        /// </summary>
        private DialogResult TryEditPropertyItem(ListViewItem item)
        {
            // Rows without a Configure link are not editable, so the caller gets None and no
            // dialog opens.
            if (!HasPropertyEditor(item))
                return DialogResult.None;

            item.EnsureVisible();
            item.Selected = true;

            // this method is available only if there's something selected, so
            // ref to object type is not null here
            var ot = this.GetSelectedObjectType();
            // AddProperty uses a Cancel result to undo an add. A None result from here, when no
            // type is selected, leaves the added field in place.
            if(ot == null)
                return DialogResult.None;

            var objectTypeName = ot.Name;

            var dict = item.Tag as Dictionary<string, string>;
            if (dict == null)
                return DialogResult.None;

            // The hover underline is cleared before the modal dialog opens. Otherwise it would
            // stay while the cursor is over the dialog.
            PropListResetFont(item);

            // copy for dialog to work with
            dict = dict.GetCopy();

            // The dialog receives the live section list of the current control, not a copy.
            var currentControl = GetSections(this.currentObjectControl);

            using (var dlg = new EditSectionFieldDialog())
            {
                dlg.SetData(this.objectTypesSettings.ConfigurationType, objectTypeName, item.Name
                    , item.Text, dict, currentControl, this.GetCurrentObjectControlType());
                // The dialog is modal and owned by this form, and nothing here changes until it
                // returns.
                var dr = dlg.ShowDialog(this);
                if (dr != DialogResult.OK)
                {
                    // On cancel the copy is thrown away, so the row keeps its original dictionary
                    // untouched.
                    return DialogResult.Cancel;
                }
                // GetData returns the edited dictionary, which becomes the row's new Tag.
                // UpdateFieldSection saves it into the section the next time the section is saved.
                dict = dlg.GetData();

                item.Tag = dict;

                item.EnsureVisible();
                item.Selected = true;
                item.Focused = true;
                if(item.ListView != null)
                    item.ListView.Focus();
            }
            // The Apply button state is refreshed, because the row now holds changed field
            // settings.
            this.UpdateApplyButtonState();

            return DialogResult.OK;
        }

        /// <summary>
        /// A row is editable only when it has a Tag, a second subitem, and a boxed true in that
        /// subitem's Tag, which is the marker CreatePropertyItem sets for fields that have an
        /// editor.
        /// </summary>
        private static bool HasPropertyEditor(ListViewItem item)
        {
            if (item == null)
                return false;
            if (item.Tag == null)
                return false;
            if (item.SubItems.Count < 2)
                return false;
            // This type check keeps the unboxing below from throwing on rows with some other Tag.
            if (!(item.SubItems[1].Tag is bool))
                return false;
            return (bool) item.SubItems[1].Tag;
        }

        #endregion
        /// <summary>
        /// The tooltip is turned off and cleared before the components container, which also owns
        /// the hover timer and image lists, is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                // Tooltips are deactivated first, so none can be shown for a control that is being
                // torn down.
                this.toolTip.Active = false;
                this.toolTip.RemoveAll();
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The control tree is built. The shared section panel and the no-object-type placeholder
        /// start on the Viewer tab, and the other three tabs start empty until
        /// UpdateSectionControls moves those controls onto the selected tab.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.resources = new System.ComponentModel.ComponentResourceManager(typeof(ObjectsViewsSectionsDialog));
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.titleLabel = new System.Windows.Forms.Label();
            this.objectTypeListLabel = new System.Windows.Forms.Label();
            this.objectTypeListView = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ObjectTypeListView();
            this.objectTypeListContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            this.objectTypeListAddStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ToolStripMenuItemEx();
            this.objectTypeListDeleteStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ToolStripMenuItemEx();
            this.addObjectTypeButton = new System.Windows.Forms.Button();
            this.deleteObjectTypeButton = new System.Windows.Forms.Button();
            this.viewsTabControl = new System.Windows.Forms.TabControl();
            this.separatorLabel = new System.Windows.Forms.Label();
            this.viewViewTabPage = new System.Windows.Forms.TabPage();
            this.createViewTabPage = new System.Windows.Forms.TabPage();
            this.modifyViewTabPage = new System.Windows.Forms.TabPage();
            this.renameViewTabPage = new System.Windows.Forms.TabPage();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.applyButton = new System.Windows.Forms.Button();
            this.upDownImageList = new System.Windows.Forms.ImageList(this.components);
            this.propertyImageList = new System.Windows.Forms.ImageList(this.components);
            this.saveToAllButton = new System.Windows.Forms.Button();
            this.resetToDefaultsButton = new System.Windows.Forms.Button();
            this.displayNavigationLinksCheckBox = new System.Windows.Forms.CheckBox();
            this.navigationLinksLabel = new System.Windows.Forms.Label();
            this.selectSectionLabel = new System.Windows.Forms.Label();
            this.propertyListView = new System.Windows.Forms.ListView();
            this.propertyListContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            this.propertyListAddStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ToolStripMenuItemEx();
            this.propertyListDeleteStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ToolStripMenuItemEx();
            this.propertyListSeparatorMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.propertyListMoveUpStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ToolStripMenuItemEx();
            this.propertyListMoveDownStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ToolStripMenuItemEx();
            this.propertyListLabel = new System.Windows.Forms.Label();
            this.sectionListView = new System.Windows.Forms.ListView();
            this.sectionListContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            this.sectionListAddStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ToolStripMenuItemEx();
            this.sectionListEditStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ToolStripMenuItemEx();
            this.sectionListDeleteStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ToolStripMenuItemEx();
            this.sectionListSeparatorMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.sectionListMoveUpStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ToolStripMenuItemEx();
            this.sectionListMoveDownStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ToolStripMenuItemEx();
            this.sectionListLabel = new System.Windows.Forms.Label();
            this.propertyUpButton = new System.Windows.Forms.Button();
            this.propertyDownButton = new System.Windows.Forms.Button();
            this.deletePropertyButton = new System.Windows.Forms.Button();
            this.addPropertyButton = new System.Windows.Forms.Button();
            this.sectionDownButton = new System.Windows.Forms.Button();
            this.sectionUpButton = new System.Windows.Forms.Button();
            this.deleteSectionButton = new System.Windows.Forms.Button();
            this.editSectionButton = new System.Windows.Forms.Button();
            this.addSectionButton = new System.Windows.Forms.Button();
            this.additionalSectionDescriptionGroupBox = new System.Windows.Forms.GroupBox();
            this.additionalSectionDescriptionLabel = new System.Windows.Forms.Label();
            this.objectControlPanel = new System.Windows.Forms.Panel();
            this.selectObjectTypeLabel = new System.Windows.Forms.Label();
            this.sectionPanel = new System.Windows.Forms.Panel();
            this.fieldSectionPanel = new System.Windows.Forms.Panel();
            this.o365SectionParametersControl = new O365SectionParametersControl();
            this.exchangeSectionParametersControl = new ExchangeSectionParametersControl();
            this.membersSectionParamsControl = new MembersSectionParamsControl();
            this.memberOfSectionParamsControl = new MemberOfSectionParamsControl();
            this.additionalSectionDescriptionGroupBox.SuspendLayout();
            this.objectTypeListContextMenuStrip.SuspendLayout();
            this.sectionListContextMenuStrip.SuspendLayout();
            this.propertyListContextMenuStrip.SuspendLayout();
            this.viewsTabControl.SuspendLayout();
            this.viewViewTabPage.SuspendLayout();
            this.createViewTabPage.SuspendLayout();
            this.modifyViewTabPage.SuspendLayout();
            this.renameViewTabPage.SuspendLayout();
            this.o365SectionParametersControl.SuspendLayout();
            this.exchangeSectionParametersControl.SuspendLayout();
            this.membersSectionParamsControl.SuspendLayout();
            this.memberOfSectionParamsControl.SuspendLayout();
            this.SuspendLayout();

            this.titleLabel.AutoSize = true;
            this.titleLabel.Location = new System.Drawing.Point(10, 13);
            this.titleLabel.Name = "propertyNameLabel";
            this.titleLabel.Size = new System.Drawing.Size(591, 13);
            this.titleLabel.TabIndex = 0;
            this.titleLabel.Text = resources.GetString("titleLabel.Text");
            this.objectTypeListLabel.AutoSize = true;
            this.objectTypeListLabel.Location = new System.Drawing.Point(10, 37);
            this.objectTypeListLabel.Name = "objectTypeListLabel";
            this.objectTypeListLabel.Size = new System.Drawing.Size(64, 13);
            this.objectTypeListLabel.TabIndex = 1;
            this.objectTypeListLabel.Text = resources.GetString("objectTypeListLabel.Text");

            this.objectTypeListView.ContextMenuStrip = this.objectTypeListContextMenuStrip;
            this.objectTypeListView.HeaderStyle = ColumnHeaderStyle.None;
            this.objectTypeListView.HideSelection = false;
            this.objectTypeListView.Location = new System.Drawing.Point(11, 53);
            this.objectTypeListView.MultiSelect = false;
            this.objectTypeListView.Name = "objectTypeListView";
            this.objectTypeListView.Size = new System.Drawing.Size(176, 406);
            this.objectTypeListView.TabIndex = 3;
            this.objectTypeListView.View = System.Windows.Forms.View.Details;

            this.objectTypeListView.UseCompatibleStateImageBehavior = false;
            this.objectTypeListView.Columns.Add("", this.objectTypeListView.Width - SystemInformation.VerticalScrollBarWidth - 4); //header is invisible. don't customize it
            
            this.objectTypeListView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.objectTypeListView_ItemSelectionChanged);

            this.objectTypeListContextMenuStrip.Items.AddRange(new ToolStripItem[] { this.objectTypeListAddStripMenuItem, this.objectTypeListDeleteStripMenuItem });
            this.objectTypeListContextMenuStrip.Name = "objectTypeListContextMenuStrip";
            this.objectTypeListContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.objectTypeListContextMenuStrip_Opening);
            this.objectTypeListAddStripMenuItem.Name = "objectTypeListAddStripMenuItem";
            this.objectTypeListAddStripMenuItem.Text = Strings.Add;
            this.objectTypeListAddStripMenuItem.ShortcutKeys = Keys.Control | Keys.A;
            this.objectTypeListAddStripMenuItem.ShowShortcutKeys = true;
            this.objectTypeListAddStripMenuItem.Click += new System.EventHandler(this.addObjectTypeButton_Click);
            this.objectTypeListDeleteStripMenuItem.Name = "objectTypeListDeleteStripMenuItem";
            this.objectTypeListDeleteStripMenuItem.Text = Strings.Delete;
            this.objectTypeListDeleteStripMenuItem.ShortcutKeys = Keys.Delete;
            this.objectTypeListDeleteStripMenuItem.ShowShortcutKeys = true;
            this.objectTypeListDeleteStripMenuItem.Click += new System.EventHandler(this.deleteObjectTypeButton_Click);
            this.addObjectTypeButton.Location = ((System.Drawing.Point)(this.resources.GetObject("addObjectTypeButton.Location")));
            this.addObjectTypeButton.Name = "addObjectTypeButton";
            this.addObjectTypeButton.Size = ((System.Drawing.Size)(this.resources.GetObject("addObjectTypeButton.Size")));
            this.addObjectTypeButton.TabIndex = 4;
            this.addObjectTypeButton.Text = Strings.Add;
            this.addObjectTypeButton.UseVisualStyleBackColor = true;
            this.addObjectTypeButton.Click += new System.EventHandler(this.addObjectTypeButton_Click);
            this.deleteObjectTypeButton.Location = ((System.Drawing.Point)(this.resources.GetObject("deleteObjectTypeButton.Location")));
            this.deleteObjectTypeButton.Name = "deleteObjectTypeButton";
            this.deleteObjectTypeButton.Size = ((System.Drawing.Size)(this.resources.GetObject("deleteObjectTypeButton.Size")));
            this.deleteObjectTypeButton.TabIndex = 5;
            this.deleteObjectTypeButton.Text = Strings.Delete;
            this.deleteObjectTypeButton.UseVisualStyleBackColor = true;
            this.deleteObjectTypeButton.Click += new System.EventHandler(this.deleteObjectTypeButton_Click);
            this.viewsTabControl.Controls.Add(this.viewViewTabPage);
            this.viewsTabControl.Controls.Add(this.createViewTabPage);
            this.viewsTabControl.Controls.Add(this.modifyViewTabPage);
            this.viewsTabControl.Controls.Add(this.renameViewTabPage);
            this.viewsTabControl.Location = new System.Drawing.Point(192, 33);
            this.viewsTabControl.Name = "viewsTabControl";
            this.viewsTabControl.SelectedIndex = 0;
            this.viewsTabControl.Size = new System.Drawing.Size(459, 427);
            this.viewsTabControl.TabIndex = 6;
            this.viewsTabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.viewsTabControl_Selected);

            this.objectControlPanel.Controls.Add(this.sectionDownButton);
            this.objectControlPanel.Controls.Add(this.sectionUpButton);
            this.objectControlPanel.Controls.Add(this.deleteSectionButton);
            this.objectControlPanel.Controls.Add(this.editSectionButton);
            this.objectControlPanel.Controls.Add(this.addSectionButton);
            this.objectControlPanel.Controls.Add(this.sectionListView);
            this.objectControlPanel.Controls.Add(this.sectionListLabel);
            this.objectControlPanel.Controls.Add(this.sectionPanel);
            this.objectControlPanel.Controls.Add(this.selectSectionLabel);
            this.objectControlPanel.Controls.Add(this.saveToAllButton);
            this.objectControlPanel.Controls.Add(this.resetToDefaultsButton);
            this.objectControlPanel.Controls.Add(this.displayNavigationLinksCheckBox);
            this.objectControlPanel.Controls.Add(this.navigationLinksLabel);
            this.objectControlPanel.Location = new System.Drawing.Point(0, 0);
            this.objectControlPanel.TabIndex = 5;
            this.objectControlPanel.Size = new System.Drawing.Size(451, 417);

            this.selectObjectTypeLabel.Location = new Point(0, 0);
            this.selectObjectTypeLabel.Name = "selectObjectTypeLabel";
            this.selectObjectTypeLabel.Size = new Size(451, 397);
            this.selectObjectTypeLabel.TabIndex = 16;
            this.selectObjectTypeLabel.Text = resources.GetString("selectObjectTypeLabel.Text");
            this.selectObjectTypeLabel.TextAlign = ContentAlignment.MiddleCenter;

            this.sectionPanel.Controls.Add(this.fieldSectionPanel);
            this.sectionPanel.Controls.Add(this.additionalSectionDescriptionGroupBox);
            this.sectionPanel.Controls.Add(this.o365SectionParametersControl);
            this.sectionPanel.Controls.Add(this.exchangeSectionParametersControl);
            this.sectionPanel.Controls.Add(this.membersSectionParamsControl);
            this.sectionPanel.Controls.Add(this.memberOfSectionParamsControl);
            this.sectionPanel.Location = new Point(0, 167);
            this.sectionPanel.TabIndex = 12;
            this.sectionPanel.Size = new Size(451, 153);

            this.fieldSectionPanel.Controls.Add(this.propertyListView);
            this.fieldSectionPanel.Controls.Add(this.propertyListLabel);
            this.fieldSectionPanel.Controls.Add(this.propertyDownButton);
            this.fieldSectionPanel.Controls.Add(this.propertyUpButton);
            this.fieldSectionPanel.Controls.Add(this.deletePropertyButton);
            this.fieldSectionPanel.Controls.Add(this.addPropertyButton);
            this.fieldSectionPanel.Location = new Point(0, 0);
            this.fieldSectionPanel.TabIndex = 12;
            this.fieldSectionPanel.Size = new Size(451, 154);

            this.viewViewTabPage.Controls.Add(this.objectControlPanel);
            this.viewViewTabPage.Controls.Add(this.selectObjectTypeLabel);
            this.viewViewTabPage.ForeColor = System.Drawing.SystemColors.ControlText;
            this.viewViewTabPage.Location = new System.Drawing.Point(4, 22);
            this.viewViewTabPage.Name = "viewViewTabPage";
            this.viewViewTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.viewViewTabPage.Size = new System.Drawing.Size(451, 417);
            this.viewViewTabPage.TabIndex = 0;
            this.viewViewTabPage.Text = resources.GetString("viewViewTabPage.Text");
            this.viewViewTabPage.UseVisualStyleBackColor = true;
            this.upDownImageList.Images.Add(ResourceRetriever.GetImageResource("MoveUp.bmp"));
            this.upDownImageList.Images.Add(ResourceRetriever.GetImageResource("MoveDown.bmp"));
            this.upDownImageList.TransparentColor = System.Drawing.Color.Black;
            this.propertyImageList.Images.Add(ResourceRetriever.GetImageResource("Property.Text.bmp"));
            this.propertyImageList.Images.Add(ResourceRetriever.GetImageResource("Property.Binary.bmp"));
            this.propertyImageList.TransparentColor = System.Drawing.Color.Black;
            this.saveToAllButton.Location = (System.Drawing.Point)resources.GetObject("saveToAllButton.Location");
            this.saveToAllButton.Name = "saveToAllButton";
            this.saveToAllButton.Size = (System.Drawing.Size)resources.GetObject("saveToAllButton.Size");
            this.saveToAllButton.TabIndex = 19;
            this.saveToAllButton.Text = Strings.ApplyToAll;
            this.saveToAllButton.UseVisualStyleBackColor = true;
            this.saveToAllButton.Click += new System.EventHandler(this.SaveToAllButtonClick);
            this.resetToDefaultsButton.Location = (System.Drawing.Point)resources.GetObject("resetToDefaultsButton.Location");
            this.resetToDefaultsButton.Name = "resetToDefaultsButton";
            this.resetToDefaultsButton.Size = (System.Drawing.Size)resources.GetObject("resetToDefaultsButton.Size");
            this.resetToDefaultsButton.TabIndex = 19;
            this.resetToDefaultsButton.Text = Strings.ResetToDefaults;
            this.resetToDefaultsButton.UseVisualStyleBackColor = true;
            this.resetToDefaultsButton.Click += new System.EventHandler(this.resetToDefaultsButton_Click);
            this.displayNavigationLinksCheckBox.AutoSize = true;
            this.displayNavigationLinksCheckBox.Location = new System.Drawing.Point(7, 323);
            this.displayNavigationLinksCheckBox.Name = "displayNavigationLinksCheckBox";
            this.displayNavigationLinksCheckBox.Size = new System.Drawing.Size(178, 17);
            this.displayNavigationLinksCheckBox.TabIndex = 18;
            this.displayNavigationLinksCheckBox.Text = resources.GetString("displayNavigationLinksCheckBox.Text");
            this.displayNavigationLinksCheckBox.UseVisualStyleBackColor = true;
            this.navigationLinksLabel.ForeColor = WinForms.Common.Utils.ColorUtils.FadedWindowTextColor;
            this.navigationLinksLabel.Location = new System.Drawing.Point(23, 340);
            this.navigationLinksLabel.Name = "createNavigationLinksLabel";
            this.navigationLinksLabel.Size = new System.Drawing.Size(413, 28);
            this.navigationLinksLabel.TabIndex = 17;
            this.navigationLinksLabel.Text = resources.GetString("formNavigationLinksLabel.Text");
            this.selectSectionLabel.Location = new Point(0, 167);
            this.selectSectionLabel.Name = "sectionListLabel";
            this.selectSectionLabel.Size = new Size(451, 153);
            this.selectSectionLabel.TabIndex = 16;
            this.selectSectionLabel.Text = resources.GetString("selectSectionMessage");
            this.selectSectionLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.propertyDownButton.ImageIndex = 1;
            this.propertyDownButton.ImageList = this.upDownImageList;
            this.propertyDownButton.Location = (System.Drawing.Point)resources.GetObject("propertyDownButton.Location");
            this.propertyDownButton.Name = "propertyDownButton";
            this.propertyDownButton.Size = (System.Drawing.Size)resources.GetObject("propertyDownButton.Size");
            this.propertyDownButton.TabIndex = 16;
            this.propertyDownButton.UseVisualStyleBackColor = true;
            this.propertyDownButton.Click += new System.EventHandler(this.propertyDownButton_Click);
            this.propertyUpButton.ImageIndex = 0;
            this.propertyUpButton.ImageList = this.upDownImageList;
            this.propertyUpButton.Location = (System.Drawing.Point)resources.GetObject("propertyUpButton.Location");
            this.propertyUpButton.Name = "propertyUpButton";
            this.propertyUpButton.Size = (System.Drawing.Size)resources.GetObject("propertyUpButton.Size");
            this.propertyUpButton.TabIndex = 15;
            this.propertyUpButton.UseVisualStyleBackColor = true;
            this.propertyUpButton.Click += new System.EventHandler(this.propertyUpButton_Click);
            this.deletePropertyButton.Location = (System.Drawing.Point)resources.GetObject("deletePropertyButton.Location");
            this.deletePropertyButton.Name = "deletePropertyButton";
            this.deletePropertyButton.Size = (System.Drawing.Size)resources.GetObject("deletePropertyButton.Size");
            this.deletePropertyButton.TabIndex = 14;
            this.deletePropertyButton.Text = global::Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.Delete;
            this.deletePropertyButton.UseVisualStyleBackColor = true;
            this.deletePropertyButton.Click += new System.EventHandler(this.deletePropertyButton_Click);
            this.addPropertyButton.Location = (System.Drawing.Point)resources.GetObject("addPropertyButton.Location");
            this.addPropertyButton.Name = "addPropertyButton";
            this.addPropertyButton.Size = (System.Drawing.Size)resources.GetObject("addPropertyButton.Size");
            this.addPropertyButton.TabIndex = 13;
            this.addPropertyButton.Text = global::Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.Add;
            this.addPropertyButton.UseVisualStyleBackColor = true;
            this.addPropertyButton.Click += new System.EventHandler(this.addPropertyButton_Click);
            this.sectionDownButton.ImageIndex = 1;
            this.sectionDownButton.ImageList = this.upDownImageList;
            this.sectionDownButton.Location = new System.Drawing.Point(407, 143);
            this.sectionDownButton.Name = "sectionDownButton";
            this.sectionDownButton.Size = new System.Drawing.Size(35, 23);
            this.sectionDownButton.TabIndex = 11;
            this.sectionDownButton.UseVisualStyleBackColor = true;
            this.sectionDownButton.Click += new System.EventHandler(this.sectionDownButton_Click);
            this.sectionUpButton.ImageIndex = 0;
            this.sectionUpButton.ImageList = this.upDownImageList;
            this.sectionUpButton.Location = new System.Drawing.Point(367, 143);
            this.sectionUpButton.Name = "sectionUpButton";
            this.sectionUpButton.Size = new System.Drawing.Size(35, 23);
            this.sectionUpButton.TabIndex = 10;
            this.sectionUpButton.UseVisualStyleBackColor = true;
            this.sectionUpButton.Click += new System.EventHandler(this.sectionUpButton_Click);
            this.deleteSectionButton.Location = (System.Drawing.Point)resources.GetObject("deleteSectionButton.Location");
            this.deleteSectionButton.Name = "deleteSectionButton";
            this.deleteSectionButton.Size = (System.Drawing.Size)resources.GetObject("deleteSectionButton.Size");
            this.deleteSectionButton.TabIndex = 9;
            this.deleteSectionButton.Text = global::Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.Delete;
            this.deleteSectionButton.UseVisualStyleBackColor = true;
            this.deleteSectionButton.Click += new System.EventHandler(this.deleteSectionButton_Click);
            this.editSectionButton.Location = (System.Drawing.Point)resources.GetObject("editSectionButton.Location");
            this.editSectionButton.Name = "editSectionButton";
            this.editSectionButton.Size = (System.Drawing.Size)resources.GetObject("editSectionButton.Size");
            this.editSectionButton.TabIndex = 8;
            this.editSectionButton.Text = global::Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.Edit;
            this.editSectionButton.UseVisualStyleBackColor = true;
            this.editSectionButton.Click += new System.EventHandler(this.editSectionButton_Click);
            this.addSectionButton.Location = (System.Drawing.Point)resources.GetObject("addSectionButton.Location");
            this.addSectionButton.Name = "addSectionButton";
            this.addSectionButton.Size = (System.Drawing.Size)resources.GetObject("addSectionButton.Size");
            this.addSectionButton.TabIndex = 7;
            this.addSectionButton.Text = global::Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.Add;
            this.addSectionButton.UseVisualStyleBackColor = true;
            this.addSectionButton.Click += new System.EventHandler(this.addSectionButton_Click);

            // PropertyListView
            this.propertyListView.ContextMenuStrip = this.propertyListContextMenuStrip;
            this.propertyListView.HeaderStyle = ColumnHeaderStyle.None;
            this.propertyListView.HideSelection = false;
            this.propertyListView.Location = new Point(7, 18);
            this.propertyListView.Name = "propertyListView";
            this.propertyListView.Size = new Size(435, 106);
            this.propertyListView.SmallImageList = this.propertyImageList;
            this.propertyListView.TabIndex = 12;
            this.propertyListView.UseCompatibleStateImageBehavior = false;
            this.propertyListView.View = System.Windows.Forms.View.Details;
            this.propertyListView.SelectedIndexChanged += new System.EventHandler(this.propertyListView_SelectedIndexChanged);
            this.propertyListView.KeyUp += new KeyEventHandler(PropertyListViewOnKeyUp);

            this.propertyListView.MouseMove += PropListView_MouseMove;
            this.propertyListView.MouseUp += PropertyListView_MouseUp;
            this.propertyListView.MouseDoubleClick += PropertyListView_MouseDoubleClick;
            // 
            // PropertyListViewContextMenuStripMenuStrip
            // 
            this.propertyListAddStripMenuItem.Name = "propertyListAddStripMenuItem";
            this.propertyListAddStripMenuItem.Text = global::Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.Add;
            this.propertyListAddStripMenuItem.ShortcutKeys = Keys.Control | Keys.A;
            this.propertyListAddStripMenuItem.ShowShortcutKeys = true;
            this.propertyListAddStripMenuItem.Click += new System.EventHandler(this.addPropertyButton_Click);
            this.propertyListDeleteStripMenuItem.Name = "propertyListDeleteStripMenuItem";
            this.propertyListDeleteStripMenuItem.Text = global::Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.Delete;
            this.propertyListDeleteStripMenuItem.ShortcutKeys = Keys.Delete;
            this.propertyListDeleteStripMenuItem.ShowShortcutKeys = true;
            this.propertyListDeleteStripMenuItem.Click += new System.EventHandler(this.deletePropertyButton_Click);
            this.propertyListMoveUpStripMenuItem.Name = "propertyListMoveUpStripMenuItem";
            this.propertyListMoveUpStripMenuItem.Text = global::Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.MoveUp;
            this.propertyListMoveUpStripMenuItem.ShortcutKeys = Keys.Control | Keys.Space | Keys.MButton | Keys.RButton;
            this.propertyListMoveUpStripMenuItem.ShowShortcutKeys = true;
            this.propertyListMoveUpStripMenuItem.Click += new System.EventHandler(this.propertyUpButton_Click);
            this.propertyListMoveDownStripMenuItem.Name = "propertyListMoveDownStripMenuItem";
            this.propertyListMoveDownStripMenuItem.Text = global::Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.MoveDown;
            this.propertyListMoveDownStripMenuItem.ShortcutKeys = Keys.Control | Keys.Space | Keys.Back;
            this.propertyListMoveDownStripMenuItem.ShowShortcutKeys = true;
            this.propertyListMoveDownStripMenuItem.Click += new System.EventHandler(this.propertyDownButton_Click);

            this.propertyListContextMenuStrip.Items.AddRange(new ToolStripItem[] { this.propertyListAddStripMenuItem, this.propertyListDeleteStripMenuItem, this.propertyListSeparatorMenuItem1, this.propertyListMoveUpStripMenuItem, this.propertyListMoveDownStripMenuItem });
            this.propertyListContextMenuStrip.Name = "propertyListContextMenuStrip";
            this.propertyListContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.propertyListContextMenuStrip_Opening);
            this.propertyListLabel.AutoSize = true;
            this.propertyListLabel.Location = new System.Drawing.Point(5, 2);
            this.propertyListLabel.Name = "propertyListLabel";
            this.propertyListLabel.Size = new System.Drawing.Size(366, 13);
            this.propertyListLabel.TabIndex = 2;
            this.propertyListLabel.Text = resources.GetString("propertyListLabel.Text");

            this.sectionListView.ContextMenuStrip = this.sectionListContextMenuStrip;
            this.sectionListView.FullRowSelect = true;
            this.sectionListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.sectionListView.HideSelection = false;
            this.sectionListView.Location = new System.Drawing.Point(7, 25);
            this.sectionListView.MultiSelect = false;
            this.sectionListView.Name = "sectionListView";
            this.sectionListView.Size = new System.Drawing.Size(435, 113);
            this.sectionListView.TabIndex = 6;
            this.sectionListView.UseCompatibleStateImageBehavior = false;
            this.sectionListView.View = System.Windows.Forms.View.Details;
            this.sectionNameColumn = this.sectionListView.Columns.Add(this.resources.GetString("sectionList.Section"), this.sectionListView.Width / 2);
            this.visibilityColumn = this.sectionListView.Columns.Add(this.resources.GetString("sectionList.Visibility"), this.sectionListView.Width / 2 - SystemInformation.VerticalScrollBarWidth - 3);
            this.sectionListView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.sectionListView_ItemSelectionChanged);
            this.sectionListView.ItemActivate += new System.EventHandler(this.sectionListView_ItemActivate);
            this.sectionListAddStripMenuItem.Name = "sectionListAddStripMenuItem";
            this.sectionListAddStripMenuItem.Text = global::Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.Add;
            this.sectionListAddStripMenuItem.ShortcutKeys = Keys.Control | Keys.A;
            this.sectionListAddStripMenuItem.ShowShortcutKeys = true;
            this.sectionListAddStripMenuItem.Click += new System.EventHandler(this.addSectionButton_Click);
            this.sectionListEditStripMenuItem.Name = "sectionListEditStripMenuItem";
            this.sectionListEditStripMenuItem.Text = global::Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.Edit;
            this.sectionListEditStripMenuItem.ShortcutKeys = Keys.Control | Keys.E;
            this.sectionListEditStripMenuItem.ShowShortcutKeys = true;
            this.sectionListEditStripMenuItem.Click += new System.EventHandler(this.editSectionButton_Click);
            this.sectionListDeleteStripMenuItem.Name = "sectionListDeleteStripMenuItem";
            this.sectionListDeleteStripMenuItem.Text = global::Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.Delete;
            this.sectionListDeleteStripMenuItem.ShortcutKeys = Keys.Delete;
            this.sectionListDeleteStripMenuItem.ShowShortcutKeys = true;
            this.sectionListDeleteStripMenuItem.Click += new System.EventHandler(this.deleteSectionButton_Click);
            this.sectionListMoveUpStripMenuItem.Name = "sectionListMoveUpStripMenuItem";
            this.sectionListMoveUpStripMenuItem.Text = global::Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.MoveUp;
            this.sectionListMoveUpStripMenuItem.ShortcutKeys = Keys.Control | Keys.Space | Keys.MButton | Keys.RButton;
            this.sectionListMoveUpStripMenuItem.ShowShortcutKeys = true;
            this.sectionListMoveUpStripMenuItem.Click += new System.EventHandler(this.sectionUpButton_Click);
            this.sectionListMoveDownStripMenuItem.Name = "sectionListMoveDownStripMenuItem";
            this.sectionListMoveDownStripMenuItem.Text = global::Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings.MoveDown;
            this.sectionListMoveDownStripMenuItem.ShortcutKeys = Keys.Control | Keys.Space | Keys.Back;
            this.sectionListMoveDownStripMenuItem.ShowShortcutKeys = true;
            this.sectionListMoveDownStripMenuItem.Click += new System.EventHandler(this.sectionDownButton_Click);

            this.sectionListContextMenuStrip.Items.AddRange(new ToolStripItem[] { this.sectionListAddStripMenuItem, this.sectionListEditStripMenuItem, this.sectionListDeleteStripMenuItem, this.sectionListSeparatorMenuItem1, this.sectionListMoveUpStripMenuItem, this.sectionListMoveDownStripMenuItem });
            this.sectionListContextMenuStrip.Name = "sectionListContextMenuStrip";
            this.sectionListContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.sectionListContextMenuStrip_Opening);
            this.sectionListLabel.Location = new System.Drawing.Point(5, 7);
            this.sectionListLabel.Name = "sectionListLabel";
            this.sectionListLabel.Size = new System.Drawing.Size(427, 14);
            this.sectionListLabel.TabIndex = 0;
            this.sectionListLabel.Text = resources.GetString("sectionListLabel.Text");

            //
            // O365SectionParametersControl
            //
            this.o365SectionParametersControl.Location = new System.Drawing.Point(7, 7);
            this.o365SectionParametersControl.Name = "o365SectionParametersControl";
            this.o365SectionParametersControl.Size = new System.Drawing.Size(435, 135);
            this.o365SectionParametersControl.TabIndex = 7;
            this.o365SectionParametersControl.TabStop = true;

            //
            // ExchangeSectionParametersControl
            //
            this.exchangeSectionParametersControl.Location = new System.Drawing.Point(7, 7);
            this.exchangeSectionParametersControl.Name = "exchangeSectionParametersControl";
            this.exchangeSectionParametersControl.Size = new System.Drawing.Size(435, 134);
            this.exchangeSectionParametersControl.TabIndex = 7;
            this.exchangeSectionParametersControl.TabStop = true;

            //
            // MembersSectionParamsControl
            //
            this.membersSectionParamsControl.Location = new Point(7, 7);
            this.membersSectionParamsControl.Name = "membersSectionParamsControl";
            this.membersSectionParamsControl.Size = new Size(435, 134);
            this.membersSectionParamsControl.TabIndex = 7;
            this.membersSectionParamsControl.TabStop = true;

            // 
            // MemberOfSectionParamsControl
            // 
            this.memberOfSectionParamsControl.Location = new Point(7, 7);
            this.memberOfSectionParamsControl.Name = "memberOfSectionParamsControl";
            this.memberOfSectionParamsControl.Size = new Size(435, 134);
            this.memberOfSectionParamsControl.TabIndex = 7;
            this.memberOfSectionParamsControl.TabStop = true;


            //
            // AdditionalSectionDescriptionGroupBox
            //
            this.additionalSectionDescriptionGroupBox.Controls.Add(this.additionalSectionDescriptionLabel);
            this.additionalSectionDescriptionGroupBox.Location = new Point(7, 7);
            this.additionalSectionDescriptionGroupBox.Name = "additionalSectionDescriptionGroupBox";
            this.additionalSectionDescriptionGroupBox.Size = new Size(435, 134);
            this.additionalSectionDescriptionGroupBox.TabIndex = 12;
            this.additionalSectionDescriptionGroupBox.TabStop = false;
            this.additionalSectionDescriptionGroupBox.Text = resources.GetString("additionalSectionDescriptionGroupBox.Text");
            //
            // AdditionalSectionDescriptionLabel
            //
            this.additionalSectionDescriptionLabel.Location = new Point(14, 24);
            this.additionalSectionDescriptionLabel.Name = "propertyNameLabel";
            this.additionalSectionDescriptionLabel.Size = new Size(405, 104);
            this.additionalSectionDescriptionLabel.TabIndex = 0;
            this.additionalSectionDescriptionLabel.Text = resources.GetString("additionalSectionDescriptionLabel.Text");

            this.createViewTabPage.Location = new System.Drawing.Point(4, 22);
            this.createViewTabPage.Name = "createViewTabPage";
            this.createViewTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.createViewTabPage.Size = new System.Drawing.Size(451, 417);
            this.createViewTabPage.TabIndex = 1;
            this.createViewTabPage.Text = resources.GetString("createViewTabPage.Text");
            this.createViewTabPage.UseVisualStyleBackColor = true;
            this.modifyViewTabPage.Location = new System.Drawing.Point(4, 22);
            this.modifyViewTabPage.Name = "modifyViewTabPage";
            this.modifyViewTabPage.Size = new System.Drawing.Size(451, 417);
            this.modifyViewTabPage.TabIndex = 2;
            this.modifyViewTabPage.Text = resources.GetString("modifyViewTabPage.Text");
            this.modifyViewTabPage.UseVisualStyleBackColor = true;
            this.renameViewTabPage.Location = new System.Drawing.Point(4, 22);
            this.renameViewTabPage.Name = "renameViewTabPage";
            this.renameViewTabPage.Size = new System.Drawing.Size(451, 417);
            this.renameViewTabPage.TabIndex = 3;
            this.renameViewTabPage.Text = resources.GetString("renameViewTabPage.Text");
            this.renameViewTabPage.UseVisualStyleBackColor = true;
            this.separatorLabel.AutoSize = false;
            this.separatorLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.separatorLabel.Location = new System.Drawing.Point(2, 496);
            this.separatorLabel.Name = "separatorLabel";
            this.separatorLabel.Size = new System.Drawing.Size(657, 2);
            this.okButton.Location = (System.Drawing.Point)resources.GetObject("okButton.Location");
            this.okButton.Name = "okButton";
            this.okButton.Size = (System.Drawing.Size)resources.GetObject("okButton.Size");
            this.okButton.TabIndex = 30;
            this.okButton.Text = Strings.Ok;
            this.okButton.UseVisualStyleBackColor = true;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = (System.Drawing.Point)resources.GetObject("cancelButton.Location");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = (System.Drawing.Size)resources.GetObject("cancelButton.Size");
            this.cancelButton.TabIndex = 31;
            this.cancelButton.Text = Strings.Cancel;
            this.cancelButton.UseVisualStyleBackColor = true;
            this.applyButton.Location = (System.Drawing.Point)resources.GetObject("applyButton.Location");
            this.applyButton.Name = "applyButton";
            this.applyButton.Size = (System.Drawing.Size)resources.GetObject("applyButton.Size");
            this.applyButton.TabIndex = 32;
            this.applyButton.Text = Strings.Apply;
            this.applyButton.UseVisualStyleBackColor = true;
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(661, 537);
            this.Controls.Add(this.applyButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.separatorLabel);
            this.Controls.Add(this.viewsTabControl);
            this.Controls.Add(this.deleteObjectTypeButton);
            this.Controls.Add(this.addObjectTypeButton);
            this.Controls.Add(this.objectTypeListView);
            this.Controls.Add(this.objectTypeListLabel);
            this.Controls.Add(this.titleLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ObjectsViewsSectionsDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = resources.GetString("caption.Text");
            this.objectTypeListContextMenuStrip.ResumeLayout();
            this.sectionListContextMenuStrip.ResumeLayout();
            this.propertyListContextMenuStrip.ResumeLayout();
            this.viewsTabControl.ResumeLayout(false);
            this.viewViewTabPage.ResumeLayout(false);
            this.viewViewTabPage.PerformLayout();
            this.createViewTabPage.ResumeLayout(false);
            this.createViewTabPage.PerformLayout();
            this.modifyViewTabPage.ResumeLayout(false);
            this.modifyViewTabPage.PerformLayout();
            this.renameViewTabPage.ResumeLayout(false);
            this.renameViewTabPage.PerformLayout();
            this.o365SectionParametersControl.ResumeLayout(false);
            this.o365SectionParametersControl.PerformLayout();
            this.exchangeSectionParametersControl.ResumeLayout(false);
            this.exchangeSectionParametersControl.PerformLayout();
            this.membersSectionParamsControl.ResumeLayout(false);
            this.membersSectionParamsControl.PerformLayout();
            this.memberOfSectionParamsControl.ResumeLayout(false);
            this.memberOfSectionParamsControl.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
