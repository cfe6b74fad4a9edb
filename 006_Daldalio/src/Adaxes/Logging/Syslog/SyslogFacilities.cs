namespace Daldalio.Adaxes.Logging.Syslog;

/// <summary>
/// Syslog facility codes.
/// </summary>
internal static class SyslogFacilities
{
	/// <summary>
	/// Codes 0 to 9 follow the standard syslog facility numbering.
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
	/// Local0 to Local7 are numbered 10 to 17 here, not 16 to 23 as in the syslog standard, so
	/// numbers sent on the wire depend on this table.
	/// </summary>
	public const int Local0 = 10;
	public const int Local1 = 11;
	public const int Local2 = 12;
	public const int Local3 = 13;
	public const int Local4 = 14;
	public const int Local5 = 15;
	public const int Local6 = 16;
	public const int Local7 = 17;
}
