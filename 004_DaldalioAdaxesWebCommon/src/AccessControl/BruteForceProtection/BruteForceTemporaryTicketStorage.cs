using System;

using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils;
using ILogger = Daldalio.Adaxes.Web.Core.Utils.Logging.ILogger;

namespace Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection
{
	public class BruteForceTemporaryTicketStorage :
		RandomKeySelfCleaningContainer<string>,
		IBruteForceTemporaryTicketStorage
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BruteForceTemporaryTicketStorage"/> class.
		/// </summary>
		/// <param name="timerFactory">
		/// An object that provides instances of <see cref="ITimer"/>.
		/// </param>
		/// <param name="cleanupInterval">
		/// The interval between subsequent container's cleanups.
		/// </param>
		/// <param name="keyLength">
		/// The number of characters in a generated key.
		/// </param>
		/// <param name="logger">
		/// A logger implementation. Used to log all errors.
		/// </param>
		public BruteForceTemporaryTicketStorage(
			ITimerFactory timerFactory,
			TimeSpan cleanupInterval,
			int keyLength,
			ILogger logger)
			: base(
				timerFactory,
				cleanupInterval,
				keyLength,
				logger)
		{
		}

		#region IBruteForceTemporaryTicketStorage

		/// <summary>
		/// The stored value is ignored; only whether the key exists, and has not been cleaned up,
		/// decides validity.
		/// </summary>
		public bool ContainsTicket(string ticket)
		{
			string items;
			return this.TryGetValue(ticket, out items);
		}

		/// <summary>
		/// Stores an empty payload; the returned generated key is itself the ticket, and it expires
		/// after lifeTime.
		/// </summary>
		public string GenerateAndHoldTicket(TimeSpan lifeTime)
		{
			return Add(string.Empty, lifeTime);
		}

		#endregion // IBruteForceTemporaryTicketStorage
	}
}
