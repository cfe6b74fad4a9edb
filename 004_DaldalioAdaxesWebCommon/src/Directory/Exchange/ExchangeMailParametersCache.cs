/*
 * Keeps Exchange mail parameter objects in a self-cleaning container under randomly generated
 * keys, each entry expiring five minutes after it is added.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Core.Utils;
using ILogger = Daldalio.Adaxes.Web.Core.Utils.Logging.ILogger;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
	public class ExchangeMailParametersCache : RandomKeySelfCleaningContainer<IAdmExchangeMailParameters>, IExchangeMailParametersCache
	{
		/// <summary>
		/// Passed to the base container as its key length.
		/// </summary>
		private const int KeyLength = 24;
		private readonly TimeSpan ItemLifeTime = TimeSpan.FromMinutes(5);

		#region Constructors

		public ExchangeMailParametersCache(ITimerFactory timerFactory, TimeSpan cleanupInterval, ILogger logger)
			: base(timerFactory, cleanupInterval, KeyLength, logger)
		{
		}

		#endregion
		
		#region IExchangeMailParametersCache members

		/// <summary>
		/// Rejects null, stores the parameters with the fixed lifetime and returns the key the
		/// caller needs to find them later.
		/// </summary>
		public string Add(IAdmExchangeMailParameters mailParameters)
		{
			if (mailParameters == null)
			{
				throw new ArgumentNullException("mailParameters");
			}

			return Add(mailParameters, ItemLifeTime);
		}

		#endregion
	}
}
