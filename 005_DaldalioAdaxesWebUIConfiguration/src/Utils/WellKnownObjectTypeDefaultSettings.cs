/*
 * Holds four mutable collections of per-type defaults. Each is created with the object and
 * returned by a getter-only property, so every read gives the same instance and changes persist.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
	/// <summary>
	/// Default per-type settings. The collections are exposed directly, so callers fill them in
	/// place.
	/// </summary>
	public class WellKnownObjectTypeDefaultSettings
	{
		/// <summary>
		/// Keys are unique, so calling Add on ControlPaths with an existing control type throws.
		/// </summary>
		private Dictionary<WebInterfaceObjectControlType, string> controlPaths = new Dictionary<WebInterfaceObjectControlType, string>();
        private Dictionary<ObjectTypeIconType, string> icons = new Dictionary<ObjectTypeIconType, string>();
        private List<string> defaultOperations = new List<string>();
        /// <summary>
        /// As a set, adding the same control type twice keeps a single entry.
        /// </summary>
        private HashSet<WebInterfaceObjectControlType> controlsNotShownInUI = new HashSet<WebInterfaceObjectControlType>();

		public IDictionary<ObjectTypeIconType, string> Icons
		{
			get { return icons; }
		}

        public IList<string> DefaultOperations
        {
            get { return defaultOperations; }
        }

        public IDictionary<WebInterfaceObjectControlType, string> ControlPaths
        {
            get { return controlPaths; }
        }

        /// <summary>
        /// Unlike the other three, this is exposed as the concrete HashSet type.
        /// </summary>
        public HashSet<WebInterfaceObjectControlType> ControlsNotShownInUI
        {
            get { return controlsNotShownInUI; }
        }
    }
}
