/*
 * Declares the configuration section holding the relative distinguished names of the five report
 * containers. Every attribute is optional and falls back to its declared default, so an empty
 * section yields "CN=Reports Root", "CN=Reports" and so on.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Reports;

public class ReportsSettingsSection : ConfigurationSection
{
    public const string SectionPath = "daldalio.adaxes/reports";

    public static ReportsSettingsSection Instance
    {
        // GetSection returns null when the configuration has no section at this path, so callers
        // then get null instead of an instance holding the defaults.
        get { return (ReportsSettingsSection)ConfigurationManager.GetSection(SectionPath); }
    }

    [ConfigurationProperty("rootContainerRdn", IsRequired = false, DefaultValue = "CN=Reports Root")]
    public string RootContainerRdn
    {
        // Values live in the base class's property bag keyed by attribute name, so each string key
        // must match the one in its ConfigurationProperty attribute.
        get { return (string)this["rootContainerRdn"]; }
        set { this["rootContainerRdn"] = value; }
    }

    [ConfigurationProperty("reportsContainerRdn", IsRequired = false, DefaultValue = "CN=Reports")]
    public string ReportsContainerRdn
    {
        get { return (string)this["reportsContainerRdn"]; }
        set { this["reportsContainerRdn"] = value; }
    }

    [ConfigurationProperty("reportOverviewsContainerRdn", IsRequired = false, DefaultValue = "CN=Report Overviews")]
    public string ReportOverviewsContainerRdn
    {
        get { return (string)this["reportOverviewsContainerRdn"]; }
        set { this["reportOverviewsContainerRdn"] = value; }
    }

    [ConfigurationProperty("reportScheduleContainerRdn", IsRequired = false, DefaultValue = "CN=Report Schedule")]
    public string ReportScheduleContainerRdn
    {
        get { return (string)this["reportScheduleContainerRdn"]; }
        set { this["reportScheduleContainerRdn"] = value; }
    }

    [ConfigurationProperty("reportCategoriesContainerRdn", IsRequired = false, DefaultValue = "CN=Categories")]
    public string ReportCategoriesContainerRdn
    {
        get { return (string)this["reportCategoriesContainerRdn"]; }
        set { this["reportCategoriesContainerRdn"] = value; }
    }
}
