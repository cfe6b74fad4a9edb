using Daldalio.Adaxes.Utils;
using System;
using System.Collections;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Web.UI;

namespace Daldalio.Adaxes.Web.UI.Controls
{
	using Interop.Adsi;

	/// <summary>
	/// <see cref="DataSourceControl"/> for accessing directory data.
	/// </summary>
	public class DirectoryDataSource : DataSourceControl
	{
		/// <summary>
		/// The only view this source exposes; GetView accepts this name in any case, or an empty
		/// name.
		/// </summary>
		private const string defaultViewName = "DefaultView";

		private static readonly object eventKeyError = new object();

		/// <summary>
		/// Kept private and copied on the way in and out so callers cannot change the stored cookie
		/// through a shared array.
		/// </summary>
		private byte[] searchPagingCookie;
		private DirectoryDataSourceView view;

		#region Public properties

		/// <summary>
		/// Occurs when an <see cref="Exception"/> happens while receiving directory data.
		/// </summary>
		public event EventHandler<DirectoryErrorEventArgs> Error
		{
			add { Events.AddHandler(eventKeyError, value); }
			remove { Events.RemoveHandler(eventKeyError, value); }
		}

		/// <summary>
		/// Gets <see cref="ExecutionContext"/> instance from Web Application context.
		/// </summary>
		/// <value><see cref="ExecutionContext"/> instance or <see langword="null"/>.</value>
		public ExecutionContext ExecutionContext
		{
			get
			{
				// A new context is built on each read from the current HTTP context; it may be
				// null.
				return Web.ExecutionContext.Create(Context);
			}
		}

		/// <summary>
		/// Gets or sets value whether should corresponding WellKnownSids object be
		/// retrieved if object is security principal.
		/// </summary>
		/// <value><para><see langword="true" />— retrieve WellKnownSids object;</para>
		/// <para><see langword="false" />— do not retrieve WellKnownSids object.</para></value>
		public bool RetrieveWellKnownSidsObject
		{
			get
			{
				// All search settings live on the view, so reading one creates the view on first
				// use.
				return View.RetrieveWellKnownSidsObject;
			}

			set
			{
				View.RetrieveWellKnownSidsObject = value;
			}
		}

		/// <summary>
		/// Gets or sets absolute path name for search base object.
		/// </summary>
		/// <value>Absolute path of search base object.</value>
		[ DefaultValue( "" ) ]
		public string SearchBaseObjectPath
		{
			get
			{
				return View.SearchBaseObjectPath;
			}

			set
			{
				View.SearchBaseObjectPath = value;
			}
		}

		/// <summary>
		/// Gets or sets search base object of the data source view.
		/// </summary>
		/// <value><see cref="IAdmTop"/> search base object instance.</value>
		public IAdmTop SearchBaseObject
		{
			get
			{
				return View.SearchBaseObject;
			}

			set
			{
				View.SearchBaseObject = value;
			}
		}

		/// <summary>
		/// Gets or sets search filter for search base object.
		/// </summary>
		/// <value>LDAP search filter statement.</value>
		[ DefaultValue( "" ) ]
		public string SearchFilter
		{
			get
			{
				return View.SearchFilter;
			}

			set
			{
				View.SearchFilter = value;
			}
		}

		/// <summary>
		/// Gets or sets search scope for search base object.
		/// </summary>
		/// <value><see cref="ADS_SCOPEENUM"/> value.</value>
		public ADS_SCOPEENUM SearchScope
		{
			get
			{
				return View.SearchScope;
			}

			set
			{
				View.SearchScope = value;
			}
		}

		/// <summary>
		/// Gets or sets size of a block of directory objects provided by server at one page request.
		/// </summary>
		public int SearchPageCount
		{
			get
			{
				return View.SearchPageCount;
			}

			set
			{
				View.SearchPageCount = value;
			}
		}

		#endregion Public properties,

		/// <summary>
		/// Created lazily; if view state is already being tracked, the new view starts tracking too
		/// so its changes get saved. Its Error event is relayed through this control's Error event.
		/// </summary>
		private DirectoryDataSourceView View
		{
			get
			{
				if ( null == view ) 
				{
					view = new DirectoryDataSourceView( this, defaultViewName );
					if ( this.IsTrackingViewState )
					{
						view.TrackViewState();
					}

					view.Error += new EventHandler<DirectoryErrorEventArgs>( View_Error );
				}
				return view;
			}
		}

		#region Public methods

		/// <summary>
		/// Returns list of properties which values will be retrieved when Data Binding operation is performed.
		/// </summary>
		/// <returns>List of names of properties to load.</returns>
		public string[] GetPropertiesToLoad()
		{
			return View.GetPropertiesToLoad();
		}

