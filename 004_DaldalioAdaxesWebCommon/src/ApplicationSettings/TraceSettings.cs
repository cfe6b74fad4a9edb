/*
 * Trace options: tracing is off unless enabled, and FilePath has a default path pattern.
 */
namespace Daldalio.Adaxes.Web.Common.ApplicationSettings
{
    public class TraceSettings
    {
        public bool Enabled { get; set; }
        public string FilePath { get; set; } = "${basedir}/adaxes.webapp.trace.txt";
    }
}
