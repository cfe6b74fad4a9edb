/*
 * Puts a time limit on the service. Initialize does nothing while detonationTime is
 * DateTime.MaxValue. Otherwise it checks the state right away and again when a one-shot timer
 * fires after an hour. Each check puts a notice on the service notice board, and its severity
 * depends on how many whole days remain. Once the date is reached, the timer is closed and a
 * pipeline handler starts failing commands that the service did not send.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Timers;

using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Management;
using Timer = System.Timers.Timer;

namespace Daldalio.Adaxes
{
    internal static class BetaTimeBomb
    {
        /// <summary>
        /// DateTime.MaxValue is the sentinel that makes Initialize return early, so no timer,
        /// notice or command blocking is set up.
        /// </summary>
        private static DateTime detonationTime = DateTime.MaxValue;

        private static Timer updateTimer;
        private const int updateTimerInterval = 60 * 60 * 1000; // 1 hour

        private const string noticeId = "66A62576-BE73-4d86-874D-2B4D9FC54D1D";

        // ERROR_CONTEXT_EXPIRED
        private const int errorContextExpired = 1931;

        // At these moments the special notices about
        // service expiration will be shown
        private const int KeepServiceNoticeThreshold = 14;
        private const int WarningNoticeThreshold = 7;
        private const int ErrorNoticeThreshold = 0;

        private static int DaysBeforeDetonation
        {
            get
            {
                // The current time is cut to midnight, and TimeSpan.Days drops the fraction toward
                // zero. For example, with a detonation of 10th 00:00 and now at 8th 15:00, the
                // result is 10th minus 8th, so 2. The value turns zero or negative once the date
                // is reached.
                var now = DateTime.Now;
                var nowDateOnly = new DateTime(now.Year, now.Month, now.Day);
                return (detonationTime - nowDateOnly).Days;
            }
        }

        public static void Initialize()
        {
            if (detonationTime == DateTime.MaxValue)
                return;

            // The timer must exist before UpdateTimeBombState runs below, because on an already
            // expired date that method disables and closes updateTimer.
            updateTimer = new Timer(updateTimerInterval);
            updateTimer.AutoReset = false;

            updateTimer.Elapsed += UpdateTimer_Elapsed;
            updateTimer.Enabled = true;

            UpdateTimeBombState();
            AdmProductInfo.BetaExpirationDate = detonationTime;
        }

        private static void UpdateTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            UpdateTimeBombState();
        }

        private static void UpdateTimeBombState()
        {
            PublishNotice();

            // The handler is added in the same call that closes the timer.
            if (DaysBeforeDetonation <= 0)
            {
                updateTimer.Enabled = false;
                updateTimer.Close();

                // Activate processor for sanctioning of command execution
                PipelineProcessor.SanctionProcessCommand += Pipeline_SanctionProcessCommand;
            }
        }

        private static void PublishNotice()
        {
            var daysBeforeDetonation = DaysBeforeDetonation;

            var noticeBoard = AdmServiceNoticeBoardManager.GetInstance();

            // All branches use the same noticeId, so this deletion removes whatever notice was
            // published earlier. KeyNotFoundException is ignored for the case where no notice
            // exists.
            if (daysBeforeDetonation > KeepServiceNoticeThreshold)
            {
                try
                {
                    noticeBoard.DeleteNotice(noticeId);
                }
                catch (KeyNotFoundException) { }
            }
            else if (daysBeforeDetonation > WarningNoticeThreshold &&
                daysBeforeDetonation <= KeepServiceNoticeThreshold)
            {
                var msg = string.Format(CultureInfo.CurrentCulture,
                    Strings.TimeBombServiceSoonExpireTemplate,
                    daysBeforeDetonation);

                // 8 to 14 days left gives an alert.
                noticeBoard.PublishNotice(msg,
                    Interop.Adsi.ADM_SERVICENOTICETYPE_ENUM.ADM_SERVICENOTICETYPE_ALERT,
                    noticeId, NoticeExtraData);
            }
            else if (daysBeforeDetonation > ErrorNoticeThreshold &&
                daysBeforeDetonation <= WarningNoticeThreshold)
            {
                string msg;
                
                // 1 to 7 days left gives a critical issue. Exactly 1 day uses the fixed "tomorrow"
                // text instead of the day-count template.
                if (daysBeforeDetonation == 1)
                {
                    msg = Strings.TimeBombServiceExpiresTomorrow;
                }
                else
                {
                    msg = string.Format(CultureInfo.CurrentCulture,
                        Strings.TimeBombServiceSoonExpireTemplate,
                        daysBeforeDetonation);
                }

                noticeBoard.PublishNotice(msg,
                    Interop.Adsi.ADM_SERVICENOTICETYPE_ENUM.ADM_SERVICENOTICETYPE_CRITICALISSUE,
                    noticeId, NoticeExtraData);
            }
            else if (daysBeforeDetonation <= ErrorNoticeThreshold)
            {
                // 0 or fewer days left gives the expired message, also as a critical issue.
                noticeBoard.PublishNotice(Strings.TimeBombServiceExpired,
                    Interop.Adsi.ADM_SERVICENOTICETYPE_ENUM.ADM_SERVICENOTICETYPE_CRITICALISSUE, 
                    noticeId, NoticeExtraData);
            }
        }

        private static string NoticeExtraData
        {
            get
            {
                // Fills the template with the detonation date in the current culture's short date
                // pattern ("d") and the website URL.
                return string.Format(CultureInfo.CurrentCulture,
                    Strings.TimeBombServiceNoticeExtraDataTemplate,
                    detonationTime.ToString("d", CultureInfo.CurrentCulture),
                    AdaxesEnvironment.WebsiteUrl);
            }
        }

        private static void Pipeline_SanctionProcessCommand(object source, CommandEventArgs args)
        {
            // Commands the service sends itself are never blocked.
            if (args.Command.Sender == CommandSender.Service)
                return;

            // Commands aimed at a RootDSE path are let through. A null target object does not take
            // this exit.
            if (args.Command.TargetObject != null &&
                args.Command.TargetObject.ObjectInfo.Path.PathType == Adsi.AdsPathType.RootDse)
                return;

            // The command is marked failed with no continuation, and the log entry carries the
            // HRESULT built from Win32 error 1931.
            args.Command.State = Interop.OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE;
            var logEntry = new Adsi.AdmExecutionLogEntry(Interop.ComHresult.FromWin32(errorContextExpired),
                MessageType.Error, Strings.TimeBombServiceExpiredLogMsg, string.Empty);
            args.Command.ExecutionLog.Add(logEntry);
        }
    }
}
