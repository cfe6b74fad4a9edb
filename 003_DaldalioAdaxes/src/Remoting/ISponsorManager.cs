/*
 * Exposes a sponsor keeper and a shutdown notification method.
 */
using Castle.Core;

namespace Daldalio.Adaxes.Remoting
{
	public interface ISponsorManager
	{
		ISponsorKeeper SponsorKeeper { get; }

		void NotifyShutdown();
	}
}
