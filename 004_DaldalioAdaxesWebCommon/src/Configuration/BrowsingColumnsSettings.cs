/*
 * Holds an immutable, serializable list of grid column settings together with an integer tag hash,
 * both set once in the constructor.
 */
using System;

using System.Collections.ObjectModel;
using Daldalio.Adaxes.Web.Common.Configuration.Browsing;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    [Serializable]
    public class BrowsingColumnsSettings
    {
        #region Fields

        private readonly ReadOnlyCollection<GridViewColumnSettings> columns;
        private readonly int tagHash;
        
        #endregion

        #region Constructors

        public BrowsingColumnsSettings(GridViewColumnSettings[] columns, int tagHash)
        {
            // A null array becomes an empty collection, so Columns is never null.
            // ReadOnlyCollection wraps the array rather than copying it, so later writes to the
            // caller's array show through.
            this.columns = new ReadOnlyCollection<GridViewColumnSettings>(columns ?? new GridViewColumnSettings[] { });
            this.tagHash = tagHash;
        }

        #endregion

        #region Properties

        public ReadOnlyCollection<GridViewColumnSettings> Columns { get { return this.columns; } }

		/// <summary>
		/// Json.NET writes and reads this value under the name "$$tagHash" instead of "TagHash".
		/// </summary>
		[Newtonsoft.Json.JsonProperty("$$tagHash")]
        public int TagHash { get { return this.tagHash; } }

        #endregion
    }
}
