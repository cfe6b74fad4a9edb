/*
 * Syslog facility codes as integer constants.
 */
namespace Daldalio.Adaxes.Logging.Syslog;

internal static class SyslogFacilities
{
	/// <summary>
	/// The codes follow the standard syslog facility numbering (RFC 3164).
	/// </summary>
	public const int Kernel = 0;
	public const int User = 1;
	public const int Mail = 2;
	public const int Daemon = 3;
	public const int Auth = 4;
	public const int Syslog = 5;
	public const int Lpr = 6;
	public const int News = 7;
	public const int UUCP = 8;
	public const int Cron = 9;

	/// <summary>
	/// The numbering jumps from 9 to 16: codes 10 to 15 have no constant here, and Local0 to Local7
	/// take 16 to 23.
	/// </summary>
	public const int Local0 = 16;
	public const int Local1 = 17;
	public const int Local2 = 18;
	public const int Local3 = 19;
	public const int Local4 = 20;
	public const int Local5 = 21;
	public const int Local6 = 22;
	public const int Local7 = 23;
}
