using System;

using Daldalio.Adaxes.Controls.StringBuilders.ParamTypes;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.ManageDirectory.AdmObjectModel;
using Daldalio.Adaxes.Web.UI.ManageDirectory.ContextSensitive;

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
