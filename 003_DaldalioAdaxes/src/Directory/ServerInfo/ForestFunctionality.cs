/*
 * Names forest functionality levels 0 through 6; most names carry different numbers than in
 * DomainFunctionality.
 */
namespace Daldalio.Adaxes.Directory.ServerInfo
{
	public enum ForestFunctionality
	{
		Mixed2000 = 0,
		Interim2003 = 1,
		Native2003 = 2,
		Windows2008 = 3,
		Windows2008R2 = 4,
		Windows2012 = 5,
		Windows2012R2 = 6
	}
}
