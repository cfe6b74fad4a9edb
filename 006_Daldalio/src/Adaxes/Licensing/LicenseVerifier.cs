/*
 * Runs periodic license checkups on thread-pool timers, publishes license and evaluation details
 * and board notices, and blocks most client commands while the license is violated or evaluation
 * has expired. ScheduleFirstCheck arms a one-shot timer whose callback runs CheckupLicense and
 * then re-arms itself at a random interval; OnLicenseChanged arms a separate short-delay timer for
 * an out-of-turn checkup. CheckupLicense clears old notices, loads the license from the
 * configuration set (falling back to a file beside the service binary), and decides termination
 * through CheckLicenseViolation or CheckEvaluationExpiration. TerminateService copies that
 * decision into the shared terminationInfo and subscribes or unsubscribes
 * Pipeline_SanctionProcessCommand only when the decision flips, so the handler is never added
 * twice.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Models.ServiceConfiguration.Licensing;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using SystemLog = Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Licensing
{
	internal static class LicenseVerifier
	{
		/// <summary>
		/// Guards checkupTimer, which ScheduleFirstCheck creates and the timer callback both
		/// replaces and reschedules.
		/// </summary>
		private static readonly object timerSyncRoot = new object();
		private static System.Threading.Timer checkupTimer;
		/// <summary>
		/// Guards licenseChangedCheckupTimer so that concurrent OnLicenseChanged calls dispose the
		/// previous timer before storing a new one.
		/// </summary>
		private static readonly object licenseChangedTimerSyncRoot = new object();
		private static System.Threading.Timer licenseChangedCheckupTimer;
		/// <summary>
		/// The termination decision shared by checkups and the pipeline handler; it is written only
		/// in TerminateService, under pipelineSubscribeSyncRoot.
		/// </summary>
		private static readonly ServiceTerminationInfo terminationInfo = new ServiceTerminationInfo();
		/// <summary>
		/// Serializes updates to terminationInfo together with adding or removing the sanction
		/// handler, so the stored flag and the subscription stay in step.
		/// </summary>
		private static readonly object pipelineSubscribeSyncRoot = new object();
		
		/// <summary>
		/// Set when a user-limit violation is first recorded, and cleared either once an email is
		/// queued or when the limit is no longer exceeded, so each violation episode in this
		/// process sends at most one email.
		/// </summary>
		private static bool sendEmailNotificationAboutLicenseViolation;
		/// <summary>
		/// Grace period after the recorded violation date; a violation recorded on day 0 terminates
		/// only at checkups later than day 31.
		/// </summary>
		private const int daysToWorkWithLicenseViolation = 31;

		/// <summary>
		/// Pairs a terminate flag with its reason; a new instance means no termination and an empty
		/// reason.
		/// </summary>
		private class ServiceTerminationInfo
		{
			public bool Terminate
			{
				get { return this.terminate; }
			}

			public string Reason
			{
				get { return this.reason; }
			}

			/// <summary>
			/// Sets both values in one call so the flag and its reason are always replaced
			/// together.
			/// </summary>
			public void SetInfo(bool terminateService, string terminationReason)
			{
				this.terminate = terminateService;
				this.reason = terminationReason;
			}

			private bool terminate = false;
			private string reason = string.Empty;
		}

		/// <summary>
		/// Bundles the email data into one object, because the thread-pool work item takes a single
		/// object as its state.
		/// </summary>
		private class LicenseViolationNotificationInfo
		{
			public string Email = string.Empty;
			public string OwnerName = string.Empty;
			public string ViolationDescription = string.Empty;
			public string HowToResolveViolation = string.Empty;
		}

		/// <summary>
		/// Schedules first license checkup.
		/// </summary>
		public static void ScheduleFirstCheck()
		{
			Random randomGen = new Random(DateTime.Now.Millisecond);

			// Spreads the first checkup between 1 and 10 minutes after start; the upper bound of
			// Random.Next is exclusive.
			int newTimerInterval = randomGen.Next(
				LicenseVerifierConstants.CheckupTimerFirstMin,
				LicenseVerifierConstants.CheckupTimerFirstMax);

			lock (timerSyncRoot)
			{
				// One-shot timer (period -1) with null state, which the callback reads as the
				// first checkup before replacing this timer.
				checkupTimer = new System.Threading.Timer(CheckupTimerCallback, null, newTimerInterval,
					-1);
			}
		}

		/// <summary>
		/// Schedules an out-of-turn checkup 5 to 10 seconds later; each call restarts that delay,
		/// so a burst of license changes results in a single checkup.
		/// </summary>
		internal static void OnLicenseChanged()
		{
			Random randomGen = new Random(DateTime.Now.Millisecond);
			int newTimerInterval = randomGen.Next(
				LicenseVerifierConstants.OutOfTurnCheckupDelayMin,
				LicenseVerifierConstants.OutOfTurnCheckupDelayMax);

			lock (licenseChangedTimerSyncRoot)
			{
				// Disposing the earlier timer drops a checkup that has not fired yet, so only the
				// latest request runs.
				if (licenseChangedCheckupTimer != null)
				{
					licenseChangedCheckupTimer.Dispose();
				}

				licenseChangedCheckupTimer = new System.Threading.Timer(OutOfTurnCheckupTimerCallback,
					null,
					newTimerInterval, -1);
			}
		}

		/// <summary>
		/// Supplies the criteria for the accounts that count against the license user limit in
		/// IsUserLimitExceeded.
		/// </summary>
		internal static Criteria BuildEnabledAndNotExpiredUsersCriteria()
		{
			return WellKnownCriteria.AccountsToBeLicensed;
		}

		/// <summary>
		/// Null, zero-length, or a single zero byte all mean no license; LoadLicense turns each of
		/// these into FileNotFoundException, which sends the checkup into evaluation mode.
		/// </summary>
		internal static bool IsEmptyLicense(byte[] licenseBytes)
		{
			return licenseBytes == null
				|| licenseBytes.Length == 0
				|| licenseBytes.Length == 1 && licenseBytes[0] == 0;
		}

		/// <summary>
		/// firstCheckup forces a watcher start; allowSaveSensitiveInfo decides whether violation
		/// and evaluation data are persisted. The first timed checkup and out-of-turn checkups pass
		/// false, while later timed checkups pass true.
		/// </summary>
		private static void CheckupLicense(bool firstCheckup, bool allowSaveSensitiveInfo)
		{
			// Clearing first means the board shows only the notices this checkup publishes again
			// below.
			RemoveAllLicenseRelatedNotices();
			string licenseSoftErrorMessage = string.Empty; // soft error - typically service can continue some operations such as logon, but administrative permissions will not be granted

			AdaxesLicense license = null;
			try
			{
				// attempt to load license
				license = LoadLicense();
			}
			catch (FileNotFoundException)
			{
				// there is no license file - it's okay, we will work in evaluation mode
				Logger.Log(MessageId.LicenseFileNotFound);
			}
			catch (InvalidLicenseException lex)
			{
				// The message becomes the soft error: it is published as a notice, and if
				// evaluation has also expired it turns the status into Violation with this message
				// as the reason.
				licenseSoftErrorMessage = lex.Message;

				// Known messages map to their own log ids; any other message uses the generic id
				// and is passed as a log argument.
				int invalidLicenseMessageId = GetMessageIdForInvalidLicenseException(lex.Message);
				if (invalidLicenseMessageId == MessageId.LicenseError)
				{
					Logger.Log(invalidLicenseMessageId, lex.Message, new SystemLog.LogMessageOptions() { Exception = lex });
				}
				else
				{
					Logger.Log(invalidLicenseMessageId, new SystemLog.LogMessageOptions() { Exception = lex });
				}
			}
			catch (System.Xml.XmlException)
			{
				licenseSoftErrorMessage = LicensingStrings.ErrorInvalidLicenseXml;
				Logger.Log(MessageId.ErrorInvalidLicenseXml);
			}
			catch (Exception ex)
			{
				// Other failures are only logged, and no soft error is set. The license stays
				// null, so the checkup continues in evaluation mode with its normal evaluation
				// notice.
				Logger.Log(MessageId.LicenseError, ex.ToString(), new SystemLog.LogMessageOptions() { Exception = ex });
			}

			// The invalid-license notice is raised only for the soft errors above.
			if (!String.IsNullOrEmpty(licenseSoftErrorMessage))
			{
				((IServiceNoticeBoardPublisher)AdmServiceNoticeBoardManager.GetInstance()).PublishNotice(
					licenseSoftErrorMessage, // text
					ADM_SERVICENOTICETYPE_ENUM.ADM_SERVICENOTICETYPE_CRITICALISSUE, // type
					LicenseVerifierConstants.InvalidLicenseNoticeId, // unique id
					String.Empty);
			}

			// publish license and license-related info
			PublishLicenseInfo( license );
			// if it's a first check, create and start watcher for license file
			if ( firstCheckup
				|| !LicenseWatcher.IsWatching() )
			{
				try
				{
					// A failed start is ignored, and because the condition also checks IsWatching,
					// the next checkup tries again.
					LicenseWatcher.StartWatching();
				}
				catch ( Exception )
				{
				}
			}

			// check license (or evaluation) expiration
			ServiceTerminationInfo termInfo = new ServiceTerminationInfo();
			// Starts from "continue", so only a failed check below can request termination.
			termInfo.SetInfo( false, string.Empty );

			LicensingStatus licensingStatus = LicensingStatus.Ok;
			if ( license != null )
			{
				CheckLicenseViolation( license, allowSaveSensitiveInfo, termInfo );
				if ( termInfo.Terminate )
				{
					licensingStatus = LicensingStatus.Violation;
				}
			}
			else
			{
				// When the license failed to load, this flag suppresses the evaluation-expired
				// notice, which leaves the invalid-license notice as the one explaining the stop.
				bool showEvaluationNotExpiredModeNotice = string.IsNullOrEmpty( licenseSoftErrorMessage );
				CheckEvaluationExpiration( 
					allowSaveSensitiveInfo, 
					showEvaluationNotExpiredModeNotice, 
					termInfo );

				if ( termInfo.Terminate )
				{
					// An expired evaluation combined with a broken license reports Violation and
					// uses the load error as the termination reason, instead of reporting
					// EvaluationExpired.
					if ( !string.IsNullOrEmpty( licenseSoftErrorMessage ) )
					{
						licensingStatus = LicensingStatus.Violation;
						termInfo.SetInfo( true, licenseSoftErrorMessage );
					}
					else
					{
						licensingStatus = LicensingStatus.EvaluationExpired;
					}
				}
			}

			// The status is published before TerminateService, so product info matches the
			// decision that is about to take effect.
			PublishLicenseStatus( licensingStatus );
			
			// check if termination is required, and terminate service or uninstall sanction if needed
			TerminateService( termInfo );
		}

		/// <summary>
		/// Compares by exact string equality with the localized resource texts; null or any other
		/// text returns the generic LicenseError id.
		/// </summary>
		private static int GetMessageIdForInvalidLicenseException(string licenseExceptionMessage)
		{
			if (licenseExceptionMessage != null)
			{
				if (licenseExceptionMessage == LicensingStrings.ErrorInvalidLicenseKey)
				{
					return MessageId.ErrorInvalidLicenseKey;
				}
				else if (licenseExceptionMessage == LicensingStrings.ErrorLicenseNotVerified)
				{
					return MessageId.ErrorLicenseNotVerified;
				}
				else if (licenseExceptionMessage == LicensingStrings.ErrorVersionNotCompatible)
				{
					return MessageId.ErrorVersionNotCompatible;
				}
			}

			return MessageId.LicenseError;
		}

		/// <summary>
		/// Publishes the expiry notice, then enforces the user limit against the violation date
		/// stored in the sensitive info, with a grace period of daysToWorkWithLicenseViolation
		/// days.
		/// </summary>
		private static void CheckLicenseViolation(AdaxesLicense license, bool allowSaveSensitiveInfo, ServiceTerminationInfo termInfo)
		{
			// check license expiration
			AddLicenseExpirationNotice( license );

			int allowedUserNumber = license.AllowedUsersNumber;
			// -1 means unlimited users, so no counting is done and the stored violation date is
			// left unchanged.
			if ( allowedUserNumber == -1 )
			{
				// any number of users allowed
			}
			else
			{
				// unlimited users is not allowed
				LicenseSensitiveInfo lsensInfo = new LicenseSensitiveInfo();
				// Loads the persisted violation date, which the branches below read, set or clear.
				lsensInfo.Load();

				bool userNumberExceeded = false;
				try
				{
					// A failed search counts as not exceeded, which leads to the else branch below
					// clearing the stored violation date when saving is allowed.
					userNumberExceeded = IsUserLimitExceeded( allowedUserNumber );
				}
				catch ( Exception )
				{
				}

				DateTime curUtcTime = DateTime.UtcNow;

				if ( userNumberExceeded )
				{
					// license key user number is exceeded
					DateTime lastUserLimitViolationEvent = lsensInfo.LicenseViolationEventDate;
					// MinValue means no violation has been recorded; the first sighting only
					// records the time and does not terminate.
					if ( lastUserLimitViolationEvent == DateTime.MinValue )
					{
						// if this is the first user limit violation event
						lsensInfo.LicenseViolationEventDate = curUtcTime;
						// The date is persisted only when this checkup is allowed to save
						// sensitive info.
						if ( allowSaveSensitiveInfo )
							lsensInfo.Save();

						sendEmailNotificationAboutLicenseViolation = true;
					}
					else
					{
						bool terminateService;
						// A recorded date in the future is treated as a changed clock and
						// terminates at once.
						if ( lastUserLimitViolationEvent > curUtcTime )
						{
							//broken system time protection - wait till administrator sort it out
							terminateService = true;
						}
						else
						{
							// check if we allowed to work without license just recently
							terminateService = ( lastUserLimitViolationEvent.AddDays( daysToWorkWithLicenseViolation ) < curUtcTime );

							// Notices are published on every checkup that finds the violation.
							// With the date recorded at day 0, a checkup at day 30 warns and keeps
							// running, while one at day 32 terminates.
							NotifyAboutUserNumberViolation(lastUserLimitViolationEvent, license);
						}

						if ( terminateService )
						{
							// License violation time is expired, we have to terminate service
							termInfo.SetInfo( true, LicensingStrings.WarningLicenseViolated );
						}
					}
				}
				else
				{
					// The violation date is reset only when saving is allowed; the email flag is
					// reset on every call.
					if ( allowSaveSensitiveInfo )
					{
						lsensInfo.LicenseViolationEventDate = DateTime.MinValue;
						lsensInfo.Save();
					}
					sendEmailNotificationAboutLicenseViolation = false;
				}
			}
		}

		/// <summary>
		/// Terminates when the clock is earlier than the stored evaluation start, or later than the
		/// start plus DaysInEvaluationPeriod.
		/// </summary>
		private static void CheckEvaluationExpiration(bool allowSaveSensitiveInfo, bool showEvaluationExpiredNotice, ServiceTerminationInfo termInfo)
		{
			LicenseSensitiveInfo lsensInfo = new LicenseSensitiveInfo();
			lsensInfo.Load();

			if ( allowSaveSensitiveInfo )
			{
				lsensInfo.Save();
			}
			
			bool terminateService;
			DateTime curUtcTime = DateTime.UtcNow;

			if ( curUtcTime < lsensInfo.EvaluationStartDate )
			{
				// only-evaluation mode
				// broken system time protection - wait till administrator sort it out
				terminateService = true;
			}
			else
			{
				// only-evaluation mode
				// check if we allowed to work without license just recently
				DateTime evalEndTime = lsensInfo.EvaluationStartDate.AddDays( LicenseVerifierConstants.DaysInEvaluationPeriod );
				// With a start at day 0, the end is day 30, and checkups after that point set
				// terminateService.
				terminateService = ( evalEndTime < curUtcTime );

				// A running evaluation always goes to the notice method, which decides from the
				// days left; an expired one goes there only when the caller allows it.
				if ( !terminateService
					|| showEvaluationExpiredNotice )
				{
					AddEvaluationPeriodNotice( evalEndTime );
				}
			}

			if ( terminateService )
			{
				// License violation time is expired, we have to terminate service
				termInfo.SetInfo( true, LicensingStrings.LicenseEvaluationExpired );
			}
		}

		/// <summary>
		/// Parse errors from LoadFromXml propagate to CheckupLicense, which handles
		/// InvalidLicenseException and XmlException separately from other failures.
		/// </summary>
		private static AdaxesLicense LoadLicense()
		{
			IAdmObject configSetObj =
				AdmObjectBinder.BindToObject(
					AdmConfigurationSetSettings.ConfigurationSetSettingsPath,
					null,
					false,
					null );

			byte[] licenseBytes = configSetObj.GetAttributeValue<byte[]>( "adm-LicenseInfo", null, false );

            // Only a missing attribute triggers the file fallback; an attribute holding an empty
            // value is not replaced and is treated as no license below.
            if (licenseBytes == null)
            {
                string licenseFilePath = BuildLicensePath();

                // try to bind to license file
                if ( File.Exists( licenseFilePath ) )
                {
                    using ( Stream fileStream = new FileStream( licenseFilePath, FileMode.Open, FileAccess.Read ) )
                    using ( BinaryReader reader = new BinaryReader( fileStream ) )
                    {
                        licenseBytes = reader.ReadBytes( (int)fileStream.Length );
                    }

                    // save license from file to configuration set
                    configSetObj.Put("adm-LicenseInfo", licenseBytes);
                    // Writes the copied bytes into the configuration set, so later loads read the
                    // attribute instead of the file.
                    configSetObj.SetInfoEx(new string[] { "adm-LicenseInfo" });
                }
            }

			if (licenseBytes == null || IsEmptyLicense(licenseBytes))
			{
				throw new FileNotFoundException();
			}

			using ( Stream memStream = new MemoryStream( licenseBytes ) )
			{
				AdaxesLicense license = new AdaxesLicense();
				license.LoadFromXml( memStream );
				return license;
			}
		}

		/// <summary>
		/// Resolves to License\license.admlic under the service's base directory.
		/// </summary>
		private static string BuildLicensePath()
		{
			return Path.Combine( Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "License" ), "license.admlic" );
		}

		/// <summary>
		/// MinValue means the license never expires; otherwise a notice is published from 13 whole
		/// days before expiry onward.
		/// </summary>
		private static void AddLicenseExpirationNotice(AdaxesLicense license)
		{
			if (license.ExpireDate == DateTime.MinValue)
			{
				return;
			}

			DateTime curUtcTime = DateTime.UtcNow;
			int daysLeft;
			if (license.ExpireDate < curUtcTime)
			{
				daysLeft = -1;
			}
			else
			{
				// The cast truncates toward zero: 13.9 days gives 13 and shows a notice, while
				// 14.2 days gives 14 and returns.
				daysLeft = (int) (license.ExpireDate - curUtcTime).TotalDays;
			}

			if (daysLeft > 13)
			{
				return;
			}

			string title;
			ADM_SERVICENOTICETYPE_ENUM notifType;
			MessageType msgType;
			int messageId;
			object arg = null;
			if (license.ExpireDate < curUtcTime)
			{
				title = LicensingStrings.LicenseKeyExpired;
				notifType = ADM_SERVICENOTICETYPE_ENUM.ADM_SERVICENOTICETYPE_CRITICALISSUE;
				msgType = MessageType.Error;
				messageId = MessageId.LicenseExpired;
			}
			else
			{
				// Fewer than 6 whole days is critical: 5.9 days gives 5 and is critical, while 6.5
				// days gives 6 and is an alert.
				notifType = daysLeft < 6
					? ADM_SERVICENOTICETYPE_ENUM.ADM_SERVICENOTICETYPE_CRITICALISSUE
					: ADM_SERVICENOTICETYPE_ENUM.ADM_SERVICENOTICETYPE_ALERT;

				msgType = daysLeft < 6
					? MessageType.Error
					: MessageType.Warning;

				string timeLeftString = LicenseVisualPresenter.GetTimeSpanLeftString(license.ExpireDate);

				title = string.Format( CultureInfo.CurrentCulture,
					LicensingStrings.LicenseSoonExpireTemplate,
					timeLeftString );
				messageId = MessageId.LicenseSoonExpiring;
				arg = timeLeftString;
			}

			((IServiceNoticeBoardPublisher)AdmServiceNoticeBoardManager.GetInstance()).PublishNotice( title, notifType, LicenseVerifierConstants.ExpireNoticeId,
				LicenseVisualPresenter.BuildLicenseInfo( license, true ) );
			LogLicenseNotice( messageId, arg, new SystemLog.LogMessageOptions() { MessageType = msgType } );
		}

		/// <summary>
		/// Publishes from 6 whole days before the evaluation end until shortly after it ends; the
		/// cast truncates toward zero, so 1.5 days past the end gives -1 and is still shown, while
		/// 2 days past gives -2 and is skipped.
		/// </summary>
		private static void AddEvaluationPeriodNotice(DateTime evaluationEndDate)
		{
			DateTime curUtcTime = DateTime.UtcNow;
			int daysLeft = (int) (evaluationEndDate - curUtcTime).TotalDays;

			if ( daysLeft > 6 )
			{
				return;
			}

			if ( daysLeft <= -2 )
			{
				return;
			}

			string title;
			int messageId;
			object arg = null;
			// The time comparison, not daysLeft, picks the wording, because daysLeft is 0 for up
			// to a day on either side of the end.
			if ( evaluationEndDate > curUtcTime )
			{
				string timeLeftString = LicenseVisualPresenter.GetTimeSpanLeftString( evaluationEndDate );
				
				title = string.Format( CultureInfo.CurrentCulture,
					LicensingStrings.LicenseEvaluationSoonExpireTemplate,
					timeLeftString );
				messageId = MessageId.EvaluationSoonExpiring;
				arg = timeLeftString;
			}
			else
			{
				title = LicensingStrings.LicenseEvaluationExpired;
				messageId = MessageId.EvaluationExpired;
			}

			((IServiceNoticeBoardPublisher)AdmServiceNoticeBoardManager.GetInstance()).PublishNotice( title,
				(daysLeft > 1) ? ADM_SERVICENOTICETYPE_ENUM.ADM_SERVICENOTICETYPE_ALERT : ADM_SERVICENOTICETYPE_ENUM.ADM_SERVICENOTICETYPE_CRITICALISSUE,
				LicenseVerifierConstants.EvaluationNoticeId,
				String.Empty );

			// Matches the notice type above: more than 1 whole day left is a warning, and anything
			// else is an error.
			MessageType msgType = daysLeft > 1 ? MessageType.Warning : MessageType.Error;
			LogLicenseNotice( messageId, arg, new SystemLog.LogMessageOptions() { MessageType = msgType } );
		}

		/// <summary>
		/// Uses the overload without an argument when arg is null, so messages that take no
		/// argument are logged without one.
		/// </summary>
		private static void LogLicenseNotice(int messageId, object arg, SystemLog.LogMessageOptions options)
		{
			if (arg == null)
			{
				Logger.Log(messageId, options);
			}
			else
			{
				Logger.Log(messageId, arg, options);
			}
		}

		/// <summary>
		/// The deadline is the recorded violation date plus the grace days; before it, the notice
		/// gives the time left, and after it, the notice says the license is violated.
		/// </summary>
		private static void NotifyAboutUserNumberViolation(DateTime firstViolationEventDate, AdaxesLicense license)
		{
			DateTime nextLicenseVerificationTime = firstViolationEventDate.AddDays( daysToWorkWithLicenseViolation );
			DateTime curUtcTime = DateTime.UtcNow;
			string title;

			int messageId;
			object arg = null;
			if ( nextLicenseVerificationTime < curUtcTime )
			{
				title = LicensingStrings.WarningLicenseViolated;
				messageId = MessageId.ErrorLicenseViolation;
			}
			else
			{
				string timeSpanLeft = LicenseVisualPresenter.GetTimeSpanLeftString(nextLicenseVerificationTime);
				title = string.Format( CultureInfo.CurrentCulture,
					LicensingStrings.WarningLicenseViolatedWithinSpanTemplate,
					timeSpanLeft );
				
				messageId = MessageId.WarningLicenseViolation;
				arg = timeSpanLeft;
			}

			((IServiceNoticeBoardPublisher)AdmServiceNoticeBoardManager.GetInstance()).PublishNotice( title,
				ADM_SERVICENOTICETYPE_ENUM.ADM_SERVICENOTICETYPE_CRITICALISSUE,// always error 
				LicenseVerifierConstants.ViolationNoticeId,
				LicenseVisualPresenter.BuildLicenseInfo( license, true ) );

			if (arg == null)
			{
				Logger.Log(messageId);
			}
			else
			{
				Logger.Log(messageId, arg);
			}

			// The flag is cleared before sending, so later checkups in the same episode send no
			// further email.
			if ( sendEmailNotificationAboutLicenseViolation )
			{
				sendEmailNotificationAboutLicenseViolation = false;
				// In the email, the notice title fills the violation description and this
				// formatted text fills the resolution part.
				string violationDesription = String.Format( CultureInfo.CurrentCulture,
					Strings.LicenseViolationResolveUserNumberTemplate,
					AdaxesEnvironment.ProductName,
					AdaxesEnvironment.WaysToBuyUrl );
				SendLicenseViolationEmailNotification(
					license.Email,
					license.OwnerName,
					title,
					violationDesription
					);
			}
		}

		/// <summary>
		/// Each deletion ignores KeyNotFoundException, so a notice that was never published does
		/// not stop the others from being removed.
		/// </summary>
		private static void RemoveAllLicenseRelatedNotices()
		{
			IServiceNoticeBoardPublisher serviceNoticePublisher = AdmServiceNoticeBoardManager.GetInstance();
			
			try
			{
				serviceNoticePublisher.DeleteNotice( LicenseVerifierConstants.ExpireNoticeId );
			}
			catch ( KeyNotFoundException )
			{
			}

			try
			{
				serviceNoticePublisher.DeleteNotice( LicenseVerifierConstants.ViolationNoticeId );
			}
			catch ( KeyNotFoundException )
			{
			}

			try
			{
				serviceNoticePublisher.DeleteNotice( LicenseVerifierConstants.EvaluationNoticeId );
			}
			catch ( KeyNotFoundException )
			{
			}

			try
			{
				serviceNoticePublisher.DeleteNotice(LicenseVerifierConstants.InvalidLicenseNoticeId);
			}
			catch (KeyNotFoundException)
			{
			}
		}

		/// <summary>
		/// Counts search results for licensed accounts, skipping those the cache marks unmanaged,
		/// and stops early: with a limit of 100 it returns true at the 101st counted account.
		/// Results that are null or lack objectSid are counted.
		/// </summary>
		private static bool IsUserLimitExceeded(int userLimit)
		{
			DirectorySearcher searcher =
				DirectorySearcherBuilder.Everywhere()
					.DoNotCacheResults()
					.AddPropertiesToLoad( new string[] { "objectSid" } )
					.Criteria( BuildEnabledAndNotExpiredUsersCriteria() )
					.Build();
			int count = 0;
			foreach ( AdmSearchResult sr in searcher )
			{
				bool isUnmanagedAccount = false;
				if ( (sr != null) && sr.Properties.Contains( "objectSid" ) )
				{
					byte[] objectSid = (byte[])sr.Properties["objectSid"].Value;
					// here 0 is offset to render byte array into sid.
					// sid is the first property in multi-valued property and goes first
					Sid sid = new Sid( objectSid, 0 );
					isUnmanagedAccount = UnmanagedAccountsCache.Instance.IsAccountUnmanaged( sid );
				}

				if (!isUnmanagedAccount)
				{
					count++;
				}
    
				// in order to release COM object allocated for each result during enumeration process
				if ( count % 10 == 0 )
				{
					Thread.Sleep( 0 );
				}

				// The comparison is strict, so a count equal to the limit is still within it.
				if ( userLimit < count )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Subscribes only on a change from not-terminated to terminated, and unsubscribes only on
		/// the reverse change.
		/// </summary>
		private static void TerminateService(ServiceTerminationInfo termInfo)
		{
			lock ( pipelineSubscribeSyncRoot )
			{
				bool wasTerminated = terminationInfo.Terminate;

				terminationInfo.SetInfo( termInfo.Terminate, termInfo.Reason );

				if ( termInfo.Terminate != wasTerminated )
				{
					if ( termInfo.Terminate )
					{
						PipelineProcessor.SanctionProcessCommand += Pipeline_SanctionProcessCommand;
					}
					else
					{
						PipelineProcessor.SanctionProcessCommand -= Pipeline_SanctionProcessCommand;
					}
				}
			}
		}

		/// <summary>
		/// Fills the product info shown to clients. In evaluation mode the max user count is -1,
		/// and the text gives the end date and the time left, or an expired message.
		/// </summary>
		private static void PublishLicenseInfo(AdaxesLicense license)
		{
			if ( license != null )
			{
				AdmProductInfo.LicenseInfoText = LicenseVisualPresenter.BuildLicenseInfo( license, false );
				AdmProductInfo.LicenseInfoTextHtml = LicenseVisualPresenter.BuildLicenseInfo( license, true );
                AdmProductInfo.LicenseMaxAllowedUsers = license.AllowedUsersNumber;
			}
			else
			{
                AdmProductInfo.LicenseMaxAllowedUsers = -1;
				// license is not specified, we are in evaluation mode
				LicenseSensitiveInfo lsensInfo = new LicenseSensitiveInfo();
				lsensInfo.Load();
				DateTime evalStartTime = lsensInfo.EvaluationStartDate;

				AdmProductInfo.EvaluationStartDate = evalStartTime;

				DateTime evalEndTime = evalStartTime.AddDays( LicenseVerifierConstants.DaysInEvaluationPeriod );

				AdmProductInfo.EvaluationEndDate = evalEndTime;

				DateTime curUtcTime = DateTime.UtcNow;
				if ( evalEndTime > curUtcTime )
				{
					DateTime evalEndLocalTime = evalEndTime.ToLocalTime();
					// Formats the end as a short date in local time with the current culture.
					string endDateString = evalEndLocalTime.ToString( "d", DateTimeFormatInfo.CurrentInfo );
					
					string timeSpanLeft = LicenseVisualPresenter.GetTimeSpanLeftString( evalEndTime );
					AdmProductInfo.LicenseInfoText = String.Format(
						CultureInfo.CurrentCulture,
						LicensingStrings.EvalCopyLicenseInfoTemplate,
						endDateString,
						timeSpanLeft );

					AdmProductInfo.LicenseInfoTextHtml = String.Format(
						CultureInfo.CurrentCulture,
						LicensingStrings.EvalCopyLicenseInfoHtmlTemplate,
						endDateString,
						timeSpanLeft );

				}
				else
				{
					AdmProductInfo.LicenseInfoText = LicensingStrings.EvaluationCopyExpired;
					AdmProductInfo.LicenseInfoTextHtml = LicensingStrings.EvaluationCopyExpiredHtml;
				}
			}

			if (license != null)
			{
				AdmProductInfo.UpdateDataForCheckForUpdates(license.UpgradeProtectionEndingDate, license.ProductVersion);
			}
			else
			{
				// With no license there is no upgrade protection date and the version is 0.0.
				AdmProductInfo.UpdateDataForCheckForUpdates(DateTime.MinValue, new Version(0, 0));
			}
		}

		private static void PublishLicenseStatus(Models.ServiceConfiguration.Licensing.LicensingStatus status)
		{
			AdmProductInfo.LicensingStatus = status;
		}

		/// <summary>
		/// Drops the request when the address or the description is empty; otherwise it queues the
		/// send on the thread pool, so the checkup does not wait on mail delivery.
		/// </summary>
		private static void SendLicenseViolationEmailNotification(string emailAddress, string ownerName, string violationDescription, string howToResolveViolation)
		{
			if ( string.IsNullOrEmpty( emailAddress ) )
			{
				return;
			}

			if ( string.IsNullOrEmpty( violationDescription ) )
			{
				return;
			}

			LicenseViolationNotificationInfo notInfo = new LicenseViolationNotificationInfo()
			{
				Email = emailAddress,
				OwnerName = ownerName,
				ViolationDescription = violationDescription,
				HowToResolveViolation = howToResolveViolation
			};
			ThreadPool.QueueUserWorkItem( SendLicenseViolationEmailNotificationThreadProc, notInfo );
		}

		private static void SendLicenseViolationEmailNotificationThreadProc(object info)
		{
			if ( info == null )
			{
				return;
			}
			LicenseViolationNotificationInfo notInfo = (LicenseViolationNotificationInfo) info;

			if ( string.IsNullOrEmpty( notInfo.Email ) )
			{
				return;
			}
			
			// An address made only of whitespace becomes empty after trimming and is dropped.
			string emailAddress = notInfo.Email.Trim();
			if ( string.IsNullOrEmpty( emailAddress ) )
			{
				return;
			}

			if ( string.IsNullOrEmpty( notInfo.ViolationDescription ) )
			{
				return;
			}

			string ownerName = notInfo.OwnerName;
			if ( string.IsNullOrEmpty( ownerName ) )
			{
				ownerName = Strings.LicenseViolationEmailDefaultOwner;
			}

			try
			{
				// Formats with the invariant culture, unlike the notice texts, which use the
				// current culture.
				string msgText = string.Format( CultureInfo.InvariantCulture,
					Strings.LicenseViolationTextTemplate,
					ownerName, 
					notInfo.ViolationDescription, 
					notInfo.HowToResolveViolation, 
					AdaxesEnvironment.ProductName );

				MailerFactory.Instance.Create().Send( emailAddress,
					Strings.LicenseViolationEmailSubject,
					msgText,
					null,
					null );
			}
			catch ( Exception ex )
			{
				// Send failures are logged with the address and not retried.
				Logger.Log(MessageId.LicenseViolationEmailFailed, emailAddress, new SystemLog.LogMessageOptions()
				{
					Exception = ex
				});
			}
		}

		/// <summary>
		/// Lets through commands sent by the service, commands on RootDSE, search, search-result
		/// and license-setting operations on the configuration set settings object, and sign-in.
		/// Any other command fails while termination is in effect.
		/// </summary>
		private static void Pipeline_SanctionProcessCommand(object source, Daldalio.Adaxes.CommandPipeline.CommandEventArgs args)
		{
			if (args.Command.Sender == Daldalio.Adaxes.CommandPipeline.CommandSender.Service)
			{
				return;
			}

			if (args.Command.TargetObject != null)
			{
				if (args.Command.TargetObject.ObjectInfo.Path.PathType == AdsPathType.RootDse)
				{
					return;
				}
			}

			// skip activity on this objects, quiet operation, 'get adaxes license-related info' e.g.
			if (args.Command.TargetObject != null && args.Command.Action != null)
			{
				if (args.Command.Action.IsOperationOfType(args.Command.TargetObject, "search")
					|| args.Command.Action.IsOperationOfType(args.Command.TargetObject, "process search results")
					|| args.Command.Action.IsOperationOfType(args.Command.TargetObject, "set adaxes license"))
				{
					if (string.Compare(args.Command.TargetObject.Class, "adm-ConfigurationSetSettings", StringComparison.OrdinalIgnoreCase) == 0)
					{
						return;
					}
				}

				if (args.Command.Action.IsOperationOfType(args.Command.TargetObject, "sign in"))
				{
					return;
				}
			}

			ServiceTerminationInfo localTermInfo = new ServiceTerminationInfo();
			// Works on a copy of the shared flag and reason, read without taking the lock.
			localTermInfo.SetInfo( terminationInfo.Terminate, terminationInfo.Reason );

			if ( !localTermInfo.Terminate )
			{
				return;
			}

			// terminate service
			string reason = localTermInfo.Reason;
			if (string.IsNullOrEmpty(reason))
			{
				reason = LicensingStrings.UnknownServiceTerminationReason;
			}

			// Fails the command without continuation and adds an error entry that carries the
			// termination reason.
			args.Command.State = Daldalio.Adaxes.Interop.OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE;

			AdmExecutionLogEntry execLogEntry = new AdmExecutionLogEntry(
				unchecked((int)0x80004025), MessageType.Error, reason, string.Empty);

			args.Command.ExecutionLog.Add(execLogEntry);
		}

		/// <summary>
		/// Null state marks the first run; that run does not save sensitive info and swaps in a new
		/// timer. Exceptions are swallowed so that rescheduling in finally always happens.
		/// </summary>
		private static void CheckupTimerCallback(object state)
		{
			try
			{
				bool firstCheckup = state == null;
				bool allowSaveSensitiveInfo = !firstCheckup;
				CheckupLicense( firstCheckup, allowSaveSensitiveInfo );
			}
			catch ( Exception )
			{
			}
			finally
			{
				// arrange next licensing service checkup
				int newTimerInterval;
				lock (timerSyncRoot)
				{
					newTimerInterval = new Random(DateTime.Now.Millisecond).Next(
						LicenseVerifierConstants.CheckupTimerMin,
						LicenseVerifierConstants.CheckupTimerMax);
				}


				// schedule next timer
				if ( state == null )
				{
					// it's first time timer triggered, we have to create it
					lock ( timerSyncRoot )
					{
						// The new timer carries true as its state, so every later callback takes
						// the Change branch below.
						checkupTimer.Dispose();
						checkupTimer = new System.Threading.Timer( CheckupTimerCallback,
							true,
							newTimerInterval, -1 );
					}
				}
				else
				{
					// reschedule time start event
					lock ( timerSyncRoot )
					{
						// Re-arms the same one-shot timer for another 45 minutes to 10 hours.
						checkupTimer.Change( newTimerInterval, -1 );
					}
				}
			}
		}

		/// <summary>
		/// Runs a checkup that neither saves sensitive info nor reschedules anything; exceptions
		/// are swallowed.
		/// </summary>
		private static void OutOfTurnCheckupTimerCallback(object state)
		{
			try
			{
				CheckupLicense( false, false );
			}
			catch ( Exception )
			{
			}
		}
	}

	/// <summary>
	/// All timer values are in milliseconds.
	/// </summary>
	internal static class LicenseVerifierConstants
	{
		/// <summary>
		/// The first checkup comes 60,000 to 600,000 ms after the service starts.
		/// </summary>
		internal const int CheckupTimerFirstMin = 1 * 60 * 1000;
		internal const int CheckupTimerFirstMax = 10 * 60 * 1000;

		internal const int CheckupTimerMin = 45 * 60 * 1000;//45 min
		internal const int CheckupTimerMax = 10 * 60 * 60 * 1000;//10 hours
		internal const int OutOfTurnCheckupDelayMin = 5 * 1000;//5 sec
		internal const int OutOfTurnCheckupDelayMax = 10 * 1000;//10 sec

		internal static DateTime ReleaseDate = new DateTime(2026, 10, 22);

		/// <summary>
		/// Fixed keys for the board notices; RemoveAllLicenseRelatedNotices uses them to delete
		/// what earlier checkups published.
		/// </summary>
		internal static string ExpireNoticeId
		{
			get { return "14EBCC90-3D17-4e59-8E61-5E0EBF461044"; }
		}

		internal static string ViolationNoticeId
		{
			get { return "1CDFB54D-B183-4edb-B50A-B17A3D16DA73"; }
		}

		internal static string EvaluationNoticeId
		{
			get { return "A954E54B-55CE-4822-BDC4-5CFABEEA3672"; }
		}

		internal static string InvalidLicenseNoticeId
		{
			get { return "3955F49B-1043-441b-839C-50CBD4826898"; }
		}

		/// <summary>
		/// Added to the stored evaluation start date to get the evaluation end, in both
		/// CheckEvaluationExpiration and PublishLicenseInfo.
		/// </summary>
		public const int DaysInEvaluationPeriod = 30;
	}
}