		/// <summary>
		/// Gets a copy of the search paging cookie.
		/// </summary>
		/// <returns>Copy of the cookie, or <see langword="null"/> if no cookie is set.</returns>
		public byte[] GetSearchPagingCookie()
		{
			if ( null == searchPagingCookie )
			{
				return null;
			}

			// Copy so the caller can't alter the stored cookie.
			byte[] retValue = new byte[searchPagingCookie.Length];
			searchPagingCookie.CopyTo( retValue, 0 );
			return retValue;
		}

		/// <summary>
		/// Sets list of properties which will be retrieved when the Data Binding operation is performed.
		/// </summary>
		/// <param name="value">Names of properties to load.</param>
		public void SetPropertiesToLoad( string[] value )
		{
			View.SetPropertiesToLoad( value );
		}

		/// <summary>
		/// Sets cookie which may let start from position where last data was retrieved.
		/// </summary>
		/// <param name="value">The cookie value. Can be <see langword="null"/>.
		/// </param>
		public void SetSearchPagingCookie( byte[] value )
		{
			if ( null == value )
			{
				searchPagingCookie = null;
				return;
			}

			// Stores a copy; a later change to the caller's array does not affect the search.
			searchPagingCookie = new byte[value.Length];
			value.CopyTo( searchPagingCookie, 0 );
		}

		#endregion

		#region Protected methods

		protected
		override
		DataSourceView GetView( string viewName )
		{
			if ( null == viewName )
			{
				throw new ArgumentNullException( "viewName" );
			}

			// Null throws, but an empty name maps to the default view.
			if ( !string.IsNullOrEmpty( viewName ) && 
				 !StringComparer.OrdinalIgnoreCase.Equals( viewName, defaultViewName ) )
			{
				throw new ArgumentException(
					ExceptionHelper.FormatMessage(
						global::Resources.Strings.ViewNameIncorrectTemplate, defaultViewName ), "viewName" );
			}

			return View;
		}

		protected override ICollection GetViewNames()
		{
			return new string[] { defaultViewName };
		}

		protected
		override
		void LoadControlState( object savedState )
		{
			if ( null == savedState )
			{
				return;
			}

			// Control state is either a Pair of base state and cookie, or just the cookie string
			// when the base had nothing to save; this mirrors SaveControlState.
			string cookie;
			if ( savedState is Pair )
			{
				Pair statePair = (Pair)savedState;
				base.LoadControlState( statePair.First );
				cookie = (string)statePair.Second;
			}
			else
			{
				cookie = (string)savedState;
			}

			if ( !string.IsNullOrEmpty( cookie ) )
			{
				try
				{
					// A malformed Base64 cookie is ignored and the previous cookie is kept.
					searchPagingCookie = Convert.FromBase64String( cookie );
				}
				catch ( FormatException ) {}
			}
		}

		protected
		override
		void LoadViewState( object savedState )
		{
			if ( null == savedState )
			{
				base.LoadViewState( null );
				return;
			}

			Pair statePair = (Pair)savedState;
			base.LoadViewState( statePair.First );
			if ( null != statePair.Second )
			{
				// Only applied when the view saved state, i.e. it existed at save time.
				View.LoadViewState( statePair.Second );
			}
		}

		protected
		virtual
		void OnError( DirectoryErrorEventArgs args )
		{
			EventHandler<DirectoryErrorEventArgs> handler = Events[eventKeyError]
				as EventHandler<DirectoryErrorEventArgs>;
			// With no subscribers the error is simply not reported; ExceptionHandled is not
			// checked here.
			if ( null != handler )
			{
				handler( this, args );
			}
		}

		protected
		override
		object SaveControlState()
		{
			object paginationData = base.SaveControlState();
			string cookie;
			if ( null!= searchPagingCookie )
			{
				cookie = Convert.ToBase64String( searchPagingCookie );
			}
			else
			{
				// An empty string, not null, marks no cookie; on load it leaves the cookie unset.
				cookie = string.Empty;
			}

			// Saving only the cookie string when the base has nothing keeps the state small;
			// LoadControlState accepts both shapes.
			if ( null == paginationData )
			{
				return cookie;
			}

			return new Pair( paginationData, cookie );
		}

		protected
		override
		object SaveViewState()
		{
			Pair returnValue = new Pair();

			returnValue.First = base.SaveViewState();
			// Avoids creating the view only to save it; Second stays null and loading skips it.
			if ( null != view )
			{
				returnValue.Second = view.SaveViewState();
			}

			return returnValue;
		}

		protected
		override
		void TrackViewState()
		{
			base.TrackViewState();
			// A view not yet created starts tracking when the View property creates it.
			if ( null != view )
			{
				view.TrackViewState();
			}
		}

		#endregion Protected methods

		private void View_Error( object sender, DirectoryErrorEventArgs e )
		{ 
			OnError( e );
		}
	}
}
