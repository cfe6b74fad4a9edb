/*
 * Lets event handlers hand back a built search filter through ResultFilter.
 */
using System;

namespace Daldalio.Adaxes.Web.UI.UserControls
{
	public class SearchFilterBuildEventArgs : EventArgs
	{
		private string resultFilter;

		public string ResultFilter
		{
			get { return resultFilter; }
			set { resultFilter = value; }
		}
	}
}
