/*
 * Settings for the web UI, with Key as their section name. Trace starts as a new TraceSettings
 * instead of null.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.ApplicationSettings
{
    public class AppSettings
    {
        public const string Key = "adaxes.web.ui";

        public Guid? AdaxesConfigurationSetId { get; set; }

        public string LookupServiceDomainName { get; set; }

        public TraceSettings Trace { get; set; } = new();
    }
}
