using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Core.Utils;
using ILogger = Daldalio.Adaxes.Web.Core.Utils.Logging.ILogger;

namespace Daldalio.Adaxes.Web.Common.Directory.Favorites
{
	/// <summary>
	/// Defines the interface for favorites items storage.
	/// </summary>
	public interface IFavoritesItemsStorage
	{
		/// <summary>
		/// Gets current items stored for the specified user account, if any.
		/// </summary>
		///
		/// <param name="sid">The
		/// <see cref="T:Daldalio.Adaxes.Adsi.Sid"/> of the account in
		/// question.</param>
		/// <param name="items">When the method succeed, receives the
		/// object containing favorites items stored for the
		/// account.</param>
		///
		/// <returns>Returns <b>true</b> if the items were found,
		/// <b>false</b> otherwise.</returns>
		///
		/// <exception cref="T:System.ArgumentNullException"><paramref
		/// name="sid"/> is <b>null</b>.</exception>

		bool TryGetValue(Sid sid, out FavoritesCachedItems items);

		/// <summary>
		/// Adds a new item to the storage or updates the existing one.
		/// </summary>
		///
		/// <param name="sid">The <see cref="T:Daldalio.Adaxes.Adsi.Sid"/>
		/// of a user account to store object of
		/// <paramref name="items"/> for
		/// .</param>
		/// <param name="items">The object containing favorites items for
		/// the specified account.</param>
		///
		/// <exception cref="T:System.ArgumentNullException"><paramref
		/// name="sid"/> is <b>null</b>.</exception>

		void AddOrUpdate(Sid sid, FavoritesCachedItems items);

		/// <summary>
		/// Removes a specified item from the storage.
		/// </summary>
		///
		/// <param name="sid">The <see cref="T:Daldalio.Adaxes.Adsi.Sid"/>
		/// of a user account to remove favorites items for.</param>
		///
		/// <exception cref="T:System.ArgumentNullException"><paramref
		/// name="sid"/> is <b>null</b>.</exception>

		void Remove(Sid sid);

	}

	/// <summary>
	/// Per-user favorites keyed by SID string; entries expire on their own or on sign-out.
	/// </summary>
	public class FavoritesItemsStorage :
		SelfCleaningContainer<FavoritesCachedItems>,
		IFavoritesItemsStorage
	{
		private TimeSpan cleanupInterval;

		public FavoritesItemsStorage (ITimerFactory timerFactory,
			TimeSpan cleanupInterval, ILogger logger,
			IAuthEvents authEvents) : base(timerFactory, cleanupInterval, logger)
		{
			this.cleanupInterval = cleanupInterval;
			// The handler is attached for the lifetime of this storage, so signing out drops the
			// user's favorites before they expire.
			authEvents.OnSignOut += OnSignOut;
		}

		public bool TryGetValue(Sid sid, out FavoritesCachedItems items)
		{
			if (sid == null) {
				throw new ArgumentNullException("sid");
			}
			return base.TryGetValue(sid.ToString(), out items);
		}

		public void AddOrUpdate(Sid sid, FavoritesCachedItems items)
		{
			if (sid == null) {
				throw new ArgumentNullException("sid");
			}

			// Holding SyncRoot across the lookup, removal and add keeps another thread from
			// inserting the same key in between, so the Add never meets an existing entry.
			lock (SyncRoot) {
				FavoritesCachedItems oldItems;
				// An existing entry is removed first so that the new one replaces it and gets a
				// fresh expiry interval.
				if (TryGetValue(sid, out oldItems)) {
					Remove(sid);
				}

				// Each entry is stored under the SID's string form with the same cleanupInterval
				// given to the base container, so it expires one interval after the last
				// AddOrUpdate.
				Add(sid.ToString(), items, cleanupInterval);
			}
		}

		public void Remove(Sid sid)
		{
			if (sid == null) {
				throw new ArgumentNullException("sid");
			}
			base.Remove(sid.ToString());
		}

		private void OnSignOut(object eventObject,
			AuthSignOutEventArgs args)
		{
			// args.Sid is passed straight to Remove, so a null SID in the event throws
			// ArgumentNullException here.
			Remove(args.Sid);
		}

	}
}
