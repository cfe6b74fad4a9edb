/*
 * Icon variants for directory objects: small and big sizes with availability, registration and
 * disabled states, plus Create.
 */
namespace Daldalio.Adaxes.Web.Directory
{
	public enum DirectoryObjectIconType
	{
		Small,
		SmallBusy,
		SmallUnavailable,
		SmallUnregistered,
		SmallDisabled,
		Big,
		BigUnavailable,
		BigUnregistered,
		BigDisabled,		
		Create
	}
}
