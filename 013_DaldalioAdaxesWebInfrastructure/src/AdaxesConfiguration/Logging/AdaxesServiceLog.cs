/*
 * Reads operation log records by id and turns them into DTOs. The initiator and target object are
 * resolved to directory objects where possible, and otherwise marked as well-known principals or
 * unavailable objects. The work is done in two passes. PreCreateLogRecordDto first fills
 * everything it can and collects into a shared set the GUID keys that still need a lookup. One
 * batched call to the key resolver then resolves all collected keys, and FillMissingObjects
 * completes the initiator and object fields that were left null. The result array is aligned index
 * by index with the requested ids.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.OperationExecution;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Logging;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Logging.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Infrastructure.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Logging
{
    [ServiceRegistration(typeof(IAdaxesServiceLog))]
    public class AdaxesServiceLog : DirectoryObject<IAdmServiceLog>, IAdaxesServiceLog
    {
        private readonly IDirectoryObjectKeyResolver keyResolver;

        public AdaxesServiceLog(IAdmTop adaptee, AdmTopAdapterContext context, IDirectoryObjectKeyResolver keyResolver)
            : base(adaptee, context)
        {
            this.keyResolver = keyResolver;
        }

        /// <summary>
        /// Throws ItemNotFoundException if the record does not exist, instead of returning null.
        /// </summary>
        public LogRecordDto GetLogRecord(Guid id, CreateDirectoryObjectDtoParameters createObjParams)
        {
            LogRecordDto[] resultList = GetLogRecords([id], createObjParams);
            if (resultList[0] == null)
                throw new ItemNotFoundException(Strings.LogRecordNotFound);
            return resultList[0];
        }

        public LogRecordDto[] GetLogRecords(Guid[] ids, CreateDirectoryObjectDtoParameters createObjParams)
        {
            ExceptionHelper.ThrowIfNull(ids, nameof(ids));
            ExceptionHelper.ThrowIfNull(createObjParams, nameof(createObjParams));

            // Kept parallel to ids: index i holds the DTO for ids[i], or null when the log has no
            // record with that id.
            LogRecordDto[] result = new LogRecordDto[ids.Length];
            // The raw records are kept so that the second pass can read the initiator and target
            // GUIDs again.
            IAdmLogRecord[] admRecords = new IAdmLogRecord[ids.Length];
            // A set, so a user who appears in many records, or is both initiator and target, is
            // resolved only once.
            HashSet<DirectoryObjectKey> keysToResolve = [];
            IAdmLog admLog = Adaptee.GeneralLog.Log;

            for (int i = 0; i < ids.Length; i++)
            {
                Guid id = ids[i];
                admRecords[i] = admLog.GetLogRecord(id.ToString());
                if (admRecords[i] == null)
                    continue;
                result[i] = PreCreateLogRecordDto(admRecords[i], keysToResolve);
            }
            // No keys means every DTO already has its initiator and object, because
            // PreCreateLogRecordDto leaves a field null only when it adds a key.
            if (keysToResolve.Count == 0)
                return result;

            // All records share one resolver call, which avoids a directory lookup per record.
            IDictionary<DirectoryObjectKey, DirectoryObjectDto> resolvedMap = keyResolver.ResolveObjectKeys(keysToResolve.ToArray(), createObjParams, true);
            for (int i = 0; i < result.Length; i++)
            {
                LogRecordDto record = result[i];
                if (record == null)
                    continue;
                FillMissingObjects(record, admRecords[i], resolvedMap);
            }
            return result;
        }

        /// <summary>
        /// Leaves Initiator or Object null exactly when a GUID key was queued for it, and
        /// FillMissingObjects relies on that to know what to fill.
        /// </summary>
        private LogRecordDto PreCreateLogRecordDto(IAdmLogRecord admRecord, HashSet<DirectoryObjectKey> keysToResolve)
        {
            LogRecordObjectDto initiator = null;
            Sid sid = new(admRecord.Initiator.Sid);
            // A well-known SID is shown as a well-known principal by its SID string, and no lookup
            // is queued for it.
            if (WellKnownSecurityPrincipalInfo.IsWellKnown(sid))
            {
                initiator = new LogRecordObjectDto
                {
                    Kind = LogRecordObjectKind.WellKnownPrincipal,
                    Value = sid.ToString()
                };
            }
            else
            {
                Guid? initiatorGuid = ParseGuid(admRecord.Initiator.Guid);
                if (initiatorGuid.HasValue)
                {
                    GuidDirectoryObjectKey initiatorKey = new(initiatorGuid.Value);
                    keysToResolve.Add(initiatorKey);
                }
                else
                {
                    // No usable GUID means the initiator cannot be looked up, so the name and
                    // class stored in the log are used directly.
                    initiator = new LogRecordObjectDto
                    {
                        Kind = LogRecordObjectKind.UnavailableObject,
                        Value = new LogRecordUnavailableObjectDto
                        {
                            DisplayName = admRecord.Initiator.Name,
                            ObjectType = admRecord.Initiator.ObjectClass
                        }
                    };
                }
            }

            LogRecordObjectDto dirObject = null;
            Guid? targetGuid = ParseGuid(admRecord.TargetObjectGuid);
            if (targetGuid.HasValue)
            {
                GuidDirectoryObjectKey initiatorKey = new(targetGuid.Value);
                keysToResolve.Add(initiatorKey);
            }
            else
            {
                dirObject = new LogRecordObjectDto
                {
                    Kind = LogRecordObjectKind.UnavailableObject,
                    Value = new LogRecordUnavailableObjectDto
                    {
                        DisplayName = admRecord.TargetObjectName,
                        ObjectType = admRecord.TargetObjectType
                    }
                };
            }

            OperationReasonDto reason = null;
            // The operation reason is attached only when the record has one; otherwise it stays
            // null.
            if (admRecord.OperationReason != null)
            {
                reason = new OperationReasonDto
                {
                    Value = admRecord.OperationReason,
                    Label = admRecord.OperationReasonLabel
                };
            }

            return new LogRecordDto
            {
                ResultType = Context.AdsiConvert.ToResultType(admRecord.State),
                Description = admRecord.Description,
                DescriptionXml = admRecord.DescriptionXml,
                Initiator = initiator,
                InitiatorHost = admRecord.Initiator.LogonComputer,
                StartTime = admRecord.StartTime,
                CompleteTime = admRecord.CompletionTime,
                Object = dirObject,
                Sender = admRecord.CommandSender,
                OperationTypeNames = (string[])admRecord.GetOperationTypes(),
                OperationReason = reason,
                ExecutionLog = Context.AdsiConvert.CreateMessagesFromExecutionLog(admRecord.GetExecutionLog()).ToArray()
            };
        }

        /// <summary>
        /// Fills only the fields that are still null. When a lookup finds nothing or returns null,
        /// the object is marked unavailable and keeps its GUID together with the name and type
        /// stored in the log.
        /// </summary>
        private void FillMissingObjects(LogRecordDto record, IAdmLogRecord admRecord, IDictionary<DirectoryObjectKey, DirectoryObjectDto> resolvedMap)
        {
            if (record.Initiator == null)
            {
                Guid? initiatorGuid = ParseGuid(admRecord.Initiator.Guid);
                // The GUID is parsed again from the raw record, since the first pass kept only the
                // key, not which field it was queued for.
                if (initiatorGuid.HasValue && resolvedMap.TryGetValue(new GuidDirectoryObjectKey(initiatorGuid.Value), out DirectoryObjectDto initiatorObj) && initiatorObj != null)
                {
                    record.Initiator = new LogRecordObjectDto
                    {
                        Kind = LogRecordObjectKind.DirectoryObject,
                        Value = initiatorObj
                    };
                }
                else
                {
                    record.Initiator = new LogRecordObjectDto
                    {
                        Kind = LogRecordObjectKind.UnavailableObject,
                        Value = new LogRecordUnavailableObjectDto
                        {
                            Guid = initiatorGuid,
                            DisplayName = admRecord.Initiator.Name,
                            ObjectType = admRecord.Initiator.ObjectClass
                        }
                    };
                }
            }

            if (record.Object == null)
            {
                Guid? targetGuid = ParseGuid(admRecord.TargetObjectGuid);
                if (targetGuid.HasValue && resolvedMap.TryGetValue(new GuidDirectoryObjectKey(targetGuid.Value), out DirectoryObjectDto dirObj) && dirObj != null)
                {
                    record.Object = new LogRecordObjectDto
                    {
                        Kind = LogRecordObjectKind.DirectoryObject,
                        Value = dirObj
                    };
                }
                else
                {
                    record.Object = new LogRecordObjectDto
                    {
                        Kind = LogRecordObjectKind.UnavailableObject,
                        Value = new LogRecordUnavailableObjectDto
                        {
                            Guid = targetGuid,
                            DisplayName = admRecord.TargetObjectName,
                            ObjectType = admRecord.TargetObjectType
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Returns null for a null or empty string, for text that cannot be parsed, and for
        /// Guid.Empty, so in all three cases the object is treated as having no GUID.
        /// </summary>
        private static Guid? ParseGuid(string str)
        {
            if (string.IsNullOrEmpty(str))
                return null;
            if (!Guid.TryParse(str, out Guid guid) || guid == Guid.Empty)
                return null;
            return guid;
        }
    }
}
