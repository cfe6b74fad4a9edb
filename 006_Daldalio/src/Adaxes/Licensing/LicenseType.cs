/*
 * License kinds; Unknown, value 0, is the default of an unset field.
 */
namespace Daldalio.Adaxes.Licensing;

internal enum LicenseType
{
	Unknown,
	Standard,
	Unlimited
}
