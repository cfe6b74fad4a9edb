using System.Collections.Generic;
using System.ComponentModel;
using Daldalio.Adaxes.WinForms.Common.MVP;


namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn {

	/// <summary> Represents model of searcher logic and view controls state. </summary>
	internal class ViewModel : ViewModelBase, IViewModel {
		// Searcher state.
		static readonly PropertyChangedEventArgs stateChangedArgs =
			CreateArgs<IViewModel>(m => m.State);

		/// <summary>
		/// Private and set only through State, so every change passes through Set with
		/// stateChangedArgs.
		/// </summary>
		private SearcherState state;
		/// <summary> Gets or sets searcher state. </summary>
		public SearcherState State {
			get { return state; }
			// Args objects are static and built once per property, so each notification reuses one
			// PropertyChangedEventArgs instead of allocating.
			set { Set<SearcherState>(ref state, value, stateChangedArgs); }
		}

		// Start dn state.		

		/// <summary> Gets or sets selected start DN value. </summary>
		public string StartDNValue {
			get { return startDNValue; }
			// Notifies via lookInOuSelectedChangedArgs, the args built for StartDNValue.
			set { Set<string>(ref startDNValue, value, lookInOuSelectedChangedArgs); }
		}

		#region Fields (lookInOuSelectedChangedArgs)

		/// <summary>
		/// The lambda is checked by the compiler against IViewModel, so renaming StartDNValue there
		/// breaks the build instead of leaving a stale name.
		/// </summary>
		static readonly PropertyChangedEventArgs lookInOuSelectedChangedArgs =
			CreateArgs<IViewModel>(m => m.StartDNValue);
		string startDNValue;

		#endregion

		// StartDN combobox enabled state

		/// <summary> Gets or sets enable/disable state of the StartDNCombobox. </summary>
		public bool StartDNEnabled {
			get { return startDNEnabled; }
			// lookInEnabledChangedArgs is the args instance built for StartDNEnabled.
			set { Set<bool>(ref startDNEnabled, value, lookInEnabledChangedArgs); }
		}

		#region Fields (lookInEnabledChangedArgs)

		static readonly PropertyChangedEventArgs lookInEnabledChangedArgs =
			CreateArgs<IViewModel>(m => m.StartDNEnabled);
		bool startDNEnabled;

		#endregion

		// BrowseButton enabled state

		/// <summary> Gets or sets enable/disable state of the BrowseButton. </summary>
		public bool BrowseEnabled {
			get { return browseEnabled; }
			set { Set<bool>(ref browseEnabled, value, browseEnabledChangedArgs); }
		}

		#region Fields (browseEnabledChangedArgs)

		static readonly PropertyChangedEventArgs browseEnabledChangedArgs =
			CreateArgs<IViewModel>(m => m.BrowseEnabled);
		bool browseEnabled;

		#endregion

		// Search text box: text, enabled state.
		/// <summary> Gets or sets search text value. </summary>
		public string SearchText {
			get { return searchText; }
			// Search text changes are reported through searchTextChangedArgs.
			set { Set<string>(ref searchText, value, searchTextChangedArgs); }
		}

		#region Fields (searchTextChangedArgs)

		static readonly PropertyChangedEventArgs searchTextChangedArgs =
			CreateArgs<IViewModel>(m => m.SearchText);
		private string searchText;

		#endregion

		/// <summary> Gets or sets search text state. </summary>
		public bool SearchTextEnabled {
			get { return searchTextEnabled; }
			// SearchTextEnabled notifies; the search, stop and progress flags that follow are
			// plain auto-properties and raise no change event when set.
			set { Set<bool>(ref searchTextEnabled, value, searchTextEnabledChangedArgs); }
		}

		#region Fields (searchTextEnabledChangedArgs)

		static readonly PropertyChangedEventArgs searchTextEnabledChangedArgs =
			CreateArgs<IViewModel>(m => m.SearchTextEnabled);
		bool searchTextEnabled;
		#endregion

		/// <summary> Gets or sets search button enabled state. </summary>
		public bool SearchButtonEnabled { get; set; }

		/// <summary> Gets or sets search button visible state. </summary>
		public bool SearchButtonVisible { get; set; }

		/// <summary> Gets or sets stop search button enabled state. </summary>
		public bool StopSearchButtonEnabled { get; set; }

		/// <summary> Gets or sets stop search button visible state. </summary>
		public bool StopSearchButtonVisible { get; set; }

		/// <summary> Gets or sets search progress bar visible state. </summary>
		public bool SearchProgressVisible { get; set; }

		/// <summary> Gets or sets search progress bar enabled state. </summary>
		public bool SearchProgressEnabled { get; set; }

		/// <summary> Gets or sets whether object types button is enabled. </summary>
		public bool ObjectTypesButtonEnabled { get; set; }

		/// <summary> Gets or sets object types button visible state. </summary>
		public bool ObjectTypesButtonVisible {
			get { return objectTypesButtonVisible; }
			// Only visibility notifies here; ObjectTypesButtonEnabled is a plain property and
			// raises nothing when assigned.
			set { Set<bool>(ref objectTypesButtonVisible, value, objectTypesButtonVisibleChangedArgs); }
		}

		#region Fields (objectTypesButtonVisibleChangedArgs)

		static readonly PropertyChangedEventArgs objectTypesButtonVisibleChangedArgs =
			CreateArgs<IViewModel>(m => m.ObjectTypesButtonVisible);
		private bool objectTypesButtonVisible;

		#endregion

		/// <summary> Gets or sets show containers check box state. </summary>
		public bool ShowContainersChecked {
			get { return showContainersChecked; }
			// The checked state notifies, while ShowContainersEnabled and ShowContainersVisible
			// below do not.
			set { Set<bool>(ref showContainersChecked, value, showContainersCheckedChangedArgs); }
		}

		#region Fields (showContainersCheckedChangedArgs)

		static readonly PropertyChangedEventArgs showContainersCheckedChangedArgs =
			CreateArgs<IViewModel>(m => m.ShowContainersChecked);
		private bool showContainersChecked;

		#endregion

		/// <summary> Gets or sets show containers check box enabled state. </summary>
		public bool ShowContainersEnabled { get; set; }

		/// <summary> Gets or sets show containers check box visible state. </summary>
		public bool ShowContainersVisible { get; set; }

		/// <summary> Gets or sets ok button enabled state. </summary>
		public bool OkButtonEnabled {
			get { return okButtonEnabled; }
			// OK enablement notifies so listeners can react as soon as it changes.
			set { Set<bool>(ref okButtonEnabled, value, okButtonEnabledChangedArgs); }
		}

		#region Fields (okButtonEnabledChangedArgs)

		static readonly PropertyChangedEventArgs okButtonEnabledChangedArgs =
			CreateArgs<IViewModel>(m => m.OkButtonEnabled);
		private bool okButtonEnabled;

		#endregion

		/// <summary> Gets or sets list of available start DN items. </summary>
		public List<DnItemData> StartDNsList { get; set; }

		/// <summary> Gets or sets selected dn string. </summary>
		public string SelectedDn {
			get { return selectedDn; }
			// SelectedDn notifies; StartDNsList and the object type arrays below are plain
			// properties, so replacing them raises no event.
			set { Set<string>(ref selectedDn, value, selectedDnChangedArgs); }
		}

		#region Fields (selectedDnChangedArgs)

		static readonly PropertyChangedEventArgs selectedDnChangedArgs =
			CreateArgs<IViewModel>(m => m.SelectedDn);
		string selectedDn;

		#endregion

		/// <summary> Gets active object types. Used to filter list items. </summary>
		public string[] SearchObjectTypes { get; set; }

		/// <summary> Gets all default object types. Used for quick populating of view-list. </summary>
		public string[] DefaultObjectTypes { get; set; }

		/// <summary> Gets or sets excluded object types. </summary>
		public string[] ExcludeObjectTypes { get; set; }

		/// <summary> Gets or sets a value indicating whether use dialog searching. </summary>
		public bool UseDialog { get; set; }

		/// <summary> Gets or sets a value indicating whether use business units in search dialog. </summary>
		public bool UseBusinessUnits { get; set; }
	}
}
