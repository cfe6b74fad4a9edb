/*
 * Computer kinds; WorkstationOrServer is 0, so it is the default.
 */
namespace Daldalio.Adaxes.Web.Common.Directory
{
    public enum DirectoryComputerType
    {
        WorkstationOrServer = 0, 
        DomainController  = 1,
    }
}
