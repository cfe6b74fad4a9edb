using System;

using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.UI.Common.UserControls
{
    /// <summary>
    /// Provides data fot "Search Filter Build" event.
    /// </summary>
    public class SearchFilterBuildEventArgs : EventArgs
    {
        /// <summary>
        /// The handler sets this value; it is null until a handler assigns it.
        /// </summary>
        private string resultFilter;
      
        /// <summary>
        /// Filter, resulting from "Search filter build" event.
        /// </summary>
        public string ResultFilter
        {
            get { return this.resultFilter; }
            set { this.resultFilter = value; }
        }
    }
}
