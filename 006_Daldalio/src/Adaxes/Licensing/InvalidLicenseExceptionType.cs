/*
 * Public reason category of a license failure: expired, incompatible or invalid.
 */
namespace Daldalio.Adaxes.Licensing;

public enum InvalidLicenseExceptionType
{
	Expired,
	Incompatible,
	Invalid
}
