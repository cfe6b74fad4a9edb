using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Web.UI;

using ADsPathCommon = Daldalio.Adaxes.Adsi.AdsPath;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.UserControls;
using Daldalio.Adaxes.Web.Utils;

using Resources;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// A two-mode container picker: a browsable tree, and a search list that is a
	/// SelectDirectoryObjectControl. Both views raise the same ContainerSelected and Cancelled
	/// events and share SelectedContainerPath.
	/// </summary>
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/SelectDirectoryContainerControl.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.SelectDirectoryContainerControl")]
	public class SelectDirectoryContainerControl
		: ScriptControlBase, INamingContainer, IPostBackEventHandler, ISelectDirectoryContainerControl, IControl
	{
		private const string defaultCssClass = "selectContainerCtrl";

		private const string headerPanelCssClass = "selectContainerCtrl-headerPnl";

		private const string titleLabelCssClass = "selectContainerCtrl-titleLbl";

		private const string switchButtonsPanelCssClass = "selectContainerCtrl-switchBtnPnl";

		private const string treeViewSwitchButtonCssClass = "selectContainerCtrl-tViewSwitchBtn";

		private const string treeViewSwitchButtonCheckedCssClass =
			"selectContainerCtrl-tViewSwitchBtn-checked";

		private const string treeViewSwitchButtonUncheckedCssClass =
			"selectContainerCtrl-tViewSwitchBtn-unchecked";

		private const string listViewSwitchButtonCssClass = "selectContainerCtrl-lViewSwitchBtn";

		private const string listViewSwitchButtonCheckedCssClass =
			"selectContainerCtrl-lViewSwitchBtn-checked";

		private const string listViewSwitchButtonUncheckedCssClass =
			"selectContainerCtrl-lViewSwitchBtn-unchecked";

		private const string treeViewPanelCssClass = "selectContainerCtrl-tViewPnl";

		private const string treeViewCssClass = "selectContainerCtrl-tView";

		private const string treeViewButtonsPanelCssClass = "selectContainerCtrl-tViewBtnPnl";

		private const string treeViewSelectButtonCssClass = "selectContainerCtrl-tViewSBtn";

		private const string treeViewCancelButtonCssClass = "selectContainerCtrl-tViewCBtn";

		private const string selectObjectControlPanelCssClass = "selectContainerCtrl-sObjCtrlPnl";

		private const string selectObjectControlCssClass = "selectContainerCtrl-sObjCtrl";

		private const string showContainersCheckBoxCssClass = "selectContainerCtrl-showContainersCBox";

		private const string showContainersStateChangedEventName = "ShowContainersStateChanged";

		private Label titleLabel;

		private ToogleButton treeViewSwitchButton;

		private ToogleButton listViewSwitchButton;

		private Panel treeViewPanel;

		private BrowseDirectoryTreeView treeView;

		private Button treeViewSelectButton;

		private Button treeViewCancelButton;

		private Panel selectObjectControlPanel;

		private SelectDirectoryObjectControl selectObjectControl;

		private CheckBox showContainersCheckBox;

		private bool preRenderComplete;

		private bool modeExplicitlySet;


		#region constructors

		public SelectDirectoryContainerControl()
		{
		}

		#endregion


		#region events

		/// <summary>
		/// Occurs when container is selected.
		/// </summary>
		public event System.EventHandler ContainerSelected
		{
			// Handlers are kept in the Events list under a static key, so each event costs storage
			// only when a handler is attached.
			add { Events.AddHandler(containerSelectedKey, value); }
			remove { Events.RemoveHandler(containerSelectedKey, value); }
		}

		/// <summary>
		/// Occurs when selection is cancelled.
		/// </summary>
		public event System.EventHandler Cancelled
		{
			add { Events.AddHandler(cancelledKey, value); }
			remove { Events.RemoveHandler(cancelledKey, value); }
		}

		#endregion


		#region public properties

		/// <summary>
		/// <para>Indicates whether to automatically run search after switching to the list view mode.</para>
		/// <para>Note, that <b>AutoStartSearch</b> property can be changed
		/// before server control render stage only.</para>
		/// </summary>
		[DefaultValue(true)]
		[ClientProperty]
		[ClientPropertyName("autoStartSearch")]
		public bool AutoStartSearch
		{
			get { return ViewStateAccessor.GetValue("AutoStartSearch", true); }
			set
			{
				if (value == AutoStartSearch)
				{
					return;
				}

				// After PreRender the client script descriptor has already been built from this
				// value, so a change could no longer reach the page. Setting the current value
				// again is still allowed.
				if (preRenderComplete)
				{
					throw new InvalidOperationException();
				}

				ViewStateAccessor.SetValue("AutoStartSearch", value);
			}
		}

		/// <summary>
		/// Gets or sets paths of additional search root nodes.
		/// </summary>
		/// <value>Array of path that specify additional search(root) nodes.
		/// The path are AdsPaths.</value>
		/// <remarks>
		/// Note: if this property is set, domains are not displayed in the tree.
		/// </remarks>
		public string[] TreeViewCustomSearchRootPaths
		{
			get { return TreeView.CustomRootNodesExtraInfo; }
			set
			{
				// A null value restores domain display. A non-null array, even an empty one, hides
				// domains and shows only the given roots.
				if (value == null)
				{
					TreeView.CustomRootNodesExtraInfo = null;
					TreeView.DisplayDomains = true;
				}
				else
				{
					TreeView.DisplayDomains = false;
					TreeView.CustomRootNodesExtraInfo = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets paths of additional search root nodes.
		/// </summary>
		/// <value>Array of path that specify additional search(root) nodes.
		/// The path are AdsPaths.</value>
		public string[] ListViewCustomSearchRootPaths
		{
			get { return SelectObjectControl.AllowedSearchRootNodePaths; }
			set
			{
				// Null allows search in all domains again. Any array limits search to the given
				// roots.
				if (value == null)
				{
					SelectObjectControl.AllowedSearchRootNodePaths = null;
					SelectObjectControl.AllowSearchInAllDomains = true;
				}
				else
				{
					SelectObjectControl.AllowSearchInAllDomains = false;
					SelectObjectControl.AllowedSearchRootNodePaths = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets whether a custom search root can be selected
		/// as a normal node.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if the specific custom search root
		/// can be selected as a normal node,
		/// <see langword="false"/> otherwise.
		/// </value>
		public bool CanCustomSearchRootBeSelected
		{
			get { return ViewStateAccessor.GetValue("CanCustomSearchRootBeSelected", false); }
			set { ViewStateAccessor.SetValue("CanCustomSearchRootBeSelected", value); }
		}

		/// <summary>
		/// <para>Specifies which of the selectors is currently visible.</para>
		/// <para>Note, that <b>Mode</b> property can be changed
		/// before server control render stage only.</para>
		/// </summary>
		public SelectDirectoryContainerMode Mode
		{
			get
			{
				EnsureChildControls();

				// Mode is derived only from the tree switch button, so the two switch buttons must
				// never be checked together. Every branch below sets them as an exclusive pair.
				if (treeViewSwitchButton.Checked)
				{
					return SelectDirectoryContainerMode.TreeView;
				}
				else
				{
					return SelectDirectoryContainerMode.ListView;
				}
			}
			set
			{
				EnsureChildControls();

				// The PreRender guard is checked only when the mode actually changes. Re-assigning
				// the current mode after PreRender is allowed.
				if (Mode != value)
				{
					if (preRenderComplete)
					{
						throw new InvalidOperationException();
					}
					switch (value)
					{
						case SelectDirectoryContainerMode.TreeView:
							treeViewSwitchButton.Checked = true;
							listViewSwitchButton.Checked = false;
							break;
						case SelectDirectoryContainerMode.ListView:
							treeViewSwitchButton.Checked = false;
							listViewSwitchButton.Checked = true;
							break;
						default:
							throw new ArgumentOutOfRangeException("value");
					}
				}

				// This flag is set even when the value equals the current mode. Any explicit
				// assignment therefore stops a later PersistModeKey change from overriding the
				// caller's choice with the stored mode.
				modeExplicitlySet = true;
			}
		}

		/// <summary>
		/// Gets or sets custom search(LDAP) filter that is used for building
		/// filter for building containers tree view.
		/// </summary>
		public string CustomSearchFilter
		{
			get { return ViewStateAccessor.GetValue("CustomSearchFilter", string.Empty); }
			set
			{
				if (value != CustomSearchFilter)
				{
					ViewStateAccessor.SetValue("CustomSearchFilter", value);
					// The tree filter is rebuilt only on a real change. The list filter is built
					// anew on each search by SObjCtrl_SearchFilterBuild.
					BuildTreeViewFilter();
				}
			}
		}

		/// <summary>
		/// Gets or sets the root object AdsPath for searching.
		/// </summary>
		public string SearchBaseObjectPath
		{
			get { return SelectObjectControl.SearchBaseObjectPath; }
			set
			{
				// The setter also selects the matching tree node, but the getter reads only the
				// list control. The two can therefore differ if the tree selection changes later.
				TreeView.SelectedNodeExtraInfo = value;
				SelectObjectControl.SearchBaseObjectPath = value;
			}
		}

		/// <summary>
		/// <para>AdsPath of the selected container.</para>
		/// </summary>
		public string SelectedContainerPath
		{
			get { return ViewStateAccessor.GetValue("SelectedContainerPath", string.Empty); }
			set
			{
				// Child controls are updated only when the path changes. Re-assigning the same
				// path does not reset a selection the user made in either view.
				if (value != SelectedContainerPath)
				{
					ViewStateAccessor.SetValue("SelectedContainerPath", value);
					ApplySelectContainerPathToControls();
				}
			}
		}

		/// <summary>
		/// <para>Confirmation that is displayed when selecting a container.</para>
		/// </summary>
		/// <remarks>
		/// <para><b>Applicable to <see cref="SelectDirectoryContainerControl"/></b></para>
		/// <para>Setting this value to <see langword="null"/> or an empty string means
		/// that the confirmation is not used.</para>
		/// </remarks>
		public string SelectContainerConfirmation
		{
			get { return TreeViewSelectButton.Confirmation; }
			set
			{
				TreeViewSelectButton.Confirmation = value;
				SelectObjectControl.SelectObjectConfirmation = value;
			}
		}

		/// <summary>
		/// <para>Gets or sets text for the select container button.</para>
		/// <para>A button can be in tree mode or list mode, in both cases the text is the same.</para>
		/// </summary>
		public string SelectObjectButtonText
		{
			get { return TreeViewSelectButton.Text; }
			set
			{
				TreeViewSelectButton.Text = value;
				SelectObjectControl.SelectObjectButtonText = value;
			}
		}

		/// <summary>
		/// <para>A title for the container selection dialog.</para>
		/// </summary>
		public string Title
		{
			get
			{
				EnsureChildControls();
				return titleLabel.Text;
			}
			set
			{
				EnsureChildControls();
				titleLabel.Text = value;
			}
		}

		/// <summary>
		/// <para>Indicates whether to search for organizational units only (containers are not taken into consideration).</para>
		/// <para>This value must be set before executing PreRender method of the <see cref="SelectDirectoryContainerControl"/>.</para>
		/// </summary>
		public bool ShowOUOnly
		{
			get { return ViewStateAccessor.GetValue("ShowOUOnly", false); }
			set
			{
				if (value != ShowOUOnly)
				{
					ViewStateAccessor.SetValue("ShowOUOnly", value);
					BuildTreeViewFilter();

					// In OU-only mode the checkbox is hidden and unchecked. An unchecked box
					// forces OU-only in the list search too, so both views agree.
					if (ShowOUOnly)
					{
						ShowContainersCheckBox.Visible = false;
						ShowContainersCheckBox.Checked = false;
					}
					else
					{
						ShowContainersCheckBox.Visible = true;
					}
				}
			}
		}

		#endregion


		#region IPostBackEventHandler implementation

		/// <summary>
		/// Processes clientside events.
		/// </summary>
		public void RaisePostBackEvent(string eventArgument)
		{
			// The event name is compared case-insensitively. Any other argument is ignored. The
			// list control is reinitialised because the checkbox changes which object types its
			// search returns.
			if (StringComparer.OrdinalIgnoreCase.Equals(eventArgument, showContainersStateChangedEventName))
			{
				SelectObjectControl.ReInit();
			}
		}

		#endregion


		#region protected methods

		#region overriden methods

		protected override void CreateChildControls()
		{
			// Before anything else is initialized as container mode default value could be loaded from the permanent storage.
			// This could affect initialization of this control and its children.
			SelectDirectoryContainerMode initialContainerMode = LoadDefaultMode();

			// Header panel
			Panel headerPanel = new Panel();
			Controls.Add(headerPanel);
			headerPanel.CssClass = headerPanelCssClass + " clear";
			titleLabel = new Label();
			headerPanel.Controls.Add(titleLabel);
			titleLabel.CssClass = titleLabelCssClass;
			Panel switchButtonsPanel = new Panel();
			headerPanel.Controls.Add(switchButtonsPanel);
			switchButtonsPanel.CssClass = switchButtonsPanelCssClass;

			// Switch buttons
			treeViewSwitchButton = new ToogleButton();
			treeViewSwitchButton.ID = "TViewSwBtn";
			switchButtonsPanel.Controls.Add(treeViewSwitchButton);
			treeViewSwitchButton.CssClass = treeViewSwitchButtonCssClass;
			treeViewSwitchButton.CheckedCssClass = treeViewSwitchButtonCheckedCssClass;
			treeViewSwitchButton.UncheckedCssClass = treeViewSwitchButtonUncheckedCssClass;
			treeViewSwitchButton.Checked = (initialContainerMode == SelectDirectoryContainerMode.TreeView);
			treeViewSwitchButton.ToolTip = Strings.TreeView;
			listViewSwitchButton = new ToogleButton();
			listViewSwitchButton.ID = "LViewSwBtn";
			switchButtonsPanel.Controls.Add(listViewSwitchButton);
			listViewSwitchButton.CssClass = listViewSwitchButtonCssClass;
			listViewSwitchButton.CheckedCssClass = listViewSwitchButtonCheckedCssClass;
			listViewSwitchButton.UncheckedCssClass = listViewSwitchButtonUncheckedCssClass;
			ToogleButtonExclusiveBehaviorComponent ebComp = new ToogleButtonExclusiveBehaviorComponent();
			listViewSwitchButton.Checked = (initialContainerMode == SelectDirectoryContainerMode.ListView);
			listViewSwitchButton.ToolTip = Strings.ListView;
			ebComp.ID = "EBComp";
			switchButtonsPanel.Controls.Add(ebComp);
			ebComp.ToogleButtons.Add(treeViewSwitchButton);
			ebComp.ToogleButtons.Add(listViewSwitchButton);

			// Containers tree view
			treeViewPanel = new Panel();
			Controls.Add(treeViewPanel);
			treeViewPanel.CssClass = treeViewPanelCssClass;
			treeView = new BrowseDirectoryTreeView();
			treeView.ID = "TV";
			treeViewPanel.Controls.Add(treeView);
			treeView.CssClass = treeViewCssClass;
			treeView.AutoPostBackOnItemSelect = false;
			treeView.EmptyContentText = Strings.YouNotAllowedBrowseAD;
			treeView.DisplayDomains = true;
			treeView.DisplayDomainsSettings.DisplayUnderActiveDirectoryNode = true;
			treeView.DisplayDomainsSettings.DisplayOnlyBindableDomains = true;
			treeView.DisplayBusinessUnitsNode = false;
			BuildTreeViewFilter();

			// Tree buttons
			Panel treeViewButtonsPanel = new Panel();
			treeViewPanel.Controls.Add(treeViewButtonsPanel);
			treeViewButtonsPanel.CssClass = treeViewButtonsPanelCssClass;
			treeViewSelectButton = new Button();
			treeViewSelectButton.ID = "TViewSBtn";
			treeViewButtonsPanel.Controls.Add(treeViewSelectButton);
			treeViewSelectButton.CssClass = treeViewSelectButtonCssClass + " button defaultButton";
			treeViewCancelButton = new Button();
			treeViewCancelButton.ID = "TViewCBtn";
			treeViewButtonsPanel.Controls.Add(treeViewCancelButton);
			treeViewCancelButton.CssClass = "button " + treeViewCancelButtonCssClass;
			treeViewCancelButton.Text = Strings.Cancel;
			FormSubmitComponent formSubmitComponent = new FormSubmitComponent();
			formSubmitComponent.ID = "FSComp";
			treeViewButtonsPanel.Controls.Add(formSubmitComponent);
			formSubmitComponent.SubmitButton = treeViewSelectButton;
			formSubmitComponent.CancelButton = treeViewCancelButton;

			// Select object control panel (list view)
			selectObjectControlPanel = new Panel();
			Controls.Add(selectObjectControlPanel);
			selectObjectControlPanel.CssClass = selectObjectControlPanelCssClass;
			// The list panel starts hidden. PreRender sets the final visibility of both panels
			// from Mode.
			selectObjectControlPanel.ClientVisible = false;
			selectObjectControl = new SelectDirectoryObjectControl();
			selectObjectControl.ID = "SOCtrl";
			selectObjectControlPanel.Controls.Add(selectObjectControl);
			selectObjectControl.CssClass = selectObjectControlCssClass;
			selectObjectControl.DisplayOnlyBindableDomains = true;
			selectObjectControl.AllowMultipleSelection = false;
			selectObjectControl.Title = string.Empty;
			selectObjectControl.AutoStartSearch = false;

			// Show containers control within select object control
			showContainersCheckBox = new CheckBox();
			showContainersCheckBox.ID = "SCContainrsCBox";
			selectObjectControlPanel.Controls.Add(showContainersCheckBox);
			showContainersCheckBox.CssClass = showContainersCheckBoxCssClass;
			showContainersCheckBox.Text = Strings.ShowContainers;
		}

		protected override void OnInit(System.EventArgs e)
		{
			base.OnInit(e);

			EnsureChildControls();

			ScriptManager scriptManager = ScriptManager.GetCurrent(Page);

			if (scriptManager != null)
			{
				// This must be set because select object control can cause full postback
				scriptManager.RegisterAsyncPostBackControl(this);
			}

			treeViewSelectButton.Click += TViewSelectBtn_Click;
			treeViewCancelButton.Click += TViewCancelBtn_Click;

			selectObjectControl.SearchFilterBuild += SObjCtrl_SearchFilterBuild;
			selectObjectControl.ObjectsSelected += SObjCtrl_ObjectsSelected;
			selectObjectControl.Cancelled += SObjCtrl_Cancelled;
		}

		protected override void OnPreRender(System.EventArgs e)
		{
			base.OnPreRender(e);

			// The directory root node must never post back as a selection. Custom roots are added
			// below only when they are not selectable, matching the list-view exclusion.
			TreeView.CannotInitiatePostBackNodesExtraInfo.Add(DirectoryObjectSearcher.RootAdsPath.ToString());

			if (!CanCustomSearchRootBeSelected)
			{
				string[] rootPaths = TreeViewCustomSearchRootPaths;

				if (rootPaths != null)
				{
					foreach (string rootPath in rootPaths)
					{
						TreeView.CannotInitiatePostBackNodesExtraInfo.Add(rootPath);
					}
				}
			}

			switch (Mode)
			{
				case SelectDirectoryContainerMode.TreeView:
					DisplayTreeView();
					break;
				case SelectDirectoryContainerMode.ListView:
					DisplayListView();
					break;
				default:
					throw new InvalidOperationException();
			}

			// This flag is set last, so the Mode switch above can still run. From here on, Mode
			// and AutoStartSearch refuse changes.
			preRenderComplete = true;
		}

		#endregion overriden methods

		#region cliend defined overrides

		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
			{
				throw new ArgumentNullException("descriptor");
			}

			base.BuildScriptDescriptor(descriptor);

			// callback request handlers
			descriptor.AddProperty("callbackRequestHandlerKey", "SelectDirectoryContainerControlRequestHandler");


			// The client script raises this postback when the checkbox changes. RaisePostBackEvent
			// matches it by the same constant.
			descriptor.AddProperty("showContainersStateChangedEventReference",
				Page.ClientScript.GetPostBackEventReference(this, showContainersStateChangedEventName));
		}

		protected override void BuildCssClass(System.Text.StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);

			// Default CSS class first
			HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
		}

		#endregion cliend defined overrides

		#endregion


		#region private members

		#region private properties

		[ClientPropertyName("autoPostBackOnContainerSelected")]
		[ClientProperty]
		[DefaultValue(false)]
		public bool AutoPostBackOnContainerSelected
		{
			get { return SelectObjectControl.AutoPostBackOnObjectsSelected; }
			set { SelectObjectControl.AutoPostBackOnObjectsSelected = value; }
		}

		[ClientProperty]
		[ClientPropertyName("autoPostBackOnCancelled")]
		[DefaultValue(false)]
		public bool AutoPostBackOnCancelled
		{
			get { return SelectObjectControl.AutoPostBackOnCancelled; }
			set { SelectObjectControl.AutoPostBackOnCancelled = value; }
		}

		/// <summary>
		/// Gets or sets key under which view mode should be persisted.
		/// </summary>
		/// <remarks>
		/// If set <b>persistModeKey</b> value is used to restore initial view mode from the permanent storage.
		/// </remarks>
		[ClientPropertyName("persistModeKey")]
		[ClientProperty]
		[DefaultValue("")]
		public string PersistModeKey
		{
			get { return ViewStateAccessor.GetValue("PersistModeKey", string.Empty); }
			set
			{
				if (PersistModeKey != value)
				{
					ViewStateAccessor.SetValue("PersistModeKey", value);

					// The stored mode is applied only while no caller has assigned Mode. Like any
					// Mode assignment, it throws after PreRender if the stored mode differs from
					// the current one.
					if (!modeExplicitlySet)
					{
						Mode = LoadDefaultMode();
					}
				}
			}
		}

		public HorizontalPosition BrowseSearchRootRollupButtonDirection
		{
			get { return SelectObjectControl.BrowseSearchRootRollupButtonDirection; }
			set { SelectObjectControl.BrowseSearchRootRollupButtonDirection = value; }
		}

		private BrowseDirectoryTreeView TreeView
		{
			get
			{
				EnsureChildControls();

				return treeView;
			}
		}

		private Button TreeViewSelectButton
		{
			get
			{
				EnsureChildControls();

				return treeViewSelectButton;
			}
		}

		private SelectDirectoryObjectControl SelectObjectControl
		{
			get
			{
				EnsureChildControls();

				return selectObjectControl;
			}
		}


		private CheckBox ShowContainersCheckBox
		{
			get
			{
				EnsureChildControls();

				return showContainersCheckBox;
			}
		}

		#endregion private properties

		#region events raised

		/// <summary>
		/// Raises the <see cref="SelectDirectoryContainerControl.ContainerSelected"/> event.
		/// </summary>
		/// <param name="args">Event arguments.</param>
		protected virtual void OnContainerSelected(System.EventArgs args)
		{
			System.EventHandler eh = Events[containerSelectedKey] as System.EventHandler;

			if (eh != null)
			{
				eh(this, args);
			}
		}

		/// <summary>
		/// Raises the <see cref="SelectDirectoryContainerControl.Cancelled"/> event.
		/// </summary>
		/// <param name="args">Event arguments.</param>
		protected virtual void OnCancelled(System.EventArgs args)
		{
			System.EventHandler eh = Events[cancelledKey] as System.EventHandler;

			if (eh != null)
			{
				eh(this, args);
			}
		}

		#endregion events raised


		private static readonly object containerSelectedKey = new object();

		private static readonly object cancelledKey = new object();

		/// <summary>
		/// Applies <see cref="SelectedContainerPath"/> value to the tree and list views.
		/// </summary>
		/// <remarks>
		/// You must set <see cref="SelectedContainerPath"/> before calling this method.
		/// </remarks>
		private void ApplySelectContainerPathToControls()
		{
			// An empty path clears the tree selection and the list selection alike. A non-empty
			// path becomes the single selected object in the list.
			TreeView.SelectedNodeExtraInfo = SelectedContainerPath;

			if (!string.IsNullOrEmpty(SelectedContainerPath))
			{
				SelectObjectControl.ObjectSelection.SetSelectedObjects(
					new string[] { SelectedContainerPath }, new string[0]);
			}
			else
			{
				SelectObjectControl.ObjectSelection.Clear();
			}
		}

		private void DisplayTreeView()
		{
			// Explicitly ensure created control tree, because the method is called before Render(),
			// where EnsureChildControls is intrinsically called.
			EnsureChildControls();

			treeViewPanel.ClientVisible = true;
			selectObjectControlPanel.ClientVisible = false;
		}

		private void DisplayListView()
		{
			// Explicitly ensure created control tree, because the method is called before Render(),
			// where EnsureChildControls is intrinsically called.
			EnsureChildControls();

			treeViewPanel.ClientVisible = false;
			selectObjectControlPanel.ClientVisible = true;

			// The inner control is created with AutoStartSearch off. The real value is copied only
			// when the list view is shown, so a hidden list never runs a search on its own.
			selectObjectControl.AutoStartSearch = AutoStartSearch;

		}

		/// <summary>
		/// Excludes paths from search results by the given AdsPaths.
		/// </summary>
		/// <param name="originalFilter">Search filter to modify.</param>
		/// <param name="objectPaths">An array containing AdsPaths.</param>
		/// <returns>Modified filter string.</returns>
		private static string ExcludeObjectsByPath(string originalFilter, string[] objectPaths)
		{
			List<string> excludedFilters = new List<string>();
			string filter;
			ADsPathCommon path;

			foreach (string objectPath in objectPaths)
			{
				try
				{
					path = new ADsPathCommon(objectPath);

					switch (path.PathType)
					{
						case AdsPathType.Guid:
							filter = FilterBuilder.Create(path.Guid);
							break;
						case AdsPathType.Sid:
							filter = FilterBuilder.Create(path.Sid);
							break;
						case AdsPathType.DN:
							filter = FilterBuilder.Create("distinguishedName", path.DN);
							break;
						default:
							// This continue skips the Add below, so unsupported path types
							// contribute no exclusion.
							continue;
					}

					excludedFilters.Add(filter);
				}
				catch (FormatException)
				{
					// The AdsPath is wrong, can't use it.
				}
			}

			if (excludedFilters.Count == 0)
			{
				// There were no valid AdsPaths to filter,
				// so return the original filter.
				return originalFilter;
			}

			StringBuilder resultFilterBuilder = new StringBuilder();

			resultFilterBuilder.Append("(&");
			resultFilterBuilder.Append(originalFilter);
			resultFilterBuilder.Append("(!");

			if (excludedFilters.Count == 1)
			{
				resultFilterBuilder.Append(excludedFilters[0]);
			}
			else
			{
				resultFilterBuilder.Append("(|");
				foreach (string excludedFilter in excludedFilters)
				{
					resultFilterBuilder.Append(excludedFilter);
				}
				resultFilterBuilder.Append(")");
			}

			resultFilterBuilder.Append(")");
			resultFilterBuilder.Append(")");

			return resultFilterBuilder.ToString();
		}

		private SelectDirectoryContainerMode LoadDefaultMode()
		{
			SelectDirectoryContainerControlModePersister persister =
				new SelectDirectoryContainerControlModePersister(HttpContextImpl.GetCurrent(Context));

			SelectDirectoryContainerMode? value = persister.LoadMode(PersistModeKey);

			// No stored value for the key means Tree mode.
			return (value.HasValue ? value.Value : SelectDirectoryContainerMode.TreeView);
		}

		private void BuildTreeViewFilter()
		{
			TreeView.FetchChildNodesFilter = BuildSearchFilter(false);
		}

		/// <summary>
		/// Example: with ShowOUOnly off and CustomSearchFilter "(x=1)", the result is "(&amp;" +
		/// common-container type filter + "(x=1)" + ")". An empty custom filter leaves only the
		/// type filter inside the AND.
		/// </summary>
		private string BuildSearchFilter(bool forseShowOUOnly)
		{
			StringBuilder resultFilterBuilder = new StringBuilder();

			resultFilterBuilder.Append("(&");

			// forseShowOUOnly narrows the result to organizational units even when ShowOUOnly is
			// off. The list view passes it when "show containers" is unchecked.
			if (ShowOUOnly || forseShowOUOnly)
			{
				resultFilterBuilder.Append(FilterBuilder.CreateObjectTypesFilter(
					new string[] { "organizationalUnit" }));
			}
			else
			{
				resultFilterBuilder.Append(FilterBuilder.CreateObjectTypesFilter(
					GlobalConstants.CommonContainerObjectTypes));
			}

			if (!string.IsNullOrEmpty(CustomSearchFilter))
			{
				resultFilterBuilder.Append(CustomSearchFilter);
			}

			resultFilterBuilder.Append(")");

			return resultFilterBuilder.ToString();
		}

		#endregion private members

		#region event handlers

		private void TViewSelectBtn_Click(object sender, EventArgs eventArgs)
		{
			// A select click with no tree node chosen raises no event and keeps the previous
			// SelectedContainerPath.
			if (string.IsNullOrEmpty(TreeView.SelectedNodeExtraInfo))
			{
				// Nothing is selected, return.
				return;
			}

			SelectedContainerPath = TreeView.SelectedNodeExtraInfo;

			OnContainerSelected(System.EventArgs.Empty);
		}

		private void TViewCancelBtn_Click(object sender, EventArgs eventArgs)
		{
			OnCancelled(System.EventArgs.Empty);
		}


		private void SObjCtrl_SearchFilterBuild(
			object sender,
			SearchFilterBuildEventArgs searchFilterBuildEventArgs)
		{
			// Unchecking "show containers" restricts the list search to organizational units;
			// checking it widens the search to all common container types.
			string resultFilter = BuildSearchFilter(!ShowContainersCheckBox.Checked);

			// Custom search roots are excluded from list results only when they may not be chosen
			// and a search base is set. Otherwise they could be returned as ordinary selectable
			// objects.
			if (!CanCustomSearchRootBeSelected &&
				!string.IsNullOrEmpty(SearchBaseObjectPath))
			{
				// Use custom search root nodes as filter.
				string[] customSearchRoots = ListViewCustomSearchRootPaths;

				if (customSearchRoots != null)
				{
					resultFilter = ExcludeObjectsByPath(
						resultFilter,
						customSearchRoots);
				}
			}

			searchFilterBuildEventArgs.ResultFilter = resultFilter;
		}

		private void SObjCtrl_ObjectsSelected(object sender, System.EventArgs args)
		{
			string[] paths = SelectObjectControl.ObjectSelection.GetSelectedObjectPaths();

			// The list allows no multiple selection. Zero or several paths are ignored, so
			// ContainerSelected fires only for exactly one container.
			if (paths.Length != 1)
			{
				return;
			}

			SelectedContainerPath = paths[0];

			OnContainerSelected(System.EventArgs.Empty);
		}

		private void SObjCtrl_Cancelled(object sender, System.EventArgs eventArgs)
		{
			OnCancelled(System.EventArgs.Empty);
		}

		#endregion event handlers


		#region IControl implementation

		event System.EventHandler IControl.Init
		{
			add { Init += value; }
			remove { Init -= value; }
		}

		event System.EventHandler IControl.Load
		{
			add { Load += value; }
			remove { Load -= value; }
		}

		event System.EventHandler IControl.PreRender
		{
			add { PreRender += value; }
			remove { PreRender -= value; }
		}

		#endregion
	}
}
