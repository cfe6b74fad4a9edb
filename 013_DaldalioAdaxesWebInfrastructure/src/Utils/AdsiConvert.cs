/*
 * Translates between the COM-based directory API and the web models. It maps COM exceptions to
 * typed directory exceptions and builds OperationResult values from an operation's exception plus
 * its last-operation info. It also turns execution log entries into messages and forwards group
 * type, recurrence, size and column conversions to core helpers. CreateLastOperationResult and the
 * public CreateMessagesFromExecutionLog share one private log converter and differ only in whether
 * a lone error entry is dropped. The class is registered through its ServiceRegistration
 * attribute, which the module's assembly scan picks up.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Models.OperationExecution;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using CoreAdsiConvert = Daldalio.Adaxes.Adsi.Utils.AdsiConvert;
using ValueExistsException = Daldalio.Adaxes.Adsi.Exceptions.ValueExistsException;

namespace Daldalio.Adaxes.Web.Infrastructure.Utils;

[ServiceRegistration(typeof(IAdsiConvert))]
public class AdsiConvert : IAdsiConvert
{
    /// <summary>
    /// Bit mask that IsSystemGroupType tests against a groupType value.
    /// </summary>
    private const int SystemGroupType = 0x00000001;
    private const int BadPathNameHresult = unchecked((int)0x80005001);
    private const int ErrorDsUnwillingToPerform = 8245;
    /// <summary>
    /// CreateLastOperationResult compares this with COMException.ErrorCode to report a pending
    /// operation instead of an error.
    /// </summary>
    private const int JobWaitingHresult = unchecked((int)0x8000000A);

    public Exception NormalizeException(Exception exception)
    {
        if (exception == null)
        {
            throw new ArgumentNullException(nameof(exception));
        }

        // Only COM exceptions are translated; any other exception comes back as the same object.
        var exceptionCom = exception as COMException;
        if (exceptionCom == null)
        {
            return exception;
        }

        var exceptionDirCom = exceptionCom as DirectoryComException;
        // Subclasses of DirectoryComException are already specific and are returned as they are.
        // Only the base type itself and plain COMExceptions reach the HRESULT checks.
        if (exceptionDirCom != null && exceptionDirCom.GetType() != typeof (DirectoryComException))
        {
            return exceptionCom;
        }

        // The checks run in order and the first match wins. Each replacement is built from the
        // original's message and inner exception.
        if (exceptionCom.HResult == ComHresult.FromWin32(Win32Error.ERROR_DS_NO_SUCH_OBJECT))
        {
            return new DirectoryObjectNotFoundException(exceptionCom.Message, exceptionCom.InnerException);
        }

        if (exceptionCom.HResult == BadPathNameHresult)
        {
            return new InvalidDomainException(exceptionCom.Message, exceptionCom.InnerException);
        }

        if (exceptionCom.HResult == ComHresult.FromWin32(ErrorDsUnwillingToPerform))
        {
            return new UnwillingToPerformException(exceptionCom.Message, exceptionCom.InnerException);
        }

        if (exceptionCom.HResult == ComHresult.FromWin32(Win32Error.ERROR_DS_ATT_VAL_ALREADY_EXISTS))
        {
            return new ValueExistsException(exceptionCom.Message, exceptionCom.InnerException);
        }

        if (exceptionCom.HResult == ComHresult.FromWin32(Win32Error.ERROR_NOT_READY))
        {
            return new NotReadyException(exceptionCom.Message, exceptionCom.InnerException);
        }

        if (exceptionCom.HResult == ComHresult.FromWin32(Win32Error.ERROR_PASSWORD_RESTRICTION))
        {
            return new PasswordRestrictionException(exceptionCom.Message, exceptionCom.InnerException);
        }

        // Licensing is recognized by the exception type's own predicate rather than by one HRESULT
        // comparison here.
        if (LicensingSuspendedException.IsLicensingSuspendedException(exceptionCom))
        {
            return new LicensingSuspendedException(exceptionCom.Message, exceptionCom.InnerException);
        }

        // An unrecognized code returns the original COMException unchanged.
        return exceptionCom;
    }

    public OperationResult CreateLastOperationResult(IAdmLastOperationOps lastOperationOps,
        Exception operationException, string? actualObjectDN)
    {
        IAdmOperationInfo2? info = null;

        if (lastOperationOps != null)
        {
            // Any failure to read the last-operation info is swallowed. The result is then built
            // as if no info existed: messages stay null and NoChanges is false.
            try
            {
                info = (IAdmOperationInfo2?) lastOperationOps.GetLastOperationInfo();
            }
            catch (Exception)
            {
                //no reason to handle, only say that there are no last data available
            }
        }

        IList<OperationResultMessageDto>? messages = null;
        if (info != null)
        {
            // A log holding just one error entry becomes an empty list, not null, so the
            // inner-exception fallback below does not run for it.
            messages = CreateMessagesFromExecutionLog(info.ExecutionLog, true);
        }

        if (operationException == null)
        {
            // A null exception means success. NoChanges is true only when the info was read and
            // reports Noop.
            return new OperationResult(OperationResultType.Success, null, messages, actualObjectDN)
            {
                NoChanges = info != null && info.Noop,
            };
        }

        // There can be one issue with this when converter works with result that is backed by COM event sink
        // In this case, it can easily happen that operation execution log has the single and 
        // the same message as error description. We don't want to show this message twice, so, skip it.
        // Also skip printing the message if operation was failed before actual execution (for example if invalid credentials are specified).
        // To avoid the effect of losing some important information we'll print the 
        // underlying COM error in such cases.
        if (messages == null && operationException.InnerException != null)
        {
            // Reached only when no last-operation info was read, because any readable log, even
            // one reduced to empty, leaves messages non-null.
            messages = new[] {OperationResultMessageDto.Create(operationException.InnerException)};
        }

        var comException = operationException as COMException;
        // operationException is checked as given, without NormalizeException. Only a COMException
        // with the job-waiting code becomes Pending; every other exception gives Error.
        if (comException != null && comException.ErrorCode == JobWaitingHresult)
        {
            return new OperationResult(OperationResultType.Pending, null, messages, actualObjectDN);
        }

        return new OperationResult(OperationResultType.Error, operationException, messages, actualObjectDN);
    }

    public IList<OperationResultMessageDto> CreateMessagesFromExecutionLog(IAdmExecutionLogEntryCollection executionLog)
    {
        if (executionLog == null)
        {
            throw new ArgumentNullException(nameof(executionLog));
        }

        // Unlike the path from CreateLastOperationResult, this keeps a lone error entry in the
        // list.
        return CreateMessagesFromExecutionLog(executionLog, false);
    }

    /// <summary>
    /// Unknown states map to Success, the same as a completed operation.
    /// </summary>
    public OperationResultType ToResultType(OPERATION_STATE_ENUM operationState)
    {
        switch (operationState)
        {
            case OPERATION_STATE_ENUM.OPERATION_STATE_WAITING:
                return OperationResultType.Pending;

            case OPERATION_STATE_ENUM.OPERATION_STATE_COMPLETED:
                return OperationResultType.Success;

            case OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE:
            case OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_CAN_CONTINUE:
                return OperationResultType.Error;

            default:
                return OperationResultType.Success;
        }
    }

    public DirectoryGroupType ExtractGroupType(int groupTypeValue)
    {
        return CoreAdsiConvert.ExtractGroupType(groupTypeValue);
    }

    public bool IsSystemGroupType(int groupTypeValue)
    {
        // Tests only the lowest bit: 3 & 1 = 1 gives true, 2 & 1 = 0 gives false; higher bits,
        // including the sign bit, are ignored.
        return (groupTypeValue & SystemGroupType) != 0;
    }

    public DirectoryGroupScope ExtractGroupScope(int groupTypeValue)
    {
        return CoreAdsiConvert.ExtractGroupScope(groupTypeValue);
    }

    public DirectoryObjectKey ToDirectoryObjectKey(AdsPath adsPath)
    {
        return DirectoryObjectKey.Create(adsPath);
    }

    public RecurrencePatternDto? FromAdmRecurrencePattern(IAdmRecurrencePattern? admRecurrencePattern,
        TimeZoneInfo timeZone)
    {
        return AdmRecurrencePattern.ToDto(admRecurrencePattern, timeZone);
    }

    public IAdmRecurrencePattern? ToAdmRecurrencePattern(RecurrencePatternDto? recurrencePattern, TimeZoneInfo timeZone)
    {
        // A null DTO maps to null. Otherwise a new pattern is filled from the DTO, read in the
        // given time zone.
        if (recurrencePattern == null)
        {
            return null;
        }

        var result = new AdmRecurrencePattern();
        result.FromDto(recurrencePattern, timeZone);
        return result;
    }

    public AdmByteQuantifiedSize? ToAdmByteQuantifiedSizeKb(long? valueKb)
    {
        // Shifting left by 10 multiplies by 1024, turning kilobytes into bytes: 5 becomes 5120. A
        // null input stays null.
        return valueKb.HasValue ? new AdmByteQuantifiedSize(valueKb.Value << 10) : null;
    }

    public ColumnsDto FromAdmColumnSettings(IAdmColumnSettings source, bool calculateHash)
    {
        return CoreAdsiConvert.ToDto(source, calculateHash);
    }

    private static IList<OperationResultMessageDto> CreateMessagesFromExecutionLog(
        IAdmExecutionLogEntryCollection executionLog, bool skipSingleError)
    {
        if (executionLog.Count == 0)
        {
            // An empty log yields the shared empty array, which callers must not try to add to.
            return Array.Empty<OperationResultMessageDto>();
        }

        // The lone-error skip applies only when the caller asks for it and the single entry has
        // the Error type.
        if (executionLog.Count == 1 && executionLog[0].Type == MessageType.Error && skipSingleError)
        {
            return Array.Empty<OperationResultMessageDto>();
        }

        // Capacity is preset to the log size, and messages keep the log's order.
        var result = new List<OperationResultMessageDto>(executionLog.Count);
        foreach (IAdmExecutionLogEntry logEntry in executionLog)
        {
            result.Add(OperationResultMessageDto.Create(logEntry));
        }

        return result;
    }
}
