/*
 * Advanced user parameter sections, implicitly numbered from Environment at 0 to DialIn at 4.
 */
namespace Daldalio.Adaxes.Models.Directory
{
	public enum EditUserAdvancedParametersSectionType
	{
		Environment,
		Sessions,
		RemoteControl,
		RemoteDesktopProfile,
		DialIn,
	}
}
