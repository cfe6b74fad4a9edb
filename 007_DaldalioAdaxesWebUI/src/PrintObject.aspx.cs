namespace Daldalio.Adaxes.Web.UI
{
	using System;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using System.Web.UI.WebControls.WebParts;
	using Daldalio.Adaxes.Web.Common;
	using Daldalio.Adaxes.Web.Common.Pages;
	using Daldalio.Adaxes.Web.Configuration;
	using Daldalio.Adaxes.Web.ManageDirectory.Pages;
	using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
	using Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls;
	using Daldalio.Adaxes.Web.Utils;
	using Daldalio.Adaxes.Utils;
	using Daldalio.Adaxes.Web.UI.Common.MasterPages;
	using System.Collections.Specialized;
	using System.Collections.Generic;
	using Resources;
	using System.Globalization;
	using Strings = global::Resources.Strings;

	/// <summary>
	/// Provides methods and properties to manipulate the printed view of the directory object.
	/// </summary>
	public class PrintObject : Daldalio.Adaxes.Web.UI.Common.Pages.PageBase, IDirectoryObjectControlPage, IQueryStringStateClient
	{
		private ViewObjectPagePresenter presenter;
		private BoundDirectoryObjectInfo currentObjectInfo;
		private DirectoryObjectViewer mainControl;

		protected System.Web.UI.WebControls.Panel ViewerContainerPanel;

		public PrintObject()
			: base()
		{
			// The presenter is created in the constructor, so it exists before any page event
			// runs.
			presenter = new ViewObjectPagePresenter( this );
		}

		/// <summary>
		/// Gets or sets information about the displayed object.
		/// </summary>
		/// <value>The information about the displayed object.</value>
		public BoundDirectoryObjectInfo CurrentObjectInfo
		{
			get { return currentObjectInfo; }
			set { currentObjectInfo = value; }
		}

		/// <summary>
		/// Gets or sets the main control.
		/// </summary>
		/// <value>The main control.</value>
		public IDirectoryObjectControl MainControl
		{
			get { return mainControl; }
			// The control must be a DirectoryObjectViewer; it replaces any previous content of the
			// container and is switched to print view.
			set
			{
				if ( value == null )
				{
					throw new ArgumentNullException( "value" );
				}

				Control control = (Control)value;

				ValidateMainControl( control );
				AddObjectControl( control );
				InitMainControl( control );
			}
		}

		/// <summary>
		/// Gets the query string control key.
		/// </summary>
		/// <value>The query string control key.</value>
		public string QueryStringControlKey
		{
			// Null means no query string key selects the control on this page.
			get { return null; }
		}

		/// <summary>
		/// Loads the query string state.
		/// </summary>
		/// <param name="state">The state.</param>
		/// <param name="forAsyncNavigating">if set to <c>true</c> for async page navigating.</param>
		public void LoadQueryStringState( NameValueCollection state, bool forAsyncNavigating )
		{
		}

		/// <summary>
		/// Saves the query string state.
		/// </summary>
		/// <param name="state">The state.</param>
		/// <param name="forAsyncNavigating">if set to <c>true</c> for async page navigating.</param>
		public void SaveQueryStringState( NameValueCollection state, bool forAsyncNavigating )
		{
			if ( state == null )
			{
				throw new ArgumentNullException( "state" );
			}

			// The object path is saved only for normal navigation, not for asynchronous
			// navigation.
			if ( !forAsyncNavigating )
			{
				state.Add( "path", currentObjectInfo.Path.ToString() );
			}
		}

		protected override void OnInit( EventArgs e )
		{
			base.OnInit( e );
			// Registration makes SaveQueryStringState get called so the path stays in the URL.
			RegisterRequiresQueryStringState( this );
		}

		/// <summary>
		/// Gets a value indicating whether the page component is enabled.
		/// </summary>
		/// <value><c>true</c> if the page component is enabled; otherwise, <c>false</c>.</value>
		protected override bool IsPageComponentEnabled
		{
			get
			{
				// The page is disabled when the print operation is turned off in the web interface
				// configuration.
				return !ConfigurationHelper.IsOperationDisabled( "print",
					WebInterfaceSection.ReadOnlyInstance );
			}
		}

		protected override void BuildRequiredCssFilesCollection( ICollection<string> files )
		{
			if ( files == null )
			{
				throw new ArgumentNullException( "files" );
			}

			base.BuildRequiredCssFilesCollection( files );
			files.Add( "ManageDirectoryPages.css" );
		}

		protected override void InitLocalizationResources()
		{
			base.InitLocalizationResources();

			// The title uses the object name taken from the current path, so CurrentObjectInfo
			// must already be set.
			Title = String.Format( CultureInfo.CurrentCulture, Strings.TitleTemplate,
				AdsiHelper.ExtractObjectName( CurrentObjectInfo.Path ) );
		}

		protected ViewObjectPagePresenter Presenter
		{
			get { return presenter; }
		}

		private void AddObjectControl( Control objectControl )
		{
			if ( objectControl == null )
			{
				throw new ArgumentNullException( "objectControl" );
			}

			// Clearing first keeps exactly one viewer in the container.
			ViewerContainerPanel.Controls.Clear();
			ViewerContainerPanel.Controls.Add( objectControl );
		}

		private void InitMainControl( Control control )
		{
			if ( control == null )
			{
				throw new ArgumentNullException( "control" );
			}

			mainControl = (DirectoryObjectViewer)control;
			mainControl.ForPrintView = true;
		}

		private static void ValidateMainControl( Control control )
		{
			if ( control == null )
			{
				throw new ArgumentNullException( "control" );
			}

			if ( !( control is DirectoryObjectViewer ) )
			{
				string errMsg = ExceptionHelper.FormatMessage(
					Strings.ErrorControlNotInheritedTemplate,
					control.GetType().FullName,
					typeof( DirectoryObjectViewer ).FullName );

				throw new HttpException( errMsg );
			}
		}

		/// <summary>
		/// Gets the master page.
		/// </summary>
		/// <value>The master page.</value>
		public Daldalio.Adaxes.Web.UI.Common.MasterPages.Print Master
		{
			get { return (Daldalio.Adaxes.Web.UI.Common.MasterPages.Print)base.Master; }
		}
	}
}
