/*
 * Hosts a directory search view inside a WinForms dialog. The user picks a starting container,
 * types search text and, in dialog mode, chooses object types; the presenter returns results in
 * batches that are added to a two-column list, which can be sorted and resized. SetData must run
 * before the Load event. Load builds the ViewModel and Presenter, calls Init to fill the model and
 * the look-in combo, sizes the columns and starts the first search. Controls bind to the model
 * through a BindingSource, and model PropertyChanged events for the start DN and the
 * show-containers flag resync the combo or rerun the search.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Reflection;
using System.Configuration;
using System.Threading;
using System.Collections.Concurrent;
using System.Globalization;
using System.DirectoryServices;
using Microsoft.Win32;

using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.ImageComboBox;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn
{
    /// <summary>
    /// WinView and Dialog with search form
    /// </summary>
    internal partial class SearcherViewControl: UserControl, IWinView<Presenter, ViewModel>
    {
        /// <summary>
        /// Represents the current comparison.
        /// </summary>
        /// <remarks>Ordinal, case-insensitive comparison</remarks>
        private const StringComparison oic = StringComparison.OrdinalIgnoreCase;

        /// <summary>
        /// Error count
        /// </summary>
        private int errorCount;

        /// <summary>
        /// Invariant culture used for formatting
        /// </summary>
        private static readonly CultureInfo ic = CultureInfo.InvariantCulture;
        /// <summary>
        /// Ordinal, case-insensitive comparer used to match DNs and object types, for example to
        /// check whether a browsed container is already in the start list.
        /// </summary>
        private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;
        /// <summary>
        /// Synch by-cols-sorting with presenter
        /// <see cref="DnDataSorter"/>
        /// </summary>
        private enum SortMode
        {
            /// <summary>
            /// Each value pairs a column with a direction. ParentAsc is 0, so default(SortMode)
            /// means parent ascending, while the shared sorter below starts at NameAsc.
            /// </summary>
            ParentAsc = 0, ParentDesc, NameAsc, NameDesc
        }
        /// <summary>
        /// Orders list rows by the DnItemData held in each ListViewItem.Tag. The chosen column is
        /// compared first and the other column breaks ties, both ordinal and case-insensitive.
        /// Descending modes swap the operands rather than negating the result. For example, under
        /// NameAsc the names "Sales" and "sales" compare equal, so those two rows fall back to
        /// their parent paths.
        /// </summary>
        private class DnDataSorter : IComparer
        {
            internal DnDataSorter(SortMode sortMode)
            {
                SortMode = sortMode;
            }
            internal SortMode SortMode { get; set; }
            public int Compare(object left, object right)
            {
                ListViewItem leftLvi = left as ListViewItem;
                ListViewItem rightLvi = right as ListViewItem;
                // A non-ListViewItem, or a row without a DnItemData tag, compares equal to
                // everything, so such rows get no defined place in the order.
                if (leftLvi == null || rightLvi == null)
                {
                    return 0;
                }
                DnItemData leftData = leftLvi.Tag as DnItemData;
                DnItemData rightData = rightLvi.Tag as DnItemData;
                if (leftData == null || rightData == null)
                {
                    return 0;
                }
                int cmp;
                if (SortMode.NameAsc == SortMode)
                {
                    cmp = string.Compare(leftData.Name, rightData.Name, StringComparison.OrdinalIgnoreCase);
                    if (cmp != 0)
                    {
                        return cmp;
                    }
                    return string.Compare(leftData.ParentCanonical, rightData.ParentCanonical, StringComparison.OrdinalIgnoreCase);
                }
                if (SortMode.NameDesc == SortMode)
                {
                    cmp = string.Compare(rightData.Name, leftData.Name, StringComparison.OrdinalIgnoreCase);
                    if (cmp != 0)
                    {
                        return cmp;
                    }
                    return string.Compare(rightData.ParentCanonical, leftData.ParentCanonical, StringComparison.OrdinalIgnoreCase);
                }
                if (SortMode.ParentAsc == SortMode)
                {
                    cmp = string.Compare(leftData.ParentCanonical, rightData.ParentCanonical, StringComparison.OrdinalIgnoreCase);
                    if (cmp != 0)
                    {
                        return cmp;
                    }
                    return string.Compare(leftData.Name, rightData.Name, StringComparison.OrdinalIgnoreCase);
                }
                if (SortMode.ParentDesc == SortMode)
                {
                    cmp = string.Compare(rightData.ParentCanonical, leftData.ParentCanonical, StringComparison.OrdinalIgnoreCase);
                    if (cmp != 0)
                    {
                        return cmp;
                    }
                    return string.Compare(rightData.Name, leftData.Name, StringComparison.OrdinalIgnoreCase);
                }
                // Reached only for a SortMode value outside the four named ones, and all rows then
                // compare equal.
                return 0;
            }
        }
        /// <summary>
        /// Static, so every instance of this control shares one sort mode, and a sort chosen in one
        /// dialog is still set in the next.
        /// </summary>
        private static readonly DnDataSorter sorter = new DnDataSorter(SortMode.NameAsc);

        /// <summary>
        /// Blocks the resize and column-width handlers until SearcherViewControl_Load has sized the
        /// columns, so events raised while the control is built and initialized do not run width
        /// arithmetic on unset fields.
        /// </summary>
        private bool isDisabledColWithManipulations = true;

        /// <summary>
        /// Presenter
        /// </summary>
        private Presenter presenter;
        /// <summary>
        /// Scope to control map
        /// </summary>
        private Dictionary<string, Control> scopeControlMap;
        /// <summary>
        /// scope name
        /// </summary>
        private string lookInComboScopeName;
        /// <summary>
        /// Name of the ShowContainersChecked property. HandleModelChanged compares it with
        /// args.PropertyName.
        /// </summary>
        private string showContainersCheckedScopeName;

        /// <summary>
        /// Load flag
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// Control init data
        /// </summary>
        private DialogData controlData;
        /// <summary>
        /// AWI paths
        /// </summary>
        private WebInterfaceConfiguration configuration;

        /// <summary>
        /// Managed domains
        /// </summary>
        private List<DnItemData> managedDomains = new List<DnItemData>();

        #region [column width adjusters]
        /// <summary>
        /// Client width of the list when the columns were last sized. list_Resize keeps the name
        /// column's share of this width, and list_ColumnWidthChanged treats a column at or beyond
        /// it as overflowing.
        /// </summary>
        private int listWidth;
        /// <summary>
        /// Last accepted width of the name column. The parent column gets listWidth minus this
        /// value.
        /// </summary>
        private int nameColWidth;
        #endregion

        #region ctor
        /// <summary>
        /// Builds the controls and bindings only. The presenter is created later in the Load
        /// handler, so members that use it check for null until then.
        /// </summary>
        public SearcherViewControl()
        {
            isDisabledColWithManipulations = true;
            InitializeComponent();
            // When hosted by the designer, stops once the layout is built, so no bindings, sorter
            // or double-buffering are attached.
            if (DesignMode)
            {
                return;
            }
            InitViewBindings();
            InitControls();
        }

        #endregion ctor

        #region [IWinView implementation]

        /// <summary>
        /// Specifies the presenter that owns the view. Must be set after view construction.
        /// </summary>
        /// <param name="presenterInit"></param>
        /// <exception cref="System.ArgumentNullException"></exception>
        public void Init(Presenter presenterInit)
        {
            // Requires controlData from SetData, because every model field below is copied from
            // it; calling Init before SetData fails with a NullReferenceException.
            if (presenterInit == null)
            {
                throw new ArgumentNullException("presenterInit");
            }
            using (new WaitCursor())
            {
                presenter = presenterInit;
                ViewModel model = presenter.Model;
                #region data update
                model.SearchObjectTypes = controlData.SelectedObjectTypes;
                model.DefaultObjectTypes = controlData.DefaultObjectTypes;
                model.ExcludeObjectTypes = controlData.ExcludeObjectTypes;
                model.UseDialog = controlData.UseDialog;
                model.UseBusinessUnits = controlData.UseBusinessUnits;
                //search by object type controls visibility and behaviour
                model.ShowContainersEnabled = ! controlData.UseDialog;
                model.ShowContainersVisible = ! controlData.UseDialog;
                // The two pairs are opposites. With UseDialog true, only the object types button
                // is shown and enabled; with it false, only the show containers check box is.
                model.ObjectTypesButtonEnabled = controlData.UseDialog;
                model.ObjectTypesButtonVisible = controlData.UseDialog;

                // Kept for browseButton_Click, which fetches the domains again if this list is
                // empty.
                managedDomains = Helper.GetCachedManagedDomainsItemDatas(controlData.AdmService);

                // A new list, so the root and business-unit insertions below leave managedDomains
                // unchanged.
                model.StartDNsList = new List<DnItemData>(managedDomains);
                foreach (DnItemData dataItem in model.StartDNsList)
                {
                    //register dn's for image types
                    Helper.RegisterDnObjectType(dataItem.Dn, dataItem.ObjectType);
                }
                //insert root at top of list and optionally business units at the end
                //i.e. root, domains, [business units]
                model.StartDNsList.Insert(0, Helper.GetTopmostDnDataItem());
                if (model.UseBusinessUnits)
                {
                    model.StartDNsList.Add(Helper.GetBusinessUnitsDnDataItem());
                }
                // Index 0 is the topmost item inserted just above, so the first search starts at
                // the root.
                model.StartDNValue = model.StartDNsList[0].Dn;
                // With the object types button hidden, the check box moves into its place.
                if (! model.ObjectTypesButtonVisible)
                {
                    showContainerCheck.Left = objectTypesButton.Left;
                }

                #endregion

                #region dependendancies and event handlers
                // sd turns a property lambda into the property's name. These names are what
                // HandleModelChanged matches PropertyChanged events against.
                Func<Expression<Func<ViewModel, object>>, string> sd = ViewModelBase.GetPropertyName<ViewModel>;
                //list of controls that are updated in the method
                scopeControlMap = new Dictionary<string, Control>();
                lookInComboScopeName = sd(m => m.StartDNValue);
                // Runs before the PropertyChanged subscription below, so the initial combo
                // selection does not pass through HandleModelChanged.
                ResetLookInCombo();
                showContainersCheckedScopeName = sd(m => m.ShowContainersChecked);
                model.PropertyChanged += HandleModelChanged;
                #endregion dependendancies and event handlers
                // Runs before the model becomes the BindingSource's data source, so the bindings
                // made in InitViewBindings read the updated values.
                presenter.UpdateModel();//update model to validate all properties and get errors
                // From here on, the bindings read this model instance rather than the type set in
                // InitViewBindings.
                bs.DataSource = model;
            }
        }
        /// <summary>
        /// View validation state
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            // Before Load creates the presenter, the view reports itself valid. After that it is
            // valid exactly when the presenter returns no error.
            if (presenter == null)
            {
                return true;
            }
            if (presenter.GetError() == null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Shows error in balloon
        /// </summary>
        public void ShowError()
        {
            // Does nothing without a presenter or an error. Otherwise the error goes to
            // BalloonHelper with the toolTip component and scopeControlMap.
            if (presenter == null)
            {
                return;
            }
            IErrorInfo error = presenter.GetError();
            if (error == null)
            {
                return;
            }
            BalloonHelper.Show(toolTip, error, scopeControlMap);
        }
        #endregion
        #region [overrides]
        /// <summary>
        /// Resource disposal routine
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Teardown runs only on explicit disposal. Bindings are cleared first, so no control
            // is still bound while the BindingSource is reset, emptied and disposed.
            if (disposing && components != null)
            {
                //clear data bindings - bindings should be cleared manually,
                //Controls.Clear not clear it for some reason
                Control[] controls = this.FilterControls<Control>();
                foreach (Control control in controls)
                {
                    if (control.DataBindings != null)
                    {
                        control.DataBindings.Clear();
                    }
                }
                //clear binding source
                bs.SuspendBinding();
                // Pointing the source at a type instead of the model instance drops its reference
                // to the live model before Clear and Dispose.
                bs.DataSource = typeof(ViewModel);
                bs.DataMember = String.Empty;
                bs.ResumeBinding();
                bs.Clear();
                bs.Dispose();
                //remove balloons
                toolTip.Active = false;
                toolTip.RemoveAll();
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region [binding methods and event handlers]
        /// <summary>
        /// Initializes all data binding
        /// </summary>
        private void InitViewBindings()
        {
            // Replaces the BindingSource created in InitializeComponent with a new one owned by
            // components. All bindings below, and Init, use this instance.
            bs = new BindingSource(components);
            ((ISupportInitialize)(bs)).BeginInit();
            bs.AllowNew = false;
            // A type as data source supplies the property list for binding before Init assigns the
            // real ViewModel.
            bs.DataSource = typeof(IViewModel);

            #region Read only
            // BindROM drives Enabled and Visible from model properties. Only searchTbox.Text and
            // showContainerCheck.Checked use Bind, because those are the two values the user
            // edits.
            BindROM<ImageComboBox>
                (lookInCombo, c => c.Enabled, vm => vm.StartDNEnabled, bs);
            BindROM<Button>
                (browseButton, c => c.Enabled, vm => vm.BrowseEnabled, bs);
            // The combo's selection is handled through this event rather than a binding.
            // HandleLookInOuChanged updates the selection in the other direction.
            lookInCombo.SelectedIndexChanged += (sender, args) =>
            {
                HandleLookInComboSelectedIndexChanged();
            };
            Bind<TextBox>
                (searchTbox, c => c.Text, vm => vm.SearchText, bs);
            BindROM<Button>
                (searchButton, c => c.Enabled, vm => vm.SearchButtonEnabled, bs);
            BindROM<Button>
                (searchButton, c => c.Visible, vm => vm.SearchButtonVisible, bs);
            BindROM<Button>
                (stopButton, c => c.Enabled, vm => vm.StopSearchButtonEnabled, bs);
            BindROM<Button>
                (stopButton, c => c.Visible, vm => vm.StopSearchButtonVisible, bs);
            BindROM<PictureBox>
                (searchProgressPbox, c => c.Enabled, vm => vm.SearchProgressEnabled, bs);
            BindROM<PictureBox>
                (searchProgressPbox, c => c.Visible, vm => vm.SearchProgressVisible, bs);
            BindROM<Button>
                (objectTypesButton, c => c.Enabled, vm => vm.ObjectTypesButtonEnabled, bs);
            BindROM<Button>
                (objectTypesButton, c => c.Visible, vm => vm.ObjectTypesButtonVisible, bs);
            BindROM<Button>
                (OkButton, c => c.Enabled, vm => vm.OkButtonEnabled, bs);
            Bind<CheckBox>
                (showContainerCheck, c => c.Checked, vm => vm.ShowContainersChecked, bs);
            BindROM<CheckBox>
                (showContainerCheck, c => c.Enabled, vm => vm.ShowContainersEnabled, bs);
            BindROM<CheckBox>
                (showContainerCheck, c => c.Visible, vm => vm.ShowContainersVisible, bs);

            #endregion

            ((ISupportInitialize)(bs)).EndInit();
        }
        /// <summary>
        /// Search of current view model 
        /// </summary>
        private void HandleLookInComboSelectedIndexChanged()
        {
            // Ignores selection changes made before Init has set the presenter.
            if (presenter == null)
            {
                return;
            }
            if (presenter.Model == null)
            {
                return;
            }
            int selItemIndex = lookInCombo.SelectedIndex;
            // Only items that carry a DnItemData tag change the start DN, and each such change
            // clears the list and searches again from that container.
            if (lookInCombo.Items[selItemIndex] is ImageComboBoxItem selItem)
            {
                if (selItem.Tag is DnItemData item)
                {
                    // set the new start DN to the model
                    presenter.Model.StartDNValue = item.Dn;
                    StartSearch();
                }
            }
        }
        /// <summary>
        /// Subscrubes on changes in model
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void HandleModelChanged(object sender, PropertyChangedEventArgs args)
        {
            // Dispatches by property name, ignoring case. Changes to any other property are
            // ignored here.
            if (string.Equals(lookInComboScopeName, args.PropertyName, oic))
            {
                HandleLookInOuChanged(args);
                return;
            }
            if (string.Equals(showContainersCheckedScopeName, args.PropertyName, oic))
            {
                HandleshowContainersCheckedChanged(args);
            }
        }
        /// <summary>
        /// Handles flag for show containers
        /// </summary>
        /// <param name="args"></param>
        private void HandleshowContainersCheckedChanged(PropertyChangedEventArgs args)
        {
            if (! string.Equals(showContainersCheckedScopeName, args.PropertyName, oic))
            {
                return;
            }
            if (presenter == null)
            {
                return;
            }
            if (presenter.Model == null)
            {
                return;
            }
            // Any change of the flag, on or off, clears the list and searches again using the
            // model's new value.
            StartSearch();
        }
        /// <summary>
        /// Handles ou change comboscope
        /// </summary>
        /// <param name="args"></param>
        private void HandleLookInOuChanged(PropertyChangedEventArgs args)
        {
            // Moves the combo selection to match a start DN that was set through the model.
            if (!string.Equals(lookInComboScopeName, args.PropertyName, oic))
            {
                return;
            }
            if (presenter == null)
            {
                return;
            }
            if (presenter.Model == null)
            {
                return;
            }
            string startDn = presenter.Model.StartDNValue;
            foreach (ImageComboBoxItem amazingItem in lookInCombo.Items)
            {
                if (amazingItem.Tag != null)
                {
                    if (amazingItem.Tag is DnItemData sdnItem)
                    {
                        // An empty start DN selects the item whose object type is "top" and stops
                        // there.
                        if (string.IsNullOrEmpty(startDn) && cmp.Equals(sdnItem.ObjectType, "top"))
                        {
                            lookInCombo.SelectedItem = amazingItem;
                            return;
                        }
                        // Other items match on an exact, case-sensitive DN. The loop does not stop
                        // at a match, so the last matching item ends up selected.
                        if (string.Equals(startDn, sdnItem.Dn))
                        {
                            lookInCombo.SelectedItem = amazingItem;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Both helpers fix ViewModel as the model type, so each binding line names only the
        /// control type and two property lambdas.
        /// </summary>
        private static void Bind<T> // simple method making the presentation visually less cluttered
            (T control, Expression<Func<T, object>> propA, Expression<Func<ViewModel, object>> propB, BindingSource bs)
            where T : IBindableComponent
        => ViewModelBase.Bind<T, ViewModel>(control, propA, propB, bs);
        private static void BindROM<T> // read-only binding, making the presentation visually less cluttered
            (T control, Expression<Func<T, object>> propA, Expression<Func<ViewModel, object>> propB, BindingSource bs)
            where T : IBindableComponent
        => ViewModelBase.BindReadOnlyModel<T, ViewModel>(control, propA, propB, bs);
        /// <summary>
        /// Rebuilds the combo from StartDNsList. Each entry shows its canonical name with an image
        /// chosen by object type, and the entry whose DN equals StartDNValue (ignoring case) is
        /// selected. It needs a presenter, so it runs only from Init and after browsing.
        /// </summary>
        private void ResetLookInCombo()
        {
            lookInCombo.SuspendLayout();
            lookInCombo.BeginUpdate();
            lookInCombo.Items.Clear();
            ImageComboBoxItem[] items = presenter.Model.StartDNsList.Select(i => new ImageComboBoxItem(i.Canonical, lookInCombo.ImageList.IndexOf(i.ObjectType, ObjectTypeImageListExtensions.comboSuffix),
                i, i.Dn)).ToArray();
            ImageComboBoxItem towardsTheEnd = null;
            foreach (ImageComboBoxItem item in items)
            {
                lookInCombo.Items.Add(item);
                DnItemData data = (DnItemData)item.Tag;
                if (string.Equals(presenter.Model.StartDNValue, data.Dn, StringComparison.OrdinalIgnoreCase))
                {
                    towardsTheEnd = item;
                }
            }
            // If no entry matches, nothing is selected, because the items were cleared above.
            if (towardsTheEnd != null)
            {
                lookInCombo.SelectedItem = towardsTheEnd;
            }
            lookInCombo.EndUpdate();
            lookInCombo.ResumeLayout(false);
        }
        #endregion
        #region [control others logic and event handlers]
        /// <summary>
        /// Inits some paraphenalia
        /// </summary>
        private void InitControls()
        {
            OkButton.Text = Configuration.Resources.Strings.Ok;
            CancelButton.Text = Configuration.Resources.Strings.Cancel;

            // SetStyle is protected on Control, so it is invoked through reflection to give the
            // ListView optimized double buffering.
            typeof(Control).GetMethod
                ("SetStyle", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[]
                { ControlStyles.OptimizedDoubleBuffer, true });

            // Attaches the shared sorter and sets the column sort marks to match its current mode
            // before the initial sort.
            list.ListViewItemSorter = sorter;
            TuneColSortHeaders();
            list.Sort();
        }

        /// <summary>
        /// Resets errorCount so the first error of each search shows a message box, and empties the
        /// list. It then asks the presenter to search, with HandleSearchResultDelta receiving
        /// result batches and HandleError receiving failures.
        /// </summary>
        private void StartSearch()
        {
            errorCount = 0;
            if (presenter == null)
            {
                return;
            }
            list.SuspendLayout();
            list.BeginUpdate();
            list.SelectedItems.Clear();
            list.Items.Clear();
            list.EndUpdate();
            list.ResumeLayout(false);

            presenter.TryToStartSearch(HandleSearchResultDelta, HandleError);
        }
        /// <summary>
        /// Error callback within search service
        /// </summary>
        private void HandleError(Exception exception)
        {
            // A null exception is ignored. Callbacks that arrive after the control is disposed are
            // dropped.
            if (exception == null)
            {
                return;
            }
            if (IsDisposed)
            {
                return;
            }
            ShowError(exception);
        }
        /// <summary>
        /// Picks data items to show on view
        /// </summary>
        /// <param name="dataItems"></param>
        private void HandleSearchResultDelta(List<DnItemData> dataItems)
        {
            // A batch that arrives after disposal is dropped.
            if (IsDisposed)
            {
                return;
            }
            if (dataItems == null)
            {
                return;
            }
            // An empty batch changes nothing, including the count label.
            if (dataItems.Count == 0)
            {
                return;
            }
            // All rows of the batch are built first and then added with one AddRange inside
            // BeginUpdate and EndUpdate.
            ListViewItem[] lviBatch = new ListViewItem[dataItems.Count];
            for (int i = 0, cnt = dataItems.Count; i < cnt; i++)
            {
                DnItemData item = dataItems[i];
                ListViewItem lviAsync = new ListViewItem(item.Name);//0 - item
                lviAsync.Tag = item;
                // A row whose object type has no image under that key gets the "unknown" key
                // instead.
                if (list.SmallImageList != null && list.SmallImageList.Images.ContainsKey(item.ObjectType))
                {
                    lviAsync.ImageKey = item.ObjectType;
                }
                else
                {
                    lviAsync.ImageKey = "unknown";
                }
                // Second column. The sorter reads the same ParentCanonical value from the tag.
                lviAsync.SubItems.Add(item.ParentCanonical);
                lviBatch[i] = lviAsync;
            }
            SuspendLayout();
            list.SuspendLayout();
            list.BeginUpdate();
            list.Items.AddRange(lviBatch);
            list.EndUpdate();
            list.ResumeLayout(false);

            // Columns are resized to the current client width after every batch, which also
            // replaces any width the user dragged.
            InitColumnsWidth();

            // Shows the total number of rows now in the list, not the batch size. For 42 rows it
            // reads "42", formatted with the invariant culture.
            string lvc = string.Empty;
            if (list.Items.Count > 0)
            {
                lvc = list.Items.Count.ToString(ic);
            }
            countLabel.Text = lvc;

            ResumeLayout(false);
        }
        #endregion
        /// <summary>
        /// Performs inits if form was not loaded before.
        /// </summary>
        private void SearcherViewControl_Load(object sender, EventArgs e)
        {
            // The initialization below runs at most once per control instance.
            if (isLoaded)
            {
                return;
            }
            isLoaded = true;
            if (DesignMode) // in this statement in case this control is in the way in the visual studio designer
            {
                return;
            }

            ViewModel model = new ViewModel();
            // The presenter receives the SynchronizationContext that is current while the Load
            // event runs.
            Presenter devPresenter = new Presenter(model, controlData.AdmService, SynchronizationContext.Current);
            Init(devPresenter);
            // Widths are set before the flag below enables the resize handlers, so those handlers
            // start from real values. The first search then runs.
            InitColumnsWidth();
            isDisabledColWithManipulations = false;
            StartSearch();
        }

        /// <summary>
        /// Splits the list's client width 37.5 to 62.5 between the columns. A 400-pixel list gives
        /// (int)(400 * 0.375) = 150 for the name column and 250 for the parent column.
        /// </summary>
        private void InitColumnsWidth()
        {
            list.SuspendLayout();
            list.BeginUpdate();
            listWidth = list.ClientRectangle.Width;
            nameColWidth = (int)(listWidth * 0.375);
            nameColHeader.Width = nameColWidth;
            parentColHeader.Width = listWidth - nameColWidth;
            list.EndUpdate();
            list.ResumeLayout();
        }

        #region [event handlers]

        /// <summary>
        /// Does nothing before Load has created the presenter.
        /// </summary>
        private void stopButton_Click(object sender, EventArgs e)
        {
            if (presenter == null)
            {
                return;
            }
            presenter.TryToStopSearch();
        }

        //design placeholders

        private void OkButton_Click(object sender, EventArgs e)
        {
            //this method is (body is) intentinally empty, to use Ok button click code in parent form
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            //this method is (body is) intentinally empty, to use Cancel button click code in parent form
        }

        /// <summary>
        /// Reruns the search with the current model values, clearing earlier results first.
        /// </summary>
        private void searchButton_Click(object sender, EventArgs e)
        {
            StartSearch();
        }

        /// <summary>
        /// Any exception from the browse dialog or the data it returns goes to ShowError.
        /// </summary>
        private void browseButton_Click(object sender, EventArgs e)
        {
            try
            {
                using (BrowseContainer.BrowseForm f = new BrowseContainer.BrowseForm())
                {
                    // Uses the domains loaded in Init. If that list is empty, they are fetched
                    // again.
                    DnItemData[] managedDomainItems = managedDomains.ToArray();
                    if (managedDomainItems.Length < 1)
                    {
                        managedDomainItems = Helper.GetCachedManagedDomainsItemDatas(controlData.AdmService).ToArray();
                    }
                    // The browse dialog receives the service, the configuration type, the current
                    // start DN, the configuration's image list and the domains.
                    f.SetData(controlData.AdmService, configuration.ConfigurationType,
                        presenter.Model.StartDNValue, configuration.ObjectTypeImageList, managedDomainItems);
                    DialogResult dlgRes = f.ShowDialog(this);

                    if (DialogResult.OK == dlgRes)
                    {
                        DnItemData f2LookInItem = f.GetData();
                        if (f2LookInItem != null)
                        {
                            //add the selected container to the start DN list if it is not there yet
                            if (! presenter.Model.StartDNsList.Any(d => cmp.Equals(d.Dn, f2LookInItem.Dn)))
                            {
                                // Appended only when no entry has the same DN ignoring case, so
                                // browsing to the same container twice leaves one entry.
                                presenter.Model.StartDNsList.Add(f2LookInItem);
                            }
                            presenter.Model.StartDNValue = f2LookInItem.Dn;
                            // Rebuilding the combo selects the new entry. The combo's
                            // SelectedIndexChanged handler then restarts the search from it.
                            ResetLookInCombo();
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Only the first error since the last StartSearch gets a message box; later ones are
        /// passed to Helper.LogError. The box title is the parent form's text when the control is
        /// in a form, otherwise the application title.
        /// </summary>
        private void ShowError(Exception ex)
        {
            if (errorCount > 0)
            {
                Helper.LogError(ex);
                return;
            }
            errorCount++;
            string ttl = Configuration.Resources.Strings.ApplicationTitle;
            if (ParentForm != null)
            {
                ttl = ParentForm.Text;
            }
            string errMsg = Helper.GetErrLines(ex);
            MessageBox.Show(this, errMsg, ttl,
                MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1,
                MainForm.CurrentCultureMessageBoxOptions);
        }

        /// <summary>
        /// MultiSelect is off, so index 0 is the only selected row. No selection, or a row without
        /// a DnItemData tag, sets SelectedDn to empty, and GetData returns that value.
        /// </summary>
        private void list_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (presenter == null)
            {
                return;
            }
            if (presenter.Model == null)
            {
                return;
            }
            if (list.SelectedIndices.Count <= 0)
            {
                presenter.Model.SelectedDn = string.Empty;
                return;
            }
            int selIndex = list.SelectedIndices[0];
            ListViewItem lvi = list.Items[selIndex];
            DnItemData di = lvi.Tag as DnItemData;
            if (di == null)
            {
                presenter.Model.SelectedDn = string.Empty;
                return;
            }
            presenter.Model.SelectedDn = di.Dn;
        }

        #region [column width adjusters]
        private void list_Resize(object sender, EventArgs e)
        {
            if (isDisabledColWithManipulations)
            {
                return;
            }
            // The ratio is taken from the old widths before listWidth is updated. 400 / 150 gives
            // 2.667, so a list widened to 600 gets a name column of (int)(600 / 2.667) = 225. Only
            // the name column is set here.
            double ratioNamePart = (listWidth * 1.0) / nameColWidth;
            listWidth = list.ClientRectangle.Width;
            nameColWidth = (int)(listWidth / ratioNamePart);
            nameColHeader.Width = nameColWidth;
        }
        /// <summary>
        /// Keeps the two columns summing to listWidth when the user drags a divider, and pulls back
        /// a column that grows to the whole list width or more.
        /// </summary>
        private void list_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            if (isDisabledColWithManipulations)
            {
                return;
            }
            if (listWidth <= 0) // not initialized yet
            {
                return;
            }
            // Name column resized: a width at or beyond the whole list reverts to nameColWidth.
            // Otherwise the width is accepted and the parent column takes the rest; for example,
            // 200 of 400 leaves 200.
            if (nameColHeader.Index == e.ColumnIndex)
            {
                // restore col automatic watermark
                if (nameColHeader.Width >= listWidth)
                {
                    // Returns when the column is already at the stored width, so no width is set.
                    if (nameColHeader.Width == nameColWidth)
                    {
                        return;
                    }
                    nameColHeader.Width = nameColWidth;
                    return;
                }
                //user has resized the column
                nameColWidth = nameColHeader.Width;
                int parentColWidth = listWidth - nameColWidth;
                if (parentColHeader.Width == parentColWidth)
                {
                    return;
                }
                parentColHeader.Width = parentColWidth;
            }
            else
            {
                //user has resized the second column
                if (parentColHeader.Width >= listWidth)
                {
                    // A parent column resized to the list width or more is pulled back to
                    // listWidth minus nameColWidth.
                    int parentColWidth = listWidth - nameColWidth;
                    // restore col automatic watermark
                    if (parentColHeader.Width == parentColWidth)
                    {
                        return;
                    }
                    parentColHeader.Width = parentColWidth;
                    return;
                }
                // Otherwise the name column takes the remainder. A 300-pixel parent column in a
                // 400-pixel list leaves 100 for the name column.
                nameColWidth = listWidth - parentColHeader.Width;
                if (nameColHeader.Width != nameColWidth)
                {
                    nameColHeader.Width = nameColWidth;
                }
            }
        }
        #endregion

        /// <summary>
        /// Clicking a column toggles between its ascending and descending modes. Coming from the
        /// other column always starts ascending: after ParentDesc, a click on the name column gives
        /// NameAsc.
        /// </summary>
        private void list_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (e.Column == nameColHeader.DisplayIndex)
            {
                sorter.SortMode = sorter.SortMode == SortMode.NameAsc ?
                    SortMode.NameDesc : SortMode.NameAsc;
            }
            else
            {
                sorter.SortMode = sorter.SortMode == SortMode.ParentAsc ?
                    SortMode.ParentDesc : SortMode.ParentAsc;
            }
            // The wait cursor is held only while the sort marks are updated and the list is
            // re-sorted, then the previous cursor is restored.
            Cursor swapped = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            TuneColSortHeaders();
            list.Sort();
            this.Cursor = swapped;
        }

        /// <summary>
        /// Clears the marks on both columns, then marks only the sorted column with the sorter's
        /// direction. A mode outside the four named ones leaves both columns unmarked.
        /// </summary>
        private void TuneColSortHeaders()
        {
            list.SetSortIcon(nameColHeader.Index, SortOrder.None);
            list.SetSortIcon(parentColHeader.Index, SortOrder.None);

            if (SortMode.NameAsc == sorter.SortMode)
            {
                list.SetSortIcon(nameColHeader.Index, SortOrder.Ascending);
                return;
            }
            if (SortMode.NameDesc == sorter.SortMode)
            {
                list.SetSortIcon(nameColHeader.Index, SortOrder.Descending);
                return;
            }
            if (SortMode.ParentAsc == sorter.SortMode)
            {
                list.SetSortIcon(parentColHeader.Index, SortOrder.Ascending);
                return;
            }
            if (SortMode.ParentDesc == sorter.SortMode)
            {
                list.SetSortIcon(parentColHeader.Index, SortOrder.Descending);
                return;
            }
        }

        /// <summary>
        /// Only a bare Enter starts a search. Enter combined with Shift, Ctrl or Alt is ignored.
        /// </summary>
        private void searchTbox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter)
            {
                return;
            }
            if (e.Modifiers != Keys.None)
            {
                return;
            }
            StartSearch();
            e.Handled = true;
        }

        /// <summary>
        /// While the search box has focus, the parent form has no AcceptButton, so Enter reaches
        /// searchTbox_KeyUp and searches instead of pressing OK. searchTbox_Leave restores OkButton
        /// as the AcceptButton.
        /// </summary>
        private void searchTbox_Enter(object sender, EventArgs e)
        {
            if (! searchTbox.Enabled)
            {
                return;
            }
            if (ParentForm == null)
            {
                return;
            }
            ParentForm.AcceptButton = null;
        }

        private void searchTbox_Leave(object sender, EventArgs e)
        {
            if (ParentForm == null)
            {
                return;
            }
            ParentForm.AcceptButton = OkButton;
        }

        #endregion

        #region dialog specific data movement methods

        /// <summary>
        /// Set the start DN
        /// </summary>
        /// <param name="dialogData">dialog data</param>
        public void SetData(DialogData dialogData)
        {
            // Stores the result of GetCopy rather than the passed object. objectTypesButton_Click
            // later writes SelectedObjectTypes into this stored instance.
            controlData = dialogData.GetCopy();
            configuration = WebInterfaceConfigurationManager.Instance
                .GetConfiguration(controlData.ConfigType);
            // Without a configuration for the type, the image lists keep what the designer loaded,
            // and no business-unit icon is added.
            if (configuration != null)
            {
                configuration.ObjectTypeImageList.CopyTo(list.SmallImageList);
                configuration.ObjectTypeImageList.CopyTo(lookInCombo.ImageList);
                //add the business unit icon to the combo images
                lookInCombo.ImageList.AddIcon(configuration.ConfigurationType, 
                    "adm-BusinessUnit", ObjectTypeImageListExtensions.comboSuffix, "businessunits.small.png");
            }
            promptLabel.Text = controlData.DialogPromptText;
        }
        /// <summary>
        /// Get the found DN
        /// </summary>
        /// <returns>DN</returns>
        public string GetData()
        {
            // Returns the empty string until Load has created the presenter. After that it returns
            // the DN last written by list_SelectedIndexChanged.
            string dn = string.Empty;
            if (presenter == null)
            {
                return dn;
            }
            if (presenter.Model == null)
            {
                return dn;
            }
            dn = presenter.Model.SelectedDn;
            return dn;
        }
        #endregion

        #region ObjectTypesDialog

        /// <summary>
        /// The dialog edits a copy seeded with the model's current types. Only on OK are the new
        /// types stored in both controlData and the model, and the search rerun.
        /// </summary>
        private void objectTypesButton_Click(object sender, EventArgs e)
        {
            if (! objectTypesButton.Enabled)
            {
                return;
            }
            using (SelectObjectTypesDialog dlg = new SelectObjectTypesDialog())
            {
                //Copy dialog data
                DialogData dlgData = controlData.GetCopy();
                dlgData.SelectedObjectTypes = presenter.Model.SearchObjectTypes;
                dlg.SetData(dlgData);
                DialogResult dlgRes = dlg.ShowDialog(this);
                if (dlgRes != DialogResult.OK)
                {
                    return;
                }
                string[] objTypes = dlg.GetData();
                controlData.SelectedObjectTypes = objTypes;
                presenter.Model.SearchObjectTypes = controlData.SelectedObjectTypes;

                StartSearch();
            }
        }

        #endregion

        private void showContainerCheck_CheckedChanged(object sender, EventArgs e)
        {
            //design placeholder event handler
        }

        /// <summary>
        /// Activating a row presses OK. The button's DialogResult is OK, which sets the result of a
        /// modal parent form.
        /// </summary>
        private void list_ItemActivate(object sender, EventArgs e)
        {
            OkButton.PerformClick();
        }

        /// <summary>
        /// Widens the drop-down to the widest item text plus the image width, and plus the vertical
        /// scroll bar width when there are more items than MaxDropDownItems. It never narrows below
        /// the current DropDownWidth. For example, 180-pixel text with 16-pixel images and a
        /// 17-pixel scroll bar gives 213.
        /// </summary>
        private void lookInCombo_DropDown(object sender, EventArgs e)
        {
            ComboBox senderComboBox = (ComboBox)sender;
            Font font = senderComboBox.Font;
            int width = senderComboBox.DropDownWidth;
            int scrollWidth = 0;
            if (senderComboBox.Items.Count > senderComboBox.MaxDropDownItems)
            {
                scrollWidth += SystemInformation.VerticalScrollBarWidth;
            }
            if (sender is ImageComboBox)
            {
                ImageComboBox iBox = sender as ImageComboBox;
                if (iBox.ImageList != null)
                {
                    scrollWidth += iBox.ImageList.ImageSize.Width;
                }
            }
            using (System.Drawing.Graphics g = senderComboBox.CreateGraphics())
            {
                foreach (object comboItem in senderComboBox.Items)
                {
                    string s = comboItem.ToString();
                    int newWidth = (int)(g.MeasureString(s, font).Width) + scrollWidth;
                    if (width < newWidth)
                    {
                        width = newWidth;
                    }
                }
            }
            senderComboBox.DropDownWidth = width;
        }
    }
}
