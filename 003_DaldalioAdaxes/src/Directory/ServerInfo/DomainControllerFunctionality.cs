/*
 * Names domain controller functionality levels; no member has value 1, so numbering jumps from 0
 * to 2.
 */
namespace Daldalio.Adaxes.Directory.ServerInfo
{
	public enum DomainControllerFunctionality
	{
		Windows2000 = 0,
		Windows2003 = 2,
		Windows2008 = 3,
		Windows2008R2 = 4,
		Windows2012 = 5,
		Windows2012R2 = 6
	}
}
