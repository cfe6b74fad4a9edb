/*
 * Names domain functionality levels as consecutive values 0 through 7, separating mixed, native
 * and interim modes.
 */
namespace Daldalio.Adaxes.Directory.ServerInfo
{
	public enum DomainFunctionality
	{
		Mixed2000 = 0,
		Native2000 = 1,
		Interim2003 = 2,
		Native2003 = 3,
		Windows2008 = 4,
		Windows2008R2 = 5,
		Windows2012 = 6,
		Windows2012R2 = 7
	}
}
