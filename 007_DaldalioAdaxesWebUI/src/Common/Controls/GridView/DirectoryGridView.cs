/*
 * A grid of directory objects searched under a base object path with a filter, a scope and a
 * paging cookie. The path, filter, scope and cookie go through a private serializable container in
 * SaveControlState and LoadControlState, while RetrieveWellKnownSidsObject lives in view state.
 * Changing the path, filter or scope sets WereParametersChanged, drops the cookie and clears the
 * selection, so a cookie from older parameters is never reused. The presenter receives this grid,
 * and the explicit interface members forward to the public ones.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.UI.ValueProcessors;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Ldap;
using IControl = Daldalio.Adaxes.Web.Common.Controls.IControl;
using Resources;

namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{
	public class DirectoryGridView:
		DirectoryGridViewBase,
		IDirectoryGridView,
		ISearchDirectoryInfo
	{
		/// <summary>
		/// Not kept in control state, so after a postback only baseObjectPath is restored and this
		/// stays null until set again.
		/// </summary>
		private IAdmTop baseObject;

		private string baseObjectPath;

		private string searchFilter;
		private AsyncFilterBuilder searchFilterAsyncBuilder;
		private ADS_SCOPEENUM searchScope;

		/// <summary>
		/// Opaque search cookie, read and written only through LoadSearchCookie and
		/// SaveSearchCookie; it is nulled by Reset and by every path, filter or scope change.
		/// </summary>
		private byte[] searchCookie;

		#region IDirectoryGridView Members

		IAdmTop IDirectoryGridView.BaseObject
		{
			get { return this.BaseObject; }
		}

		string IDirectoryGridView.BaseObjectPath
		{
			get { return this.BaseObjectPath; }
		}

		bool IDirectoryGridView.RetrieveWellKnownSidsObject
		{
			get { return this.RetrieveWellKnownSidsObject; }
		}

		string IDirectoryGridView.SearchFilter
		{
			get { return this.SearchFilter; }
			set { this.SearchFilter = value; }
		}

		AsyncFilterBuilder IDirectoryGridView.SearchFilterAsyncBuilder
		{
			get { return SearchFilterAsyncBuilder; }
			set { SearchFilterAsyncBuilder = value; }
		}

		ADS_SCOPEENUM IDirectoryGridView.SearchScope
		{
			get { return this.SearchScope; }
		}

		byte[] IDirectoryGridView.LoadSearchCookie()
		{
			return LoadSearchCookie();
		}

		void IDirectoryGridView.SaveSearchCookie(byte[] value)
		{
			SaveSearchCookie(value);
		}

		#endregion

		protected override void LoadControlState(object savedState)
		{
			base.LoadControlState(savedState);
			// The cast succeeds only when the saved state is the container type that
			// CreateControlStateContainer returns.
			var state = (DirectoryGridViewControlState)savedState;
			this.baseObjectPath = state.BaseObjectPath;
			this.searchCookie = state.SearchCookie;
			this.searchFilter = state.SearchFilter;
			this.searchScope = state.SearchScope;
		}

		protected override object SaveControlState()
		{
			var state = (DirectoryGridViewControlState)base.SaveControlState();
			state.BaseObjectPath = baseObjectPath;
			state.SearchCookie = searchCookie;
			state.SearchFilter = searchFilter;
			state.SearchScope = searchScope;
			return state;
		}

		public override void Reset()
		{
			base.Reset();
			// Only the cookie is cleared; the base path, filter and scope survive Reset.
			this.searchCookie = null;
		}

		protected override GridViewPresenter CreatePresenter()
		{
			return new DirectoryGridViewPresenter(this);
		}

		internal override GridViewControlState CreateControlStateContainer()
		{
			return new DirectoryGridViewControlState();
		}

		#region IDataBinder Members

		public IAdmTop BaseObject
		{
			get { return this.baseObject; }
			// The path is set first because the BaseObjectPath setter nulls baseObject when the
			// path changes; assigning baseObject afterwards keeps the new object.
			set 
			{
				if (value != null)
				    BaseObjectPath = value.ADsPath;
				else
					BaseObjectPath = null;

				this.baseObject = value; 
			}
		}

		public string BaseObjectPath
		{
			get { return this.baseObjectPath; }
			set
			{
				// Ordinal comparison: assigning an identical path, or null over null, changes
				// nothing and keeps the cookie and selection.
				if (!StringComparer.Ordinal.Equals(this.baseObjectPath, value)) 
				{		
			         	this.WereParametersChanged = true;
					this.baseObjectPath = value;
					this.baseObject = null;
					this.searchCookie = null;
					this.ClearSelection();
				}
			}
		}

		[DefaultValue(false)]
		public bool RetrieveWellKnownSidsObject
		{
			get { return this.ViewStateAccessor.GetValue<bool>("RetrieveWellKnownSidsObject", false);}
			set 	{ this.ViewStateAccessor.SetValue<bool>("RetrieveWellKnownSidsObject", value); }
		}

		public string SearchFilter
		{
			get { return this.searchFilter; }
			set
			{
				// An identical filter, or null over null, leaves the cookie and selection
				// untouched.
				if (!StringComparer.Ordinal.Equals(this.searchFilter, value)) 
				{
				    WereParametersChanged = true;
					this.searchFilter = value;
					this.searchCookie = null;
				    this.ClearSelection();
				}
			}
		}

		public AsyncFilterBuilder SearchFilterAsyncBuilder
		{
			get { return searchFilterAsyncBuilder; }
			set 
			{
				// Compared by reference; a new builder sets WereParametersChanged but, unlike the
				// other setters, keeps the cookie and selection.
				if (this.searchFilterAsyncBuilder != value) 
				{
					WereParametersChanged = true;
					this.searchFilterAsyncBuilder = value;
				}
			}
		}

		public ADS_SCOPEENUM SearchScope
		{
			get { return this.searchScope; }
			set 
			{
				if (this.searchScope != value) 
				{
				    WereParametersChanged = true;
					this.searchScope = value;
					this.searchCookie = null;
				    this.ClearSelection();
				}
			}
		}

		#endregion

		public byte[] LoadSearchCookie()
		{
			return this.searchCookie;
		}

		public void SaveSearchCookie(byte[] value)
		{
			this.searchCookie = value;
		}

		#region ISearchDirectoryInfo Members

		bool ISearchDirectoryInfo.SearchInAllDomains
		{
			// True only when both are null; a non-null BaseObject always sets a path, so a null
			// object with a path set still searches under that path.
			get { return this.BaseObject == null && this.BaseObjectPath == null; }
		}

		string ISearchDirectoryInfo.BaseObjectPath
		{
			get 
			{ 
				// The live object's ADsPath is preferred when one is held.
				if (this.BaseObject != null)
					return this.BaseObject.ADsPath;
				return BaseObjectPath;
			}
		}

		ADS_SCOPEENUM ISearchDirectoryInfo.Scope
		{
			// Always subtree, whatever the SearchScope property holds.
			get { return ADS_SCOPEENUM.ADS_SCOPE_SUBTREE; }
		}

		#endregion

		#region IControl Members

		/// <summary>
		/// The IControl events forward to the control's own Init, Load and PreRender events.
		/// </summary>
		event EventHandler IControl.Init
		{
			add { this.Init += value; }
			remove { this.Init -= value; }
		}

		event EventHandler IControl.Load
		{
			add { this.Load += value; }
			remove { this.Load -= value; }
		}

		event EventHandler IControl.PreRender
		{
			add { this.PreRender += value; }
			remove { this.PreRender -= value; }
		}

		#endregion

		[Serializable]
		private class DirectoryGridViewControlState : GridViewControlState
		{
			public string BaseObjectPath { get { return this.baseObjectPath; } set { this.baseObjectPath = value; } }
			public string SearchFilter { get { return this.searchFilter; } set { this.searchFilter = value; } }
			public ADS_SCOPEENUM SearchScope { get { return searchScope; } set { searchScope = value; } }
			public byte[] SearchCookie { get { return searchCookie; } set { searchCookie = value; } }

			private string baseObjectPath;
			private string searchFilter;
			private ADS_SCOPEENUM searchScope;
			private byte[] searchCookie;
		}
	}
}
