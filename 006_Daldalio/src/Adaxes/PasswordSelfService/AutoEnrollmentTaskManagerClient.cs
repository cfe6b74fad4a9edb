/*
 * Schedules AutoEnrollmentTask once a day at 01:00 local time, working out both the first poll and
 * each later poll from the current clock.
 */
namespace Daldalio.Adaxes.PasswordSelfService;

using System;
using Daldalio.Adaxes.Utils;

internal class AutoEnrollmentTaskManagerClient : SingleTaskManagerClient
{
    #region Singletone part

    public static readonly AutoEnrollmentTaskManagerClient Instance = new AutoEnrollmentTaskManagerClient();

    #endregion

    public AutoEnrollmentTaskManagerClient()
        : base(TimeSpan.Zero, TimeSpan.FromMinutes(1))
    {
    }

    public override DateTime FirstPollDateTime
    {
        get
        {
            return CalculateNextLaunchTime(DateTime.Now);
        }
    }

    protected override ITask CreateTask()
    {
        return new AutoEnrollmentTask();
    }

    protected override TimeSpan CalculateNextPollTimeSpan()
    {
        DateTime now = DateTime.Now;
        // Returns the time left until the next 01:00.
        return CalculateNextLaunchTime(now) - now;
    }

    /// <summary>
    /// Worked examples: at 00:30 this gives today at 01:00, and at 14:00 it gives tomorrow at
    /// 01:00. At exactly 01:00 it gives today's 01:00, a zero span. The date comes from
    /// DateTime.Today, which matches now because callers pass DateTime.Now.
    /// </summary>
    private static DateTime CalculateNextLaunchTime(DateTime now)
    {
        DateTime nextLaunch = DateTime.Today.AddHours(1);
        if (nextLaunch < now)
        {
            nextLaunch = nextLaunch.AddDays(1);
        }

        return nextLaunch;
    }
}
