using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	/// <summary>
	/// Storage attribute <see cref="IForestModeStorage"/> interface.
	/// </summary>
	public class ForestModeStorage : IForestModeStorage
	{
		/// <summary>
		/// Maps a forest name to its functional level. Keys use the default string comparer, so
		/// lookups are case-sensitive.
		/// </summary>
		private Dictionary<string, ADM_FOREST_FUNCTIONAL_LEVEL_ENUM> container;

		/// <summary>
		/// Initializes a new instance of the <see 
		/// cref="Daldalio.Adaxes.Web.Common.Directory.ForestModeStorage" /> class.
		/// </summary>
		public ForestModeStorage()
		{
			this.container = new Dictionary<string, ADM_FOREST_FUNCTIONAL_LEVEL_ENUM>();
		}

		/// <summary>
		/// Adds storage object.
		/// </summary>
		/// <param name="forestName">Forest name.</param>
		/// <param name="forestMode">Forest functional level.</param>
		public void Add(string forestName, ADM_FOREST_FUNCTIONAL_LEVEL_ENUM forestMode)
		{
            // Add throws ArgumentException when the forest is already present, so a caller that
            // fills the cache after a missed TryGetValue can race another request and fail.
            lock (this.container)
            {
                this.container.Add(forestName, forestMode);
            }
		}

        /// <summary>
        /// Gets the forest mode for the appropriate forest name (if thru exists).
        /// </summary>
        /// <param name="forestName">Forest name.</param>
        /// <param name="forestMode">Forest functional level.</param>
        /// <returns>True if successful otherwice false.</returns>
        public bool TryGetValue(string forestName, out ADM_FOREST_FUNCTIONAL_LEVEL_ENUM forestMode)
        {
            // Reads take the same lock as writes because Dictionary is not safe for a read running
            // alongside a write.
            lock (this.container)
            {
                return this.container.TryGetValue(forestName, out forestMode);
            }
        }
	}
}
