#nullable enable
namespace Daldalio.Adaxes.Backend;

/// <summary>
/// Aliases of configuration containers, as <see cref="BackendInfo.GetContainerPath"/> and the
/// well-known container resolver take them.
/// </summary>
public static class BackendContainerPaths
{
    public const string Reports = "Reports";
    public const string ReportOverviews = "ReportOverviews";
    public const string ReportCategories = "ReportCategories";
    public const string ScheduledTasks = "ScheduledTasks";
}
