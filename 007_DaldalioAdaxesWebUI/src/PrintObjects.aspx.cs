using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.ManageDirectory.Pages;
using Daldalio.Adaxes.Web.UI.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.UI.Common.Pages;

namespace Daldalio.Adaxes.Web.UI
{
	/// <summary>
	/// Represents a page that provides the ability to print the list of objects to be browsed in the main
	/// frame.
	/// </summary>
	public class PrintObjects : PageBase, IPrintObjectsPage
	{
		/// <summary>
		/// Instance of <see cref="PrintObjectsPagePresenter"/>
		/// </summary>
		private PrintObjectsPagePresenter presenter;

		/// <summary>
		/// Grid that displays the objects to print.
		/// </summary>
		protected DirectoryGridView Gr;

		/// <summary>
		/// Current page presenter.
		/// </summary>
		private PrintObjectsPagePresenter Presenter
		{
			get
			{
				// Built lazily on first access and reused afterwards, so every call within one
				// request goes through the same presenter bound to this page.
				if ( presenter == null )
				{
					presenter = new PrintObjectsPagePresenter( this );
				}

				return presenter;
			}
		}

		/// <summary>
		/// Gets or sets the search base.
		/// </summary>
		public string SearchBaseObjectPath
		{
			get
			{
				return Gr.BaseObjectPath;
			}
			set
			{
				Gr.BaseObjectPath = value;
			}
		}

		/// <summary>
		/// Gets or sets the search scope.
		/// </summary>
		public ADS_SCOPEENUM SearchScope
		{
			get
			{
				return Gr.SearchScope;
			}
			set
			{
				Gr.SearchScope = value;
			}
		}

		/// <summary>
		/// Gets or sets the search filter.
		/// </summary>
		public string SearchFilter
		{
			get
			{
				return Gr.SearchFilter;
			}
			set
			{
				Gr.SearchFilter = value;
			}
		}

		/// <summary>
		/// Sets visible columns.
		/// </summary>
		/// <param name="columnNames">An ICollection of column names to be displayed.</param>
		public void SetVisibleColumns(ICollection<string> columnNames)
		{
			Gr.Columns.SetSelectableColumnsVisiblity(columnNames);
		}

		/// <summary>
		/// The override of Page.OnLoad method.
		/// </summary>
		/// <param name="e"><see cref="EventArgs"/> that contains event data.</param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// The grid is switched to print view before the presenter loads, so the search base,
			// scope, filter and columns the presenter sets apply to the print-mode grid.
			Gr.MakeForPrintView();

			Presenter.Load();
		}

		/// <summary>
		/// <see cref="PageBase.InitLocalizationResources"/>
		/// </summary>
		protected override void InitLocalizationResources()
		{
			base.InitLocalizationResources();

			Title = String.Format(CultureInfo.CurrentCulture, global::Resources.Strings.TitleTemplate, global::Resources.Strings.PrintObjects);
		}

		/// <summary>
		/// See <see cref="PageBase.IsPageComponentEnabled"/>
		/// </summary>
		protected override bool IsPageComponentEnabled
		{
			get
			{
				// The page is available unless the "print" operation is disabled in the web
				// interface configuration.
				return !ConfigurationHelper.IsOperationDisabled("print", WebInterfaceSection.ReadOnlyInstance);
			}
		}

		/// <summary>
		/// See <see cref="PageBase.BuildRequiredCssFilesCollection"/>
		/// </summary>
		protected override void BuildRequiredCssFilesCollection(ICollection<string> files)
		{
			if ( files == null )
			{
				throw new ArgumentNullException("files");
			}

			base.BuildRequiredCssFilesCollection(files);

			// Added after the base stylesheets, so this file comes later in the collection than
			// the common ones.
			files.Add("ManageDirectoryPages.css");
		}

		/// <summary>
		/// Gets master.
		/// </summary>
		public new Print Master
		{
			get
			{
				// The cast throws InvalidCastException if the page is given a master page that is
				// not a Print.
				return (Print) base.Master;
			}
		}

		#region IControl Members

		/// <summary>
		/// <see cref="IControl.Init"/>
		/// </summary>
		event EventHandler IControl.Init
		{
			// The IControl events forward to the page's own Init, Load and PreRender events, so
			// subscribers attached through the interface follow the real page lifecycle.
			add { Init += value; }
			remove { Init -= value; }
		}

		/// <summary>
		/// <see cref="IControl.Load"/>
		/// </summary>
		event EventHandler IControl.Load
		{
			add { Load += value; }
			remove { Load -= value; }
		}

		/// <summary>
		/// <see cref="IControl.PreRender"/>
		/// </summary>
		event EventHandler IControl.PreRender
		{
			add { PreRender += value; }
			remove { PreRender -= value; }
		}

		#endregion
	}
}
