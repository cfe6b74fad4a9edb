/*
 * Receives, through Update, an array of integer identifiers of expired items.
 */
namespace Daldalio.Adaxes.Remoting
{
	public interface ISponsorKeeper
	{
		void Update(int[] expiredItems);
	}
}
