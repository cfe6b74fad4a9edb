/*
 * Drives a directory search dialog's view model: it derives enabled, visible and OK flags from the
 * search state, the selected DN and the start DN, and it runs searches through SearcherService.
 * Model property changes are routed to the matching update method. State moves among None,
 * Searching, Stopping and Stopped through TryToStartSearch and TryToStopSearch. Each search builds
 * an LDAP filter from object types and search text, and only the current searcher's completion is
 * acted on; replaced or cancelled searchers are dropped and polled on a pool thread until they
 * finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Threading;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn
{
	internal class Presenter : PresenterBase<ViewModel>
	{
		static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;
		const StringComparison oic = StringComparison.OrdinalIgnoreCase;

		/// <summary>
		/// Property names are captured once so PropertyChanged events can be matched by name,
		/// compared case-insensitively.
		/// </summary>
		readonly string stateScope = ViewModelBase.GetPropertyName<ViewModel>(vm => vm.State);
		readonly string selectedDnScope = ViewModelBase.GetPropertyName<ViewModel>(vm => vm.SelectedDn);
		readonly string startDNValueScope = ViewModelBase.GetPropertyName<ViewModel>(vm => vm.StartDNValue);

		private readonly SynchronizationContext context;
		private IAdmService admService;

		private SearcherService searcher;
		private Action<Exception> errorHandler;

		internal Presenter(ViewModel model, IAdmService admServiceArg, SynchronizationContext context)
			: base(model)
		{
			admService = admServiceArg;
			this.context = context;
			Model.PropertyChanged += UpdateModel;
			// Sets every derived flag once at construction, since no property change has fired
			// yet.
			UpdateModel();
		}

		public void UpdateModel()
		{
			if (Model == null) return;
			UpdateState();
			UpdateOkEnabled();
			UpdateFiltersVisible();
		}

		/// <summary>
		/// Each event triggers at most one update; changes to other properties are ignored.
		/// </summary>
		void UpdateModel(object sender, PropertyChangedEventArgs e)
		{
			string propertyName = e.PropertyName;
			if (stateScope.Equals(propertyName, oic))
			{
				UpdateState();
				return;
			}
			if (startDNValueScope.Equals(propertyName, oic))
			{
				UpdateFiltersVisible();
				return;
			}
			if (selectedDnScope.Equals(propertyName, oic))
			{
				UpdateOkEnabled();
				return;
			}
		}

		/// <summary>
		/// When the start DN is a business unit, both filter controls are hidden. Otherwise exactly
		/// one is shown: the object types button in dialog mode, the show-containers option when
		/// not.
		/// </summary>
		void UpdateFiltersVisible()
		{
			if (Model == null) return;
			UpdateState();
			bool isBU = cmp.Equals("adm-BusinessUnit", Model.StartDNValue);
			if (isBU)
			{
				Model.ObjectTypesButtonVisible = false;
				Model.ShowContainersVisible = false;
			}
			else
			{
				Model.ObjectTypesButtonVisible = Model.UseDialog;
				Model.ShowContainersVisible = !Model.UseDialog;
			}
		}

		void UpdateState()
		{
			if (Model == null) return;
			ViewModel vm = Model;

			// None and Stopping disable all inputs. Stopped, and any unlisted value through the
			// default label, enable them with the search button shown. Searching swaps the search
			// button for the stop button and the progress indicator.
			switch (vm.State)
			{
				case SearcherState.None:
				case SearcherState.Stopping:
					vm.StartDNEnabled = false;
					vm.BrowseEnabled = false;
					vm.SearchTextEnabled = false;
					vm.SearchButtonEnabled = false;
					vm.SearchButtonVisible = true;
					vm.StopSearchButtonEnabled = false;
					vm.StopSearchButtonVisible = false;
					vm.SearchProgressEnabled = false;
					vm.SearchProgressVisible = false;
					vm.ObjectTypesButtonEnabled = false;
					vm.ShowContainersEnabled = false;
					break;
				case SearcherState.Stopped:
				default:
					vm.StartDNEnabled = true;
					vm.BrowseEnabled = true;
					vm.SearchTextEnabled = true;
					vm.SearchButtonEnabled = true;
					vm.SearchButtonVisible = true;
					vm.StopSearchButtonEnabled = false;
					vm.StopSearchButtonVisible = false;
					vm.SearchProgressEnabled = false;
					vm.SearchProgressVisible = false;
					vm.ObjectTypesButtonEnabled = true;
					vm.ShowContainersEnabled = true;
					break;
				case SearcherState.Searching:
					vm.StartDNEnabled = true;
					vm.BrowseEnabled = true;
					vm.SearchTextEnabled = true;
					vm.SearchButtonEnabled = false;
					vm.SearchButtonVisible = false;
					vm.StopSearchButtonEnabled = true;
					vm.StopSearchButtonVisible = true;
					vm.SearchProgressEnabled = true;
					vm.SearchProgressVisible = true;
					vm.ObjectTypesButtonEnabled = true;
					vm.ShowContainersEnabled = true;
					break;
			}
		}

		void UpdateOkEnabled()
		{
			if (Model == null) return;
			ViewModel vm = Model;
			if (String.IsNullOrEmpty(vm.SelectedDn))
			{
				vm.OkButtonEnabled = false;
				return;
			}
			vm.OkButtonEnabled = true;
		}

		/// <summary>
		/// Calling this during a search restarts it with the current filter. Calls made while
		/// Stopping are ignored, and undefined states throw.
		/// </summary>
		internal void TryToStartSearch(Action<List<DnItemData>> progressHandler, Action<Exception> errorHandlerArg)
		{
			if (Model == null) return;
			switch (Model.State)
			{
				case SearcherState.None:
				case SearcherState.Stopped:
					Model.State = SearcherState.Searching;
					StartSearcher(progressHandler, errorHandlerArg);
					break;
				case SearcherState.Searching:
					TryToStopSearch();
					// TryToStopSearch leaves State at Stopped, so it is set back to Searching
					// before the new searcher starts.
					Model.State = SearcherState.Searching;
					StartSearcher(progressHandler, errorHandlerArg);
					break;
				default:
					throw new InvalidOperationException();
				case SearcherState.Stopping:
					break;
			}
		}

		/// <summary>
		/// Stopped is set right after cancellation is requested; nothing here waits for the old
		/// searcher to finish.
		/// </summary>
		internal void TryToStopSearch()
		{
			if (Model == null) return;
			switch (Model.State)
			{
				case SearcherState.None:
				case SearcherState.Stopped:
					Model.State = SearcherState.Stopped;
					break;
				case SearcherState.Searching:
					Model.State = SearcherState.Stopping;
					StopSearcher();
					Model.State = SearcherState.Stopped;
					break;
				default:
					throw new InvalidOperationException();
				case SearcherState.Stopping:
					break;
			}
		}

		private void StartSearcher(Action<List<DnItemData>> progressHandler, Action<Exception> errorHandlerArg)
		{
			if (searcher != null)
				StopSearcher();

			errorHandler = errorHandlerArg;

			// The completion lambda captures created, which is assigned after construction. A
			// callback from a searcher that has since been replaced or cancelled is ignored.
			// Example: if search A is replaced by B, A's callback compares B with A and does
			// nothing.
			SearcherService created = null;
			searcher = new SearcherService(
					admService,
					Model.StartDNValue,
					GetSearchFilter(),
					context,
					progressHandler,
					st => { if (ReferenceEquals(searcher, created)) CompleteHandler(st); },
					ADS_SCOPEENUM.ADS_SCOPE_SUBTREE);
			created = searcher;
			searcher.StartAsync();
		}

		/// <summary>
		/// With no text, only the object-type filter is used. Text without '*' uses ambiguous name
		/// resolution. Text with '*' ORs an anr term on the star-free text with one pattern per
		/// listed attribute built from the original text; text made only of stars falls back to the
		/// type filter.
		/// </summary>
		private string GetSearchFilter()
		{
			string ot = GetObjectTypesFilter();
			string t = (Model.SearchText ?? "").Trim();
			if (String.IsNullOrEmpty(t))
				return ot;

			string searchFilter;
			if (t.IndexOf('*') < 0)
			{
				searchFilter = FilterBuilder.Create("anr", t);
			}
			else
			{
				string[] attrs = new[]
				{
					"name",
					"givenName",
					"sn",
					"displayName",
					"sAMAccountName",
					"userPrincipalName",
					"legacyExchangeDN",
					"msDS-AdditionalSamAccountName",
					"msDS-PhoneticDisplayName",
					"msDS-PhoneticFirstName",
					"msDS-PhoneticLastName"
				};

				string textWithoutStars = t.Replace('*'.ToString(CultureInfo.InvariantCulture), "");
				if (String.IsNullOrEmpty(textWithoutStars))
					return ot;

				StringBuilder sb = new StringBuilder();
				sb.Append("(|");

				sb.Append(FilterBuilder.Create("anr", textWithoutStars));
				foreach (string a in attrs)
					sb.Append(FilterBuilder.Create(a, t, true));

				sb.Append(")");
				searchFilter = sb.ToString();
			}

			// The type filter and the text filter are combined with AND, so results must match
			// both.
			searchFilter = "(&" + ot + searchFilter + ")";
			return searchFilter;
		}

		/// <summary>
		/// A business-unit start DN forces business units and containers. Otherwise the chosen
		/// types are used, plus the defaults when show-containers is checked and visible; "user"
		/// adds inetOrgPerson, and excluded types are removed last. All comparisons are
		/// case-insensitive.
		/// </summary>
		private string GetObjectTypesFilter()
		{
			string[] objectTypes;

			bool isBU = cmp.Equals("adm-BusinessUnit", Model.StartDNValue);
			if (isBU)
			{
				objectTypes = new[] { "adm-BusinessUnit", "container" };
			}
			else
			{
				objectTypes = Model.SearchObjectTypes;
				if (Model.ShowContainersChecked && Model.ShowContainersVisible)
					objectTypes = Model.SearchObjectTypes.Union(Model.DefaultObjectTypes, cmp).ToArray();
				if (objectTypes.Contains("user", cmp))
					objectTypes = objectTypes.Union(new[] { "inetOrgPerson" }, cmp).ToArray();
				objectTypes = objectTypes.Except(Model.ExcludeObjectTypes, cmp).ToArray();
			}
			objectTypes = objectTypes.Distinct(cmp).ToArray();

			string objectTypesFilter = FilterBuilder.CreateObjectTypesFilter(objectTypes);
			return objectTypesFilter;
		}

		/// <summary>
		/// Clears the current searcher, passes any Exception delivered as state to the stored error
		/// handler, then marks the search Stopped.
		/// </summary>
		private void CompleteHandler(object state)
		{
			if (Model == null) return;
			SearcherService deferredSearcher = searcher;
			searcher = null;

			Action<Exception> handler = errorHandler;
			if (handler != null)
			{
				Exception ex = state as Exception;
				if (ex != null) handler(ex);
			}

			Model.State = SearcherState.Stopped;

			if (deferredSearcher == null) return;

			// Checks IsCompleted every 111 ms on a thread-pool thread, so the caller never blocks
			// while the finished searcher winds down.
			WaitCallback x = (o) =>
			{
				while (!deferredSearcher.IsCompleted)
					Thread.Sleep(111);
			};
			ThreadPool.QueueUserWorkItem(x);
		}

		/// <summary>
		/// The field is cleared before CancelAsync, so the cancelled search's completion callback
		/// fails the ReferenceEquals check and skips CompleteHandler.
		/// </summary>
		private void StopSearcher()
		{
			if (searcher == null) return;
			SearcherService deferredSearcher = searcher;
			searcher = null;
			deferredSearcher.CancelAsync();

			WaitCallback x = (o) =>
			{
				while (!deferredSearcher.IsCompleted)
					Thread.Sleep(111);
			};
			ThreadPool.QueueUserWorkItem(x);
		}
	}
}
