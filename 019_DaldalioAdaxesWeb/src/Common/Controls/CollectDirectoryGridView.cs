/*
 * Builds a working copy of a directory grid view from a prototype, taking its base object, filter,
 * async filter builder, scope and search cookie. Callers may change the filter and the async
 * builder; PassChanges later copies them back to a target view. Change flags mean only filter
 * settings that were actually modified are pushed. The search cookie is always pushed. Changing
 * the filter clears the cookie, so a cookie from the old filter is not carried over.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	public class CollectDirectoryGridView : CollectGridView, IDirectoryGridView
	{
		public CollectDirectoryGridView(IDirectoryGridView prototype)
			: base(prototype)
		{
			// The prototype has already been passed to the base constructor before this check
			// runs.
			if (prototype == null)
			{
				throw new ArgumentNullException("prototype");
			}

			baseObject = prototype.BaseObject;
			baseObjectPath = prototype.BaseObjectPath;
			retrieveWellKnownSidsObject = prototype.RetrieveWellKnownSidsObject;
			searchFilter = prototype.SearchFilter;
			searchFilterAsyncBuilder = prototype.SearchFilterAsyncBuilder;
			searchScope = prototype.SearchScope;
			searchCookie = prototype.LoadSearchCookie();
		}

		public IAdmTop BaseObject
		{
			get { return baseObject; }
		}

		public string BaseObjectPath
		{
			get { return baseObjectPath; }
		}

		public bool RetrieveWellKnownSidsObject
		{
			get { return retrieveWellKnownSidsObject; }
		}

		public string SearchFilter
		{
			get { return searchFilter; }
			set
			{
				// Case-sensitive ordinal comparison; assigning the same string leaves the cookie
				// and the change flag untouched.
				if (!StringComparer.Ordinal.Equals(searchFilter, value))
				{
					searchFilter = value;
					searchCookie = null;
					searchFilterChanged = true;
				}
			}
		}

		public AsyncFilterBuilder SearchFilterAsyncBuilder
		{
			get { return searchFilterAsyncBuilder; }
			set
			{
				// Reference comparison, so only a different builder instance sets the flag.
				if (searchFilterAsyncBuilder != value)
				{
					searchFilterAsyncBuilder = value;
					searchFilterAsyncBuilderChanged = true;
				}
			}
		}

		public ADS_SCOPEENUM SearchScope
		{
			get { return searchScope; }
		}

		public byte[] LoadSearchCookie()
		{
			return searchCookie;
		}

		public void SaveSearchCookie(byte[] value)
		{
			searchCookie = value;
		}

		public override void PassChanges(IView targetView)
		{
			if (targetView == null)
			{
				throw new ArgumentNullException("targetView");
			}

			base.PassChanges(targetView);

			// The cast throws if the target does not implement IDirectoryGridView.
			IDirectoryGridView targetDirGridView = (IDirectoryGridView)targetView;
			if (searchFilterChanged)
			{
				targetDirGridView.SearchFilter = SearchFilter;
			}
			if (searchFilterAsyncBuilderChanged)
			{
				targetDirGridView.SearchFilterAsyncBuilder = SearchFilterAsyncBuilder;
			}
			// Sent unconditionally, including a null cookie after a filter change.
			targetDirGridView.SaveSearchCookie(searchCookie);
		}

		private IAdmTop baseObject;
		private string baseObjectPath;
		private bool retrieveWellKnownSidsObject;
		private string searchFilter;
		private bool searchFilterChanged;
		private AsyncFilterBuilder searchFilterAsyncBuilder;
		private bool searchFilterAsyncBuilderChanged;
		private ADS_SCOPEENUM searchScope;
		private byte[] searchCookie;
	}
}
