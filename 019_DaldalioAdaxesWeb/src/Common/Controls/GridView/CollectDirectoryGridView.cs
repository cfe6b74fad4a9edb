/*
 * Copies a directory grid view's search settings from a prototype so they can be changed here and
 * later written back to a target view with PassChanges. The filter and the async filter builder
 * are forwarded only if they were changed; the search cookie is always forwarded. Changing the
 * filter clears the cookie, so the target receives null in that case.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web;

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
	public class CollectDirectoryGridView : CollectDirectoryGridViewBase, IDirectoryGridView
	{
		private IAdmTop baseObject;
		private string baseObjectPath;
		private bool retrieveWellKnownSidsObject;
		private string searchFilter;
		/// <summary>
		/// Once set, the flag stays true even if the filter is later set back to its first value.
		/// </summary>
		bool searchFilterChanged;
		AsyncFilterBuilder searchFilterAsyncBuilder;
		bool searchFilterAsyncBuilderChanged;
		ADS_SCOPEENUM searchScope;
		byte[] searchCookie;

		public CollectDirectoryGridView(IDirectoryGridView prototype)
			: base(prototype)
		{
			if (prototype == null)
			{
				throw new ArgumentNullException("prototype");
			}

			this.baseObject = prototype.BaseObject;
			this.baseObjectPath = prototype.BaseObjectPath;
			this.retrieveWellKnownSidsObject = prototype.RetrieveWellKnownSidsObject;
			this.searchFilter = prototype.SearchFilter;
			this.searchFilterAsyncBuilder = prototype.SearchFilterAsyncBuilder;
			this.searchScope = prototype.SearchScope;
			// Copied so that it is passed back unchanged unless the filter changes.
			this.searchCookie = prototype.LoadSearchCookie();
		}

		public IAdmTop BaseObject
		{
			get { return baseObject; }
		}

		public string BaseObjectPath
		{
			get { return this.baseObjectPath; }
		}

		public bool RetrieveWellKnownSidsObject
		{
			get { return retrieveWellKnownSidsObject; }
		}

		public string SearchFilter
		{
			get
			{
				return this.searchFilter;
			}
			set
			{
				// The comparison is ordinal and case-sensitive, so setting the same filter again
				// keeps the cookie and leaves the flag unset.
				if (!StringComparer.Ordinal.Equals(this.searchFilter, value))
				{
					this.searchFilter = value;
					// The cookie was obtained for the old filter, so it is cleared rather than
					// carried over to the new one.
					this.searchCookie = null;
					this.searchFilterChanged = true;
				}
			}
		}

		public AsyncFilterBuilder SearchFilterAsyncBuilder
		{
			get
			{
				return searchFilterAsyncBuilder;
			}
			set
			{
				// Compared with !=, so only assigning a different builder marks it as changed.
				if (this.searchFilterAsyncBuilder != value)
				{
					this.searchFilterAsyncBuilder = value;
					this.searchFilterAsyncBuilderChanged = true;
				}
			}
		}

		public ADS_SCOPEENUM SearchScope { get { return searchScope; } }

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

			// The cast throws if the target is not an IDirectoryGridView.
			IDirectoryGridView directoryGridView = (IDirectoryGridView)targetView;

			if (searchFilterChanged)
			{
				directoryGridView.SearchFilter = this.SearchFilter;
			}

			if (searchFilterAsyncBuilderChanged)
			{
				directoryGridView.SearchFilterAsyncBuilder = this.SearchFilterAsyncBuilder;
			}

			// Always written, so a cookie cleared by a filter change reaches the target as null.
			directoryGridView.SaveSearchCookie(searchCookie);
		}
	}
}
