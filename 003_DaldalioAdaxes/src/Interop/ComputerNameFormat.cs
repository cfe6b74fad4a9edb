namespace Daldalio.Adaxes.Interop
{
	/// <summary>
	/// The computer name kinds of GetComputerNameEx (sysinfoapi.h COMPUTER_NAME_FORMAT).
	/// </summary>
	public enum ComputerNameFormat
	{
		Netbios = 0,
		DnsHostname = 1,
		DnsDomain = 2,
		DnsFullyQualified = 3,
		PhysicalNetbios = 4,
		PhysicalDnsHostname = 5,
		PhysicalDnsDomain = 6,
		PhysicalDnsFullyQualified = 7,
	}
}
