/*
 * Holds the eight syslog severity levels, from 0 (most severe) to 7 (least severe). SyslogMessage
 * encodes them as facility * 8 + severity, so facility 1 with Warning gives 12.
 */
namespace Daldalio.Adaxes.Logging.Syslog
{
	/// <summary>
	/// Defines syslog message severity levels.
	/// </summary>
	internal class SyslogSeverities
	{
		public const int Emergency = 0;
		public const int Alert = 1;
		public const int Critical = 2;
		public const int Error = 3;
		public const int Warning = 4;
		public const int Notice = 5;
		public const int Information = 6;
		public const int Debug = 7;
	}
}
