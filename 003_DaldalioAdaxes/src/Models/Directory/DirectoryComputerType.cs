/*
 * Computer kind: WorkstationOrServer is 0, DomainController is implicitly 1.
 */
namespace Daldalio.Adaxes.Models.Directory
{
	public enum DirectoryComputerType // ADM_COMPUTERTYPE_ENUM
	{
		WorkstationOrServer = 0,
		DomainController,
	}
}
