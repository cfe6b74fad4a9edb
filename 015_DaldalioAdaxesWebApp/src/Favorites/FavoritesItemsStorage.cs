using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.App.Favorites {
	/// <summary>
	/// Provides thread-safe favorite items storage per user.
	/// Unused items are removed from storage by a timer-based mechanism.
	/// </summary>
	public class FavoritesItemsStorage : SelfCleaningContainer < FavoritesCachedItems >, IFavoritesItemsStorage {

		private readonly TimeSpan cleanupInterval;

		/// <summary>
		/// Initializes a new instance of the FavoritesItemsStorage class.
		/// </summary>
		/// <param name="timerFactory">An object for creating timer instances.</param>
		/// <param name="cleanupInterval"><see cref="TimeSpan"/> value that indicates how long an items stays in the storage.</param>
		/// <param name="logger">A <see cref="ILogger"/> implementation.</param>
		/// <param name="authEvents">An object that provides user authentication–related events</param>
		public FavoritesItemsStorage ( ITimerFactory timerFactory, TimeSpan cleanupInterval, ILogger logger, IAuthEvents authEvents )
			: base ( timerFactory, cleanupInterval, logger ) {
			if ( authEvents == null ) {
				throw new ArgumentNullException ( nameof ( authEvents ) );
			}

			// Kept because the base class is given the interval only at construction and
			// AddOrUpdate has to pass it on each Add.
			this.cleanupInterval = cleanupInterval;

			// The handler keeps this storage referenced by authEvents for as long as that object
			// lives.
			authEvents.OnSignOut += OnSignOut;
		}
		
		/// <inheritdoc />
		public bool TryGetValue ( Sid sid, out FavoritesCachedItems items ) {
			if ( sid == null ) {
				throw new ArgumentNullException ( nameof ( sid ) );
			}

			return TryGetValue ( sid.ToString (), out items );
		}

		/// <inheritdoc />
		public void AddOrUpdate ( Sid sid, FavoritesCachedItems items ) {
			if ( sid == null ) {
				throw new ArgumentNullException ( nameof ( sid ) );
			}

			// SyncRoot makes the remove-then-add pair atomic, so a concurrent lookup or add cannot
			// slip in between the two steps.
			lock ( SyncRoot ) {
				// Any existing entry is removed first so that Add never meets a duplicate key and
				// the entry starts a fresh cleanupInterval lifetime.
				if ( TryGetValue ( sid, out _ ) ) {
					Remove ( sid );
				}

				// Entries are keyed by the SID's string form, so TryGetValue and Remove must
				// convert the same way to find them.
				Add ( sid.ToString (), items, cleanupInterval );
			}
		}

		/// <inheritdoc />
		public void Remove ( Sid sid ) {
			if ( sid == null ) {
				throw new ArgumentNullException ( nameof ( sid ) );
			}

			Remove ( sid.ToString () );
		}
		
		/// <summary>
		/// Drops the user's cached favourites on sign-out so a later session reloads them.
		/// </summary>
		private void OnSignOut ( object eventObject, AuthSignOutEventArgs args ) {
			Remove ( args.Sid );
		}
	}
}
