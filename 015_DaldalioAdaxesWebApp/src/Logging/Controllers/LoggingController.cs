/*
 * Returns the details of one audit log record to web interface clients, resolving its initiator
 * and target object into directory keys the client can use. GetLogRecord reads the record through
 * the log manager object, looks the initiator and target up in the directory, and swaps their GUID
 * or SID keys for DN keys when they are found. Failed lookups drop the key but keep the names
 * stored in the record.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Logging;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Logging.Dto;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Logging.Controllers
{
	[AdmAuthorize, ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
	public class LoggingController : ApiController
	{
		private readonly IDirectoryObjectProvider admObjectProvider;
		private readonly IHostApplicationRestrictions hostAppRestrictions;

		public LoggingController(
			IDirectoryObjectProvider admObjectProvider,
			IHostApplicationRestrictions hostAppRestrictions
		)
		{
			if (admObjectProvider == null)
			{
				throw new ArgumentNullException("admObjectProvider");
			}
			if (hostAppRestrictions == null)
			{
				throw new ArgumentNullException("hostAppRestrictions");
			}

			this.admObjectProvider = admObjectProvider;
			this.hostAppRestrictions = hostAppRestrictions;
		}

		/// <summary>
		/// The URL of method is: ~/api/logging/getLogRecord?id={id}.
		/// </summary>
		/// <param name="id">The ObjectGuid of the audit log record.</param>
		/// <returns>The audit log record's details.</returns>
		[HttpGet]
		public async Task<LogRecordDto> GetLogRecord(Guid id)
		{
			var logService = await admObjectProvider.GetWellKnownObjectAsync<IAdaxesServiceLog>(
				WellKnownDirectoryObject.LogManager
			);
			LogRecord logRecord = logService.GetLogRecord(id);

			string initiatorDisplayName = null;
			var isInitiatorScheduledTask = false;
			DirectoryObjectKey initiatorKey = null;
			// Well-known principals are not looked up; their name comes from the record and no
			// initiator key is returned.
			if (WellKnownSecurityPrincipalInfo.IsWellKnown(logRecord.Initiator.ObjectSid))
			{
				initiatorDisplayName = logRecord.Initiator.Name;
			}
			else
			{
				// The GUID key is preferred; the SID is used only when the record holds no GUID.
				if (logRecord.Initiator.ObjectGuid.HasValue)
				{
					initiatorKey = new GuidDirectoryObjectKey(logRecord.Initiator.ObjectGuid.Value);
				}
				else
				{
					initiatorKey = new SidDirectoryObjectKey(logRecord.Initiator.ObjectSid);
				}

				IDirectoryObject initiator = null;
				try
				{
					initiator = await admObjectProvider.GetObjectAsync(initiatorKey);
				}
				catch
				{
					// Any lookup failure clears the key so no link is returned; a lookup that
					// returns null without throwing keeps the GUID or SID key and leaves the
					// display name null.
					initiatorKey = null;
				}

				if (initiator != null)
				{
					initiatorKey = new DNDirectoryObjectKey(initiator.GetObjectDN());
					initiatorDisplayName = initiator.Name.Value;
					// The scheduled-task flag is set only for a found initiator whose class is
					// exactly adm-ScheduledTask.
					isInitiatorScheduledTask = initiator.Class == "adm-ScheduledTask";
				}
			}

			DirectoryObjectKey targetObjectKey = new GuidDirectoryObjectKey(logRecord.TargetObject.ObjectGuid);
			string targetObjectName = logRecord.TargetObject.Name;
			string targetObjectType = logRecord.TargetObject.ObjectType;
			var isTargetObjectNavigating = false;

			IDirectoryObject targetObject = null;
			try
			{
				targetObject = await admObjectProvider.GetObjectAsync(targetObjectKey);
			}
			catch
			{
				// As with the initiator, a failed target lookup drops the key while the record's
				// name and type are still returned.
				targetObjectKey = null;
			}
			if (targetObject != null)
			{
				string targetObjectDn = targetObject.GetObjectDN();
				targetObjectKey = new DNDirectoryObjectKey(targetObjectDn);
				// Navigation needs a type readable in this host; any non-container object or
				// non-backend container qualifies directly, while a backend container qualifies
				// only if its DN lies under the well-known AdaxesObjects DN.
				if (hostAppRestrictions.IsObjectTypeReadable(targetObjectType))
				{
					if (
						targetObjectType != "container" || !targetObject.IsBackendObject
					)
					{
						isTargetObjectNavigating = true;
					}
					else
					{
						var specificDomain = new DN(targetObjectDn);
						var backEndDn = new DN(
							admObjectProvider.GetWellKnownObjectDN(WellKnownDirectoryObject.AdaxesObjects)
						);
						isTargetObjectNavigating = specificDomain.IsDescendantOf(backEndDn);
					}
				}
			}

			var targetObjectDto = new OperationTargetObjectDto(
				targetObjectKey,
				targetObjectName,
				targetObjectType,
				isTargetObjectNavigating
			);

			// The XML description is used whenever it is non-empty, with the plain description as
			// the fallback.
			return new LogRecordDto(
				logRecord.State,
				string.IsNullOrEmpty(logRecord.DescriptionXml)
					? logRecord.Description
					: logRecord.DescriptionXml,
				initiatorKey,
				initiatorDisplayName,
				isInitiatorScheduledTask,
				logRecord.Initiator.Host,
				logRecord.StartTime,
				logRecord.CompleteTime,
				targetObjectDto,
				logRecord.Sender,
				logRecord.OperationTypeNames,
				logRecord.ExecutionLog
			);
		}
	}
}
