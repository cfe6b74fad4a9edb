using System;

namespace Daldalio.Adaxes.Models
{
	/// <summary>
	/// This is a copy of ADM_DIRECTORYVALUETYPE_ENUM.
	/// 
	/// Do not modify it!
	/// If changes or extensions are required, regenerate it from the .idl file:
	/// 	make models-enums-idl 
	/// </summary>
	public enum DirectoryValueType
	{
		Unknown = 0,
		DN = 1,
		String = 2,
		/// <summary>
		/// Values 3 to 5 stay defined so stored or interop values still convert; new code uses
		/// String instead.
		/// </summary>
		[Obsolete("String should be used.")]
		CaseIgnoreString = 3,
		[Obsolete("String should be used.")]
		PrintableString = 4,
		[Obsolete("String should be used.")]
		NumericString = 5,
		Boolean = 6,
		Integer = 7,
		Binary = 8,
		DateTime = 9,
		LargeInteger = 10,
		/// <summary>
		/// Values 11 to 13 are not used, so Timestamp stays at 14 to match the source enum.
		/// </summary>
		Timestamp = 14,
		Guid = 15,
		BinaryBlob = 16,
		Sid = 17,
		UserParameters = 18,
		[Obsolete("Binary should be used.")]
		LogonHours = 19,
		M365Licenses = 20,
		MembershipRules = 21,
		RecurrencePattern = 22,
		SecurityDescriptor = 23,
		CaseExactStringWithBriefOctets = 24,
		CaseIgnoreStringWithBriefOctets = 25,
	}
}
