/*
 * Marks the active search mode in a submenu: before rendering, it swaps the link for the current
 * SearchType with a plain label. The hosting page must set SearchType before pre-render, and
 * values other than those handled change nothing.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.UI.Search.UserControls;

/// <summary>
/// SearchSubmenu controller.
/// </summary>
namespace Daldalio.Adaxes.Web.UI.UserControls.Search
{
	public class SearchSubmenu : UserControl
	{
		protected HyperLink SimpleSearchLink;
		protected Label SimpleSearchLabel;
		protected HyperLink AlphabeticalSearchLink;
		protected Label AlphabeticalSearchLabel;

		#region Properties

		private SearchType searchType;
		public SearchType SearchType
		{
			get 
			{
				return searchType;
			}
			set
			{
				searchType = value;
			}
		}

		#endregion Properties

		#region Protected methods
		/// <summary>
		/// Runs late in the page cycle, so a SearchType set during load or in event handlers still
		/// takes effect.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			
			base.OnPreRender(e);

			switch (this.SearchType)
			{
				// Quick search has no menu entry of its own, so it marks the simple-search entry
				// as current.
				case SearchType.Simple:
				case SearchType.Quick:
					SimpleSearchLink.Visible = false;
					SimpleSearchLabel.Visible = true;
					break;
				case SearchType.Alphabetical:
					AlphabeticalSearchLink.Visible = false;
					AlphabeticalSearchLabel.Visible = true;
					break;
			}
		}
		#endregion Protected methods
	}
}
