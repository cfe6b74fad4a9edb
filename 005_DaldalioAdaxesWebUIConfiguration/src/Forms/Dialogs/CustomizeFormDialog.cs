/*
 * Edits the sections of one web-interface object view and, for the selected section, that
 * section's own parameters. UpdateFormSettings(false) fills sectionListView with one item per
 * entry of settings.Sections, and each item's Tag holds that same section object. Selecting an
 * item loads the section into the matching parameter control through UpdateSection(false, …), and
 * deselecting it writes the control back through UpdateSection(true, …). UpdateData(true) first
 * writes the selected section, then rebuilds settings.Sections in list order. Items in the
 * property list keep their field data in Tag, and a 70 ms timer polls the cursor so the
 * "Configure" link on the hovered row stays underlined.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;
  using System.Reflection;
  using System.Linq;
  using System.Windows.Forms;
  using Controls;
  using Controls.O365;
  using Controls.SectionFieldParams;
  using Forms.Wizards.DirectoryObjectSection;
  using Interop.Adsi.PersistentObjects;
  using Interop.Adsi.Schema;
  using Resources;
  using Settings;
  using Settings.Helpers;
  using Utils;
  using Utils.Extensions;
  using Web.Utils;
  using WinForms.Common.Utils;
  using Controls.SectionParams.Exchange;
  using Controls.ExchangeProperties;
  using Adaxes.Web.Configuration.Exchange;
  using Adaxes.Web.Configuration;
  using Adaxes.Web.Configuration.O365;

  using Strings = Resources.Strings;

  internal partial class CustomizeFormDialog : ConfigurationSettingsBaseForm
  {
    /// <summary>
    /// Case-insensitive comparer used for the field-name dictionaries built in AddProperty and
    /// RemoveForeignClones, and for de-duplicating existing names in AddPropertyItems.
    /// </summary>
    private static readonly StringComparer cmp = 
      StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// Stored in the Tag of the second subitem of each section item. UpdateSectionItem also uses
    /// its ToString() name as the resource key for the visibility column text, so a renamed member
    /// needs a matching resource string.
    /// </summary>
    internal enum VisibilityType
    {
      Always,
      /// <summary>
      /// Maps to HiddenByDefault == true in both directions (UpdateFormSettings and
      /// UpdateSectionItem).
      /// </summary>
      AllPropertiesClicked
    }

    /// <summary>
    /// The sections tagged on list items are the same objects held here, so wizard edits and
    /// control write-backs change them at once. New or reordered sections only reach
    /// settings.Sections through UpdateFormSettings(true).
    /// </summary>
    private readonly WebInterfaceObjectViewSettings settings;
    private readonly string objectType;

    /// <summary>
    /// Viewer mode hides the visibility column and swaps the caption; the Exchange validation in
    /// HasErrorOnExchangePropertiesSection runs only in Editor mode.
    /// </summary>
    private readonly WebInterfaceObjectControlType objectControlType;
    /// <summary>
    /// May be null. CreatePropertyItem then shows every non-well-known field with the text icon
    /// (index 0).
    /// </summary>
    private readonly IAdmServiceSchema serviceSchema;

    /// <summary>
    /// The property item whose "Configure" subitem is currently underlined, or null. The MouseMove
    /// logic compares against it by reference, so the same row is not restyled on every mouse or
    /// timer event.
    /// </summary>
    private ListViewItem hoveredItem;
    private IAdmService admService;

    public CustomizeFormDialog(
      WebInterfaceObjectViewSettings initSettings,
      WebInterfaceObjectControlType initObjectControlType
      , string initObjectType, IAdmService admServiceArg)
    {
      // The fields are assigned before InitializeComponent and InitializeControls, because
      // InitializeControls reads settings, objectType and serviceSchema while it fills the lists.
      settings = initSettings;
      objectControlType = initObjectControlType;
      objectType = initObjectType;
      admService = admServiceArg;
      serviceSchema = admServiceArg.GetSchemaOrDefault();
      O365LicenseResolver.TryInitCache(admServiceArg);

      InitializeComponent();
      InitializeControls();
    }

    protected override bool SaveSettings()
    {
      // Persists the settings object as a whole; the list views are not read here, so
      // UpdateData(true) must already have copied them into settings.
      settings.Save();
      return true;
    }

    protected override void UpdateData(bool fromControls)
    {
      // The save direction needs no IsBusy guard, because it only reads controls and writes to
      // settings.
      if(fromControls)
      {
        InternalUpdateData(true);
        return;
      }

      // IsBusy is restored to its earlier value rather than set to false, so an outer caller that
      // already set it stays busy.
      bool oldBusy = IsBusy;
      IsBusy = true;
      InternalUpdateData(false);
      IsBusy = oldBusy;
    }
    /// <summary>
    /// The selected section is handled before the form-level list. When saving, this order ensures
    /// the section being edited already holds its control values when UpdateFormSettings copies the
    /// items into settings.Sections.
    /// </summary>
    private void InternalUpdateData(bool fromControls)
    {
      this.UpdateSection(fromControls);
      UpdateFormSettings(fromControls);
    }
    protected override bool IsModified()
    {
      return settings.IsModified();
    }

    protected override bool IsDataValid()
    {
      // The helper returns true when the data passes, so false here makes the whole dialog data
      // invalid.
      if (!HasErrorOnExchangePropertiesSection())
        return false;
      return true;
    }
    /// <summary>
    /// Returns true (valid) outside Editor mode, when there are no sections, or when no Exchange
    /// section exists. Only the first Exchange section found is checked. It fails when none of the
    /// properties in the subset for objectType is set in that section's property bag; it then
    /// selects that section's list item and shows the error on the Exchange control.
    /// </summary>
    private bool HasErrorOnExchangePropertiesSection()
    {
      if (objectControlType != WebInterfaceObjectControlType.Editor)
        return true;
      var allSections = this.settings.Sections;
      if (allSections == null) return true;
      if (allSections.Count == 0) return true;

      WebInterfaceExchangeSectionSettings exSection =
        allSections.FirstOrDefault(s => s is WebInterfaceExchangeSectionSettings) as WebInterfaceExchangeSectionSettings;
      if (exSection == null)
        return true;

      ExchangePropertiesElement obj = exSection.ExchangeProperties.Bag;
      // For each property descriptor in the subset for this object type, p.Get(obj) tells whether
      // the property is enabled in the bag. Any single true passes the check.
      var usedProps = BNode.EnumerateProps(ControlDataBuilder.GetSubset(objectType));
      if (!usedProps.Any(p => p.Get(obj)))
      {
        // The list item is found by reference identity with the section object, which holds
        // because items are tagged with the very objects in settings.Sections.
        foreach (ListViewItem secItem in sectionListView.Items)
        {
          if (object.ReferenceEquals(exSection, secItem.Tag))
          {
            // Clearing first makes the selection change fire: the previously selected section is
            // written back, and then the Exchange section is loaded into its control before
            // ShowError runs on it. If no item matches, the method falls through and reports
            // valid.
            sectionListView.SelectedItems.Clear();
            secItem.EnsureVisible();
            sectionListView.FocusedItem = secItem;
            secItem.Selected = true;

            exchangeSectionParametersControl.ShowError(Strings.ExchangePropertiesMessageTitle_NoPropertiesSelected, Strings.ExchangePropertiesMessageText_SpecifyAvailableProperties);

            return false;
          }
        }
      }
      return true;

    }

    private void ResetToDefaultsButtonClick(object sender, EventArgs e)
    {
      DialogResult result =
        MessageBox.Show(
          Strings.ResetSettingsConfirmation,
          this.Text,
          MessageBoxButtons.YesNoCancel,
          MessageBoxIcon.Warning,
          MessageBoxDefaultButton.Button1, MainForm.CurrentCultureMessageBoxOptions);
      // Both No and Cancel leave the settings untouched.
      if (result != DialogResult.Yes)
        return;

      settings.ResetToDefault();

      // The list is rebuilt under IsBusy; afterwards the flag is set to false, not restored to its
      // earlier value.
      IsBusy = true;

      UpdateFormSettings(false);

      IsBusy = false;

      // Selecting the first item fires SectionListViewItemSelectionChanged, which loads that
      // section's controls. With an empty list the explicit call below still refreshes the buttons
      // and the placeholder text.
      if (sectionListView.Items.Count > 0)
      {
        sectionListView.Items[0].Selected = true;
      }
      else
      {
        sectionListView.SelectedIndices.Clear();
      }

      this.UpdateSectionControls();

      ConfiguratorLogger.Log(
        MessageType.Information, resources.GetString("configurationSettingsResetMessage"));
    }

    private void PropertyListViewSelectedIndexChanged(object sender, EventArgs e)
    {
      UpdateFieldSectionControls();
    }

    /// <summary>
    /// Fires for the item losing selection as well as for the one gaining it. !e.IsSelected makes
    /// the first case save the controls into the old section and the second load the new one.
    /// </summary>
    private void SectionListViewItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
    {
      this.UpdateSection(!e.IsSelected, e.Item.Tag as WebInterfaceSectionSettings);
    }

    /// <summary>
    /// Raised on activation such as a double-click or Enter; it opens the edit wizard for
    /// SelectedItems[0].
    /// </summary>
    private void SectionListViewItemActivate(object sender, EventArgs e)
    {
      EditSection();
    }

    private void SectionListContextMenuStripOpening(object sender, CancelEventArgs e)
    {
      // Menu item states are computed each time the menu opens, so they match the current
      // selection even if the buttons were not refreshed.
      bool sectionSelected = sectionListView.SelectedItems.Count > 0;
      sectionListEditStripMenuItem.Enabled = sectionSelected;
      sectionListDeleteStripMenuItem.Enabled = sectionSelected;
      sectionListMoveUpStripMenuItem.Enabled = CanMoveUpSection();
      sectionListMoveDownStripMenuItem.Enabled = CanMoveDownSection();
    }

    private void PropertyListContextMenuStripOpening(object sender, CancelEventArgs e)
    {
      // The flag refers to the property list selection despite its name; Delete is enabled for one
      // or more selected fields.
      bool sectionSelected = propertyListView.SelectedItems.Count > 0;
      propertyListDeleteStripMenuItem.Enabled = sectionSelected;
      propertyListMoveUpStripMenuItem.Enabled = CanMoveUpProperties();
      propertyListMoveDownStripMenuItem.Enabled = CanMoveDownProperties();
    }

    private void AddSectionButtonClick(object sender, EventArgs e)
    {
      AddSection();
    }

    private void DeleteSectionButtonClick(object sender, EventArgs e)
    {
      // The same handler serves both the button and the context menu item with its Delete
      // shortcut, so the selection is checked here again.
      if (sectionListView.SelectedItems.Count > 0)
        DeleteSection();
    }

    private void EditSectionButtonClick(object sender, EventArgs e)
    {
      if (sectionListView.SelectedItems.Count > 0)
        EditSection();
    }

    private void SectionUpButtonClick(object sender, EventArgs e)
    {
      // Also reached from the Ctrl+Up menu item; the guard keeps a move from running with nothing
      // selected or with the first row selected.
      if (CanMoveUpSection())
        MoveUpSelectedItems(sectionListView);
    }

    private void SectionDownButtonClick(object sender, EventArgs e)
    {
      if (CanMoveDownSection())
        MoveDownSelectedItems(sectionListView);
    }
    private void AddPropertyButtonClick(object sender, EventArgs e)
    {
      AddProperty();
    }

    private void DeletePropertyButtonClick(object sender, EventArgs e)
    {
      // Shared with the Delete menu item, which can be triggered by its shortcut.
      if (propertyListView.SelectedItems.Count > 0)
        DeleteProperties();
    }

    private void PropertyUpButtonClick(object sender, EventArgs e)
    {
      if (CanMoveUpProperties())
        MoveUpSelectedItems(propertyListView);
    }

    private void PropertyDownButtonClick(object sender, EventArgs e)
    {
      if (CanMoveDownProperties())
        MoveDownSelectedItems(propertyListView);
    }

    private void InitializeControls()
    {
      // The property columns must be built before sections are loaded, because loading a field
      // section adds items with two subitems.
      TunePropList();

      UpdateFormSettings(false);

      // Selecting fires the selection event, which loads the section and refreshes the panels. The
      // else branch covers an empty list, where no event fires and the "add section" message must
      // be shown directly.
      if (sectionListView.Items.Count > 0)
      {
        sectionListView.Items[0].Selected = true;
      }
      else
      {
        this.UpdateSectionControls();
      }

      // Reset is offered only when a default configuration object exists to reset to.
      resetToDefaultsButton.Enabled = this.settings != null &&
        this.settings.DefaultConfigurationObject != null;


      if (this.objectControlType == WebInterfaceObjectControlType.Viewer)
      {
        // A width of 0 hides the visibility column in Viewer mode. The first column then takes the
        // client width minus the scrollbar width and a 4-pixel margin.
        this.sectionListView.Columns[1].Width = 0;
        this.sectionListView.Columns[0].Width = sectionListView.ClientSize.Width -
                                                SystemInformation.VerticalScrollBarWidth - 4;
        this.Text = resources.GetString("captionViewer.Text");
        titleLabel.Text = resources.GetString("titleLabelViewer.Text");
      }

    }


    /// <summary>
    /// Starts the hover-polling timer and rebuilds the property list as two columns. The second
    /// column is as wide as the "Configure" text plus a "+" in the list font. The first column
    /// takes the rest of the client width minus the scrollbar width; for example, 438 − 60 − 17 =
    /// 361. SetStyle is protected on Control, so reflection is used to turn on
    /// OptimizedDoubleBuffer for this list.
    /// </summary>
    private void TunePropList()
    {
      var listView = propertyListView;
      timer.Interval = 70;
      timer.Tick += TimerTick;
      timer.Start();
      SizeF size;
      using (var g = listView.CreateGraphics())
      {
        size = g.MeasureString(Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.Resources.Strings.Configure + "+", listView.Font);
      }
      listView.Columns.Clear();
      listView.Columns.Add(string.Empty, listView.ClientRectangle.Width - (int)size.Width - SystemInformation.VerticalScrollBarWidth);
      listView.Columns.Add(string.Empty, (int)size.Width);
      MethodInfo methodSetStyle = typeof(Control).GetMethod("SetStyle", BindingFlags.Instance | BindingFlags.NonPublic);
      methodSetStyle.Invoke(listView, new object[] { ControlStyles.OptimizedDoubleBuffer, true });
    }


    /// <summary>
    /// Runs every 70 ms. When the window under the cursor is not the property list, any underline
    /// is removed, which covers the cursor leaving the list. Otherwise a synthetic MouseMove with
    /// the cursor's client position keeps the hover state current even when the list raises no
    /// mouse event.
    /// </summary>
    private void TimerTick(object sender, EventArgs e)
    {
      // Ticks can still arrive while the form is being torn down, and Handle would create a window
      // if none existed, so both states end the tick.
      if (this.IsDisposed)
        return;
      if (!propertyListView.IsHandleCreated)
        return;
      Point pos = Cursor.Position;
      IntPtr hwnd = UnsafeNativeMethods.WindowFromPoint(pos);
      if (IntPtr.Zero == hwnd || propertyListView.Handle != hwnd)
      {
        PropListResetFont(hoveredItem);
        return;
      }

      Point p = propertyListView.PointToClient(Cursor.Position);
      this.PropListView_MouseMove(sender, new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0));

    }

    /// <summary>
    /// Save direction: copies the checkbox and rebuilds settings.Sections from the list in its
    /// current order. Each section's title comes from the item text and HiddenByDefault from the
    /// visibility tag. Load direction: clears the list and adds one item per section in settings
    /// order.
    /// </summary>
    private void UpdateFormSettings(bool fromControls)
    {
      if (fromControls)
      {
        settings.DisplaySectionNavigationLinks =
          displayNavigationLinksCheckBox.Checked;

        // Clearing then re-adding is how reordering, deletions and newly added sections reach
        // settings; items whose Tag is not a section are skipped.
        settings.Sections.Clear();

        foreach (ListViewItem sectionItem in sectionListView.Items)
        {
          WebInterfaceSectionSettings section =
            sectionItem.Tag as WebInterfaceSectionSettings;

          if (section != null)
          {
            section.Title = sectionItem.Text;

            // The subitem Tag is unboxed straight to VisibilityType, which holds for items made by
            // AddSectionItem, since UpdateSectionItem always sets it.
            section.HiddenByDefault =
              ((VisibilityType)sectionItem.SubItems[1].Tag ==
               VisibilityType.AllPropertiesClicked);

            settings.Sections.Add(section);
          }
        }
      }
      else
      {
        sectionListView.Items.Clear();

        displayNavigationLinksCheckBox.Checked =
          this.settings.DisplaySectionNavigationLinks;

        foreach (WebInterfaceSectionSettings section in
          settings.Sections)
        {
          AddSectionItem(section);
        }
      }
    }

    /// <summary>
    /// Enables the section buttons, hides every parameter control, then shows only the first one
    /// whose section type matches the selection, tested in this order. With nothing selected the
    /// panel is hidden and the centered label appears instead. Its text is "selectSectionMessage"
    /// when sections exist and "addSectionMessage" when the list is empty.
    /// </summary>
    private void UpdateSectionControls()
    {
      var selectedSection = sectionListView.SelectedItems.Count > 0 ?
        (sectionListView.SelectedItems[0].Tag as WebInterfaceSectionSettings) : null;

      bool hasSelection = sectionListView.SelectedItems.Count > 0;

      deleteSectionButton.Enabled = hasSelection;
      editSectionButton.Enabled = hasSelection;
      sectionUpButton.Enabled = CanMoveUpSection();
      sectionDownButton.Enabled = CanMoveDownSection();

      // Layout is suspended while several children switch visibility, then performed once.
      sectionPanel.SuspendLayout();

      fieldSectionPanel.Visible = false;
      o365SectionParametersControl.Visible = false;
      membersSectionParamsControl.Visible = false;
      memberOfSectionParamsControl.Visible = false;
      additionalSectionDescriptionGroupBox.Visible = false;
      exchangeSectionParametersControl.Visible = false;

      WebInterfaceExchangeSectionSettings exchSection =
        (selectedSection as WebInterfaceExchangeSectionSettings);
      var o365Section = selectedSection as WebInterfaceO365SectionSettings;

      if (exchSection != null)
      {
        UpdateExchangeSectionControls(exchSection);
        exchangeSectionParametersControl.Visible = true;
      }
      else if (selectedSection is WebInterfaceFieldSectionSettings)
      {
        fieldSectionPanel.Visible = true;
        UpdateFieldSectionControls();
      }
      else if (selectedSection is WebInterfaceMemberSectionSettings)
      {
        membersSectionParamsControl.Visible = true;
      }
      else if (selectedSection is WebInterfaceMemberOfSectionSettings)
      {
        memberOfSectionParamsControl.Visible = true;
      }
      else if (selectedSection is WebInterfaceAdditionalPropertiesSectionSettings)
      {
        additionalSectionDescriptionGroupBox.Visible = true;
      } else if(o365Section != null)
      {
        o365SectionParametersControl.Visible = true;
        UpdateO365SectionControls(o365Section);
      }

      sectionPanel.Visible = (selectedSection != null);
      sectionPanel.ResumeLayout(false);
      sectionPanel.PerformLayout();

      // The placeholder label shares the panel's bounds, so the two are always shown alternately.
      selectSectionLabel.Visible = !sectionPanel.Visible;

      selectSectionLabel.Text = resources.GetString(
        (sectionListView.Items.Count > 0) ?
        "selectSectionMessage" : "addSectionMessage");
    }

    private void UpdateO365SectionControls(WebInterfaceO365SectionSettings section)
    {
      o365SectionParametersControl.SetData(objectControlType, section);
    }

    /// <summary>
    /// Instantiates the wizard-chosen type by reflection, passing the settings' ConfigurationType
    /// as the only constructor argument. A section type without such a constructor makes Activator
    /// throw.
    /// </summary>
    private WebInterfaceSectionSettings CreateSection(Type sectionType)
    {
      return (WebInterfaceSectionSettings)Activator.CreateInstance(
      sectionType, this.settings.ConfigurationType);
    }

    /// <summary>
    /// Runs the section wizard with the section types already present. On OK, if the chosen type
    /// may occur only once and is already present, the existing items of exactly that type are
    /// removed first. Then a new section is created, filled from the wizard, appended, selected
    /// (which loads its controls) and scrolled into view.
    /// </summary>
    private void AddSection()
    {
      var data = WizardDataBuilder.BuildForAdd
      (
        GetExistSections(),
        this.objectControlType,
        this.objectType,
        WebInterfaceSchemaHelper.GetHasExchangeOrUnknown(this.admService)
      );

      using (var dialog = new DOSWizard(data))
      {
        DialogResult result = dialog.ShowDialog();

        if (DialogResult.OK == result)
        {
          if (WizardDataBuilder.HasUniqueViolation(
            data.ExistSectionsTypes, data.SelectedSectionType))
          {
            // The match uses GetType() equality, so only sections of exactly the chosen type are
            // removed, not subclasses.
            List<ListViewItem> toDelete =
              sectionListView.Items.Cast<ListViewItem>().
                Select(delItem => new
                    {
                      item = delItem,
                      tag = delItem.Tag as WebInterfaceSectionSettings
                    }).
                Where(a => a.tag != null).
                Where(a => a.tag.GetType() == data.SelectedSectionType).
                Select(a => a.item).ToList();
             
            foreach (var oldItem in toDelete)
              sectionListView.Items.Remove(oldItem);
          }

          WebInterfaceSectionSettings section =
            CreateSection(data.SelectedSectionType);

          UpdateSection(section, data);

          ListViewItem item = AddSectionItem(section);

          item.Selected = true;
          sectionListView.EnsureVisible(item.Index);
        }
      }
    }

    /// <summary>
    /// Returns the distinct runtime types of the listed sections in list order. Every item comes
    /// from AddSectionItem, so Tag is never null here.
    /// </summary>
    private List<Type> GetExistSections()
    {
      List<Type> existSections =
        new List<Type>(sectionListView.Items.Count);

      foreach (ListViewItem item in sectionListView.Items)
      {
        Type tp = item.Tag.GetType();
        if (!existSections.Contains(tp))
          existSections.Add(tp);
      }
      return existSections;
    }

    /// <summary>
    /// Requires a selected item. On OK the wizard's title, description and visibility are written
    /// into the same section object and the row is redrawn; on any other result nothing changes.
    /// </summary>
    private void EditSection()
    {
      ListViewItem item = sectionListView.SelectedItems[0];
      WebInterfaceSectionSettings section =
        (item.Tag as WebInterfaceSectionSettings);

      WizardData data = WizardDataBuilder.BuildForEdit
      (
        section,
        GetExistSections(),
          this.objectControlType,
          this.objectType,
        WebInterfaceSchemaHelper.GetHasExchangeOrUnknown(this.admService)
      );

      using (var dialog = new DOSWizard(data))
      {
        DialogResult result = dialog.ShowDialog();

        if (DialogResult.OK == result)
        {
          UpdateSection(section, data);
          UpdateSectionItem(item, section);
        }
      }
    }

    private void DeleteSection()
    {
      if (sectionListView.SelectedItems.Count == 0)
        return;

      string confirmation = resources.GetString("confirmSectionDeletion");

      if (DialogResult.Yes !=
        MessageBox.Show(confirmation, Strings.ConfirmDeletion,
        MessageBoxButtons.YesNoCancel,
        MessageBoxIcon.Warning,
        MessageBoxDefaultButton.Button1, MainForm.CurrentCultureMessageBoxOptions))
        return;

      // With single selection the list has no selected item after removal, so UpdateSection(false)
      // gets a null section and only refreshes buttons and the placeholder.
      sectionListView.SelectedItems[0].Remove();
      sectionListView.Focus();
      this.UpdateSection(false);
    }

    /// <summary>
    /// Opens the field picker with the fields of every section and the current section index. On
    /// OK, the chosen names are removed from the other field sections, and the fields not already
    /// listed are appended. When exactly one field is new, its editor opens at once; cancelling
    /// that editor restores the field elsewhere and drops the new item. The buttons are refreshed
    /// even if the picker is cancelled.
    /// </summary>
    private void AddProperty()
    {
      var dialogData = new AddSectionFieldDialogData
      {
        ObjectControlType = this.objectControlType,
        ServiceSchema = this.serviceSchema,
        ObjectTypes = new[]{this.objectType},
        SectionsFields = ObjectsViewsSectionsDialog.GetSectionsFields(this.sectionListView),
        CurrentSectionIndex = ObjectsViewsSectionsDialog.GetCurrentSectionIndex(this.sectionListView)
      };

      using (var dlg = new AddSectionFieldDialog(dialogData))
      {
        if (DialogResult.OK == dlg.ShowDialog())
        {
          ICollection<string> selectedNames =
            dlg.SelectedNames;

          // This must run before the new items are added, so a field picked here ends up in the
          // current section only.
          RemoveForeignClones(dialogData, selectedNames);

          // Keyed case-insensitively, so the reselection below matches list item names regardless
          // of case.
          var newData = new Dictionary<string, Dictionary<string, string>>(cmp);

          foreach (string name in selectedNames)
          {
            var itemData =
              ObjectsViewsSectionsDialog.GetFieldData(dialogData, name);
            newData.Add(name, itemData);
          }
          
          IEnumerable<ListViewItem> newItems =
            this.AddPropertyItems(newData);

          ListViewItem[] added = newItems.ToArray();


          if (added.Length > 0)
          {
            foreach (ListViewItem item in added)
              item.Selected = true;

            if (1 == added.Length)
            {
              var res = TryEditPropertyItem(added[0]);
              if (DialogResult.Cancel == res)
              {
                ObjectsViewsSectionsDialog.RestoreField(
                  sectionListView, dialogData, added[0].Name);
                propertyListView.Items.Remove(added[0]);
              }
            }
          }
          


          // Reselects every chosen name, including ones already in the list that AddPropertyItems
          // skipped, so the user sees the whole picked set highlighted.
          propertyListView.SelectedItems.Clear();

          foreach (ListViewItem item in propertyListView.Items)
          {
            if (newData.ContainsKey(item.Name))
              item.Selected = true;
          }

          if (propertyListView.SelectedItems.Count > 0)
            propertyListView.SelectedItems[0].EnsureVisible();

          propertyListView.Focus();
        }
      }
      UpdatePropertyListControls();
    }

    /// <summary>
    /// For every field section other than the one being edited, rebuilds SectionFields without any
    /// of the selected names, compared case-insensitively. For example, if section 2 holds {mail,
    /// title} and "Mail" is picked for section 0, section 2 keeps {title}. A temporary dictionary
    /// is used because entries cannot be removed while SectionFields is being enumerated.
    /// </summary>
    private void RemoveForeignClones(AddSectionFieldDialogData dialogData, ICollection<string> selectedNames)
    {
      foreach (ListViewItem item in sectionListView.Items)
      {
        var section =
          item.Tag as WebInterfaceFieldSectionSettings;

        if (section != null && dialogData.CurrentSectionIndex != item.Index)
        {
          var newData = new Dictionary<string, Dictionary<string, string>>
            (section.SectionFields.Count, cmp);

          foreach (KeyValuePair<string, Dictionary<string, string>> attr in section.SectionFields)
          {
            if (false == selectedNames.Contains(attr.Key, cmp))
            {
              newData.Add(attr.Key, attr.Value);
            }
          }

          section.SectionFields.Clear();
          foreach (var kvp in newData)
          {
            section.SectionFields.Add(kvp.Key, kvp.Value); 
          }
        }
      }
    }

    /// <summary>
    /// Creates items only for keys not already present as item names, adds them in one AddRange
    /// inside BeginUpdate/EndUpdate, and returns just the new items. Callers such as AddProperty
    /// rely on this to count what was actually added.
    /// </summary>
    private IEnumerable<ListViewItem> AddPropertyItems(Dictionary<string, Dictionary<string, string>> sectionFields)
    {
      List<string> oldNames = propertyListView.Items.Cast<ListViewItem>().
        Select(i => i.Name).Distinct(cmp).ToList();

      var toBeAdded = from f in sectionFields
                      where !oldNames.Contains(f.Key)
                      select f;

      propertyListView.SuspendLayout();
      propertyListView.BeginUpdate();
      var added = toBeAdded.Select(CreatePropertyItem).ToArray();
      propertyListView.Items.AddRange(added);
      propertyListView.EndUpdate();
      propertyListView.ResumeLayout(false);
      propertyListView.PerformLayout();
      return added.AsEnumerable();
    }

    /// <summary>
    /// Throws when objectType is null. Well-known fields take their display name from
    /// WellKnownSectionFieldsHelper and keep image index -1 (no icon). Other fields use the schema
    /// display name with icon 0 when human-readable or when there is no schema, and icon 1
    /// otherwise. Name holds the field key and Tag the field's dictionary.
    /// </summary>
    private ListViewItem CreatePropertyItem(KeyValuePair<string, Dictionary<string, string>> field)
    {
      if(this.objectType == null)
        throw new InvalidOperationException(Resources.Strings.ObjectTypeIsNull);

      int imageIndex = -1;
      string displayName;

      if (!WellKnownSectionFieldsHelper.GetFieldDisplayName(field.Key, out displayName))
      {
        displayName = WebInterfaceSchemaHelper.
          GetPropertyDisplayName(
            field.Key, objectType, this.serviceSchema);
        imageIndex = (serviceSchema == null || 
          AdsiSchemaHelper.IsHumanReadable(serviceSchema, field.Key) ? 0 : 1);
      }

      ListViewItem item = new ListViewItem(displayName);
      item.Name = field.Key;
      item.ImageIndex = imageIndex;
      item.Tag = field.Value;

      if(EditorControlFactory.HasEditor(serviceSchema, field.Key, objectControlType))
      {
        // Subitem styling only takes effect when the item style is not applied to subitems.
        item.UseItemStyleForSubItems = false;
        var editSubItem = new ListViewItem.ListViewSubItem(item, 
          Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.Resources.Strings.Configure);

        editSubItem.ForeColor = Color.FromArgb(100, 139, 203);
        editSubItem.BackColor = item.BackColor;
        editSubItem.Font = new Font(item.Font, FontStyle.Regular);
        // HasPropertyEditor and the hover logic both read this bool, so every item must get a
        // second subitem with a bool Tag.
        editSubItem.Tag = true; // To state that SubItem has a editor.
        item.SubItems.Add(editSubItem);
      }
      else
      {
        item.UseItemStyleForSubItems = true;
        var nonEditor = new ListViewItem.ListViewSubItem(item, "");
        nonEditor.Tag = false;

        item.SubItems.Add(nonEditor);
      }

      return item;
    }

    private void DeleteProperties()
    {
      if (propertyListView.SelectedItems.Count == 0)
        return;

      // Picks the plural wording when more than one field is selected.
      string confirmation = (propertyListView.SelectedItems.Count > 1) ?
        Strings.ConfirmPropertiesDeletion :
        Strings.ConfirmPropertyDeletion;

      if (DialogResult.Yes !=
        MessageBox.Show(confirmation, Strings.ConfirmDeletion,
        MessageBoxButtons.YesNoCancel,
        MessageBoxIcon.Warning,
        MessageBoxDefaultButton.Button1, MainForm.CurrentCultureMessageBoxOptions))
        return;

      // Each removal shifts the indices, so the loop always removes the first remaining selected
      // index until none are left.
      while (propertyListView.SelectedItems.Count > 0)
        propertyListView.Items.RemoveAt(
          propertyListView.SelectedIndices[0]);

      propertyListView.Focus();
      this.UpdatePropertyListControls();
    }

    /// <summary>
    /// Does nothing when nothing is selected or the first selected row is already at the top.
    /// Selected items are moved one slot up in ascending order, so a block at indices 2 and 3 ends
    /// at 1 and 2 in the same order.
    /// </summary>
    private static void MoveUpSelectedItems(ListView listView)
    {
      if (listView.SelectedItems.Count == 0 ||
          0 == listView.SelectedItems[0].Index)
        return;

      foreach (ListViewItem item in listView.SelectedItems)
      {
        int selectedIndex = item.Index;
        listView.Items.RemoveAt(selectedIndex);
        listView.Items.Insert(selectedIndex - 1, item);
      }

      listView.SelectedItems[0].Focused = true;
      listView.EnsureVisible(listView.SelectedItems[0].Index);
    }

    /// <summary>
    /// Stops when the last selected row is already at the bottom. Starting from the last selected
    /// item, indices 3 and 4 become 4 and 5. Moving 3 first would place it at 4 before item 4 had
    /// moved.
    /// </summary>
    private static void MoveDownSelectedItems(ListView listView)
    {
      if (listView.SelectedItems.Count == 0 ||
          listView.SelectedItems[listView.SelectedItems.Count - 1].Index ==
          listView.Items.Count - 1)
        return;

      //loop to avoid reverse reorder selected items
      for (int i = listView.SelectedItems.Count - 1; i >= 0; i--)
      {
        var item = listView.SelectedItems[i];
        int selectedIndex = item.Index;
        listView.Items.RemoveAt(selectedIndex);
        listView.Items.Insert(selectedIndex + 1, item);
      }

      // Focus and scrolling follow the first selected item after the move.
      listView.SelectedItems[0].Focused = true;
      listView.EnsureVisible(listView.SelectedItems[0].Index);
    }

    private void UpdatePropertyListControls()
    {
      bool hasSelection = propertyListView.SelectedItems.Count > 0;

      deletePropertyButton.Enabled = hasSelection;
      propertyUpButton.Enabled = CanMoveUpProperties();
      propertyDownButton.Enabled = CanMoveDownProperties();
    }

    /// <summary>
    /// An Exchange section gets its Scope set from the object-type subset before it is shown, so
    /// its control and the validation use the same property set. Each item gets a second subitem
    /// for the visibility column, filled by UpdateSectionItem after the item is in the list.
    /// </summary>
    private ListViewItem AddSectionItem(WebInterfaceSectionSettings section)
    {
      var exSec = section as WebInterfaceExchangeSectionSettings;
      if (exSec != null)
      {
        exSec.Scope = ControlDataBuilder.GetSubset(this.objectType);
      }

      ListViewItem item = new ListViewItem();
      item.Tag = section;

      ListViewItem.ListViewSubItem visibility = new ListViewItem.ListViewSubItem();
      item.SubItems.Add(visibility);

      sectionListView.Items.Add(item);
      UpdateSectionItem(item, section);

      return item;
    }

    private void UpdateSectionItem(ListViewItem item, WebInterfaceSectionSettings section)
    {
      item.Text = section.Title;

      item.SubItems[1].Tag = section.HiddenByDefault ?
        VisibilityType.AllPropertiesClicked :
        VisibilityType.Always;

      // The enum member name is the resource key, for example "Always" or "AllPropertiesClicked".
      item.SubItems[1].Text = resources.GetString(item.SubItems[1].Tag.ToString());
    }

    /// <summary>
    /// True only when the selected item's Tag is a section and it is not the first row.
    /// </summary>
    private bool CanMoveUpSection()
    {
      WebInterfaceSectionSettings selectedSection =
        sectionListView.SelectedItems.Count > 0 ?
        sectionListView.SelectedItems[0].Tag as WebInterfaceSectionSettings : null;
      return (selectedSection != null && sectionListView.SelectedItems[0].Index > 0);
    }

    private bool CanMoveDownSection()
    {
      return (sectionListView.SelectedItems.Count > 0 &&
        sectionListView.SelectedItems[0].Index < sectionListView.Items.Count - 1);
    }

    /// <summary>
    /// Checks the first selected index. With rows 1 and 4 selected it returns true, and
    /// MoveUpSelectedItems then moves both rows.
    /// </summary>
    private bool CanMoveUpProperties()
    {
      return (propertyListView.SelectedItems.Count > 0 &&
        propertyListView.SelectedItems[0].Index > 0);
    }

    /// <summary>
    /// Checks the last selected index. With 5 rows and rows 1 and 4 selected, 4 is not below 4, so
    /// the move is refused.
    /// </summary>
    private bool CanMoveDownProperties()
    {
      return (propertyListView.SelectedItems.Count > 0 &&
        propertyListView.SelectedItems[propertyListView.SelectedItems.Count - 1].Index <
        propertyListView.Items.Count - 1);
    }

    /// <summary>
    /// Copies the wizard's name, description and visibility into the section object, and throws on
    /// either null argument. The list row is not touched here; callers redraw it with
    /// UpdateSectionItem or AddSectionItem.
    /// </summary>
    private static void UpdateSection(
      WebInterfaceSectionSettings section, WizardData data)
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
    /// Resolves the selected section, or null when nothing is selected, and passes it on.
    /// </summary>
    private void UpdateSection(bool save)
    {
      WebInterfaceSectionSettings section =
        (sectionListView.SelectedItems.Count > 0) ?
        sectionListView.SelectedItems[0].Tag as WebInterfaceSectionSettings : null;

      this.UpdateSection(save, section);
    }
    /// <summary>
    /// Dispatches by section type to the matching control. In the load direction it sets IsBusy,
    /// then refreshes panel visibility, then restores the earlier flag. The save direction only
    /// writes control values into the section object. Additional-properties sections have no
    /// branch, so nothing is read or written for them, and a null section only refreshes the panels
    /// when loading.
    /// </summary>
    private void UpdateSection(bool fromControls, WebInterfaceSectionSettings section)
    {
      bool old_IsBusy = IsBusy;
      if (!fromControls)
      {
        IsBusy = true;
      }

      WebInterfaceExchangeSectionSettings exchSection =
        (section as WebInterfaceExchangeSectionSettings);

      if (exchSection != null)
      {
        this.UpdateExchangeSection(fromControls, exchSection);
      }
      else if (section is WebInterfaceFieldSectionSettings)
      {
        this.UpdateFieldSection(fromControls,
          (WebInterfaceFieldSectionSettings)section);
      }
      else if (section is WebInterfaceMemberSectionSettings)
      {
        this.UpdateMemberSection(fromControls,
          (WebInterfaceMemberSectionSettings)section);
      }
      else if (section is WebInterfaceMemberOfSectionSettings)
      {
        this.UpdateMemberOfSection(fromControls,
          (WebInterfaceMemberOfSectionSettings)section);
      } else if(section is WebInterfaceO365SectionSettings)
      {
        this.UpdateO365Section(fromControls, section as WebInterfaceO365SectionSettings);
      }

      if (!fromControls)
      {
        this.UpdateSectionControls();
        IsBusy = old_IsBusy;
      }
    }

    private void UpdateO365Section(bool fromControls, WebInterfaceO365SectionSettings section)
    {
      if(fromControls)
      {
        o365SectionParametersControl.GetDataFromControl(section);
        return;
      }
      // The control is given the object control type as well, so it can adjust to Editor or Viewer
      // mode.
      o365SectionParametersControl.SetData(objectControlType, section);
    }

    private void UpdateExchangeSection(
      bool fromControls, WebInterfaceExchangeSectionSettings section)
    {
      if (fromControls)
      {
        this.exchangeSectionParametersControl.GetDataFromControl(section);
        return;
      }
      // Without an object type the Exchange control is not loaded and keeps whatever it showed
      // before.
      if(objectType == null)
        return;
      this.exchangeSectionParametersControl.SetData(objectType, section);
    }

    /// <summary>
    /// Save direction: SectionFields is rebuilt in list order, so the row order in the property
    /// list becomes the field order. Each item's dictionary is stored via GetCopy under its key,
    /// and items without a dictionary Tag are skipped. Load direction: the list is cleared and
    /// refilled from SectionFields.
    /// </summary>
    private void UpdateFieldSection(bool save, WebInterfaceFieldSectionSettings section)
    {
      if (save)
      {
        section.SectionFields.Clear();

        foreach (ListViewItem item in propertyListView.Items)
        {
          var itemData = item.Tag as Dictionary<string, string>;
          if (itemData != null)
            section.SectionFields.Add(item.Name, itemData.GetCopy());
        }
      }
      else
      {
        propertyListView.Items.Clear();

        if (section != null)
          AddPropertyItems(section.SectionFields);
      }
    }

    private void UpdateMemberSection(bool fromControls, WebInterfaceMemberSectionSettings section)
    {
      if (fromControls)
      {
        membersSectionParamsControl.GetDataFromControl(section);
        return;
      }
      this.membersSectionParamsControl.SetData(section);
    }

    private void UpdateMemberOfSection(bool fromControls, WebInterfaceMemberOfSectionSettings section)
    {
      if (fromControls)
      {
        this.memberOfSectionParamsControl.GetDataFromControl(section);
        return;
      }
      this.memberOfSectionParamsControl.SetData(section);
    }

    /// <summary>
    /// Called from UpdateSectionControls each time an Exchange section is shown, and skipped when
    /// objectType is null.
    /// </summary>
    private void UpdateExchangeSectionControls(WebInterfaceExchangeSectionSettings section)
    {
      if (objectType == null)
        return;
      this.exchangeSectionParametersControl.SetData(objectType, section);
    }

    private void UpdateFieldSectionControls()
    {
      bool hasSelection = propertyListView.SelectedItems.Count > 0;

      deletePropertyButton.Enabled = hasSelection;

      propertyUpButton.Enabled = CanMoveUpProperties();
      propertyDownButton.Enabled = CanMoveDownProperties();
    }

    private void PropertyListViewOnKeyUp(object sender, KeyEventArgs e)
    {
      // Any Alt or Shift modifier cancels the shortcut. Only Ctrl+Enter, or Space without Ctrl,
      // opens the editor for the first selected row.
      if (e.Alt | e.Shift)
        return;
      bool ctrlEnter = e.Control && e.KeyCode == Keys.Return;
      bool spaceOnly = !e.Control && e.KeyCode == Keys.Space;
      if (!ctrlEnter && !spaceOnly)
        return;

      ListView.SelectedListViewItemCollection selectedItems =
        propertyListView.SelectedItems;
      if (selectedItems.Count == 0)
        return;

      ListViewItem item = selectedItems[0];

      TryEditPropertyItem(item);
      e.Handled = true;
    }

    /// <summary>
    /// Also called by TimerTick with synthetic arguments. The hover underline is kept only when the
    /// pointer is over a subitem at index 1 or higher whose Tag is true. Any other position resets
    /// the previous row and clears hoveredItem. Moving within the same row returns early to avoid
    /// recreating fonts.
    /// </summary>
    private void PropListView_MouseMove(object sender, MouseEventArgs e)
    {
      if(propertyListView.IsDisposed)
        return;
      ListViewHitTestInfo info = propertyListView.HitTest(e.X, e.Y);
      if (null == info || 
        null == info.SubItem ||
        null == info.Item ||
          info.Item.SubItems.Count < 2)
      {
        PropListResetFont(hoveredItem);
        hoveredItem = null;
        return;
      }
      var subItem = info.Item.GetSubItemAt(e.X, e.Y);
      // A Tag that is not a bool counts as false.
      if (null == subItem || null == subItem.Tag || false == ((subItem.Tag as bool?) ?? false))
      {
        PropListResetFont(hoveredItem);
        hoveredItem = null;
        return;
      }
      int subItemIndex = info.Item.SubItems.IndexOf(subItem);
      if (subItemIndex <1)
      {
        PropListResetFont(hoveredItem);
        hoveredItem = null;
        return;
      }
      if (object.ReferenceEquals(info.Item, hoveredItem))
        return;

      PropListResetFont(hoveredItem);
      hoveredItem = info.Item;
      PropListSetFontHovered(hoveredItem);
    }

    /// <summary>
    /// Only a left single click on the second column of a row that has an editor opens it; double
    /// clicks are handled by the separate MouseDoubleClick handler.
    /// </summary>
    private void PropertyListView_MouseUp(object sender, MouseEventArgs e)
    {
      if (e.Button != MouseButtons.Left)
        return;

      ListViewHitTestInfo info = propertyListView.HitTest(e.Location);
      if (null == info)
        return;
      if (null == info.Item)
        return;
      if (info.Item.SubItems.Count < 2)
        return;

      if (!HasPropertyEditor(info.Item))
        return;
      if (e.Clicks == 1)
      {
        var subItem = info.Item.GetSubItemAt(e.X, e.Y);
        if (null == subItem)
          return;
        int subItemIndex = info.Item.SubItems.IndexOf(subItem);

        if (subItemIndex != 1)
          return;
        TryEditPropertyItem(info.Item);
      }
    }

    /// <summary>
    /// Unlike MouseUp, a double click anywhere on a row with an editor opens it, not only on the
    /// "Configure" column.
    /// </summary>
    private void PropertyListView_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      if (e.Button != MouseButtons.Left)
        return;

      ListViewHitTestInfo info = propertyListView.HitTest(e.Location);
      if (null == info)
        return;
      if (null == info.Item)
        return;
      if (info.Item.SubItems.Count < 2)
        return;
      if (!HasPropertyEditor(info.Item))
        return;
      TryEditPropertyItem(info.Item);
    }
    /// <summary>
    /// Underlines the second subitem and shows the hand cursor; it returns quietly for null,
    /// detached or disposed items.
    /// </summary>
    private static void PropListSetFontHovered(ListViewItem item)
    {
      if (null == item)
        return;
      if (null == item.ListView)
        return;
      if (item.ListView.IsDisposed)
        return;
      if (item.SubItems.Count < 2)
        return;
      item.SubItems[1].Font = new Font(item.SubItems[1].Font, FontStyle.Underline);
      item.ListView.Cursor = Cursors.Hand;
    }
    /// <summary>
    /// Acts only while the subitem is underlined, so the timer's repeated calls every 70 ms do
    /// nothing once the font is back to normal. The font is rebuilt from the item's font, and the
    /// cursor is reset to default.
    /// </summary>
    private static void PropListResetFont(ListViewItem item)
    {
      if (null == item)
        return;
      if (null == item.ListView)
        return;
      if (item.ListView.IsDisposed)
        return;
      if (item.SubItems.Count < 2)
        return;
      var subItem = item.SubItems[1];
      if (!subItem.Font.Underline)
        return;
      subItem.Font = new Font(item.Font, FontStyle.Regular);
      item.ListView.Cursor = Cursors.Default;
    }

    /// <summary>
    /// Returns None when the row has no editor or no dictionary Tag. Any non-OK dialog result is
    /// reported as Cancel, which AddProperty uses to roll back a field just added. On OK the row's
    /// Tag is replaced with the dialog's data, the row is reselected and focused, and the apply
    /// button state is refreshed.
    /// </summary>
    private DialogResult TryEditPropertyItem(ListViewItem item)
    {
      if (!HasPropertyEditor(item))
        return DialogResult.None;
      var dt = item.Tag as Dictionary<string, string>;
      if (null == dt)
        return DialogResult.None;
      // The dialog receives dt.GetCopy() rather than the Tag itself; the Tag is only replaced
      // after OK.
      dt = dt.GetCopy();
      var existSections = this.settings.Sections;
      using (var fm = new Dialogs.EditSectionField.EditSectionFieldDialog())
      {
        fm.SetData(this.settings.ConfigurationType, objectType, item.Name, item.Text, dt, existSections, objectControlType);
        DialogResult res = fm.ShowDialog(this);
        if (res != System.Windows.Forms.DialogResult.OK)
          return DialogResult.Cancel;
        dt = fm.GetData();

        item.Tag = dt;
        item.EnsureVisible();
        item.Selected = true;
        item.Focused = true;

        if (item.ListView != null)
          item.ListView.Focus();
      }

      this.UpdateApplyButtonState();
      return DialogResult.OK;
    }

    /// <summary>
    /// True only when the row has a Tag and its second subitem's Tag is the bool true set by
    /// CreatePropertyItem.
    /// </summary>
    private static bool HasPropertyEditor(ListViewItem item)
    {
      if (null == item)
        return false;
      if (item.Tag == null)
        return false;
      if (item.SubItems.Count < 2)
        return false;
      if (false == item.SubItems[1].Tag is bool)
        return false;
      return (bool)item.SubItems[1].Tag;
    }
  }
}
