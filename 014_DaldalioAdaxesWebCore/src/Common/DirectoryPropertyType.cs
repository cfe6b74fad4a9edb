/*
 * Directory property syntaxes with explicit values. Unknown is zero, so an unset field reads as
 * Unknown, and SecuritySensitive stands apart at 100.
 */
namespace Daldalio.Adaxes.Web.Core.Common
{
	public enum DirectoryPropertyType
	{
		Unknown = 0,

		DnString = 1,
		CaseExactString = 2,
		CaseIgnoreString = 3,
		PrintableString = 4,
		NumericString = 5,
		Boolean = 6,
		Integer = 7,
		OctetString = 8,
		UtcTime = 9,
		LargeInteger = 10,
		SecurityDescriptor = 11,
		DnWithBinary = 12,
		DnWithString = 13,
		Timestamp = 14,
		Guid = 15,
		Image = 16,
		Sid = 17,
		UserParameters = 18,
		LogonHours = 19,
		SecuritySensitive = 100
	}
}
