using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Models.OperationExecution;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Infrastructure.Utils;

/// <summary>
/// Provides methods which simplify converting between ADSI and DTO representations.
/// </summary>
public interface IAdsiConvert
{
    /// <summary>
    /// Handles exceptions thrown while working with ADSI API and normalizes them if needed.
    /// </summary>
    /// <param name="exception">The exception to normalize.</param>
    /// <returns>The normalized exception.</returns>
    Exception NormalizeException(
        Exception exception);

    /// <summary>
    /// Creates an instance of OperationResult prepopulated with details provided by specified interfaces.
    /// </summary>
    /// <param name="lastOperationOps">An interface which provides details about the last performed operation.</param>
    /// <param name="operationException">An exception occurred while performing an operation (or null).</param>
    /// <param name="actualObjectDN">Actual DN of the object an operation was performed on.</param>
    /// <returns>Created OperationResult instance.</returns>
    OperationResult CreateLastOperationResult(
        IAdmLastOperationOps lastOperationOps,
        Exception? operationException,
        string? actualObjectDN);

    /// <summary>
    /// Produces a list of OperationResultMessage objects describing a specified execution log.
    /// </summary>
    /// <param name="executionLog">An execution log describing performed actions.</param>
    /// <returns>A list of OperationResultMessage objects.</returns>
    IList<OperationResultMessageDto> CreateMessagesFromExecutionLog(
        IAdmExecutionLogEntryCollection executionLog);

    /// <summary>
    /// Converts an OPERATION_STATE_ENUM value to an OperationResultType value.
    /// </summary>
    /// <param name="operationState">The value to convert.</param>
    /// <returns>The conversion result.</returns>
    OperationResultType ToResultType(
        OPERATION_STATE_ENUM operationState);

    /// <summary>
    /// Extracts a group type value from a groupType attribute value.
    /// </summary>
    /// <param name="groupTypeValue">Group type attribute value.</param>
    /// <returns>Group type value.</returns>
    DirectoryGroupType ExtractGroupType(int groupTypeValue);

    /// <summary>
    /// Extracts a group scope value from a groupType attribute value.
    /// </summary>
    /// <param name="groupTypeValue">Group type attribute value.</param>
    /// <returns>Group scope value.</returns>
    DirectoryGroupScope ExtractGroupScope(int groupTypeValue);

    /// <summary>
    /// Creates an instance of the RecurrencePatternDto class based on an AdmRecurrencePattern object.
    /// </summary>
    /// <param name="admRecurrencePattern">AdmRecurrencePattern object to convert.</param>
    /// <param name="timeZone">Time zone of the automation rule.</param>
    /// <returns>RecurrencePatternDto object which represents the same recurrence pattern AdmRecurrencePattern object did.</returns>
    RecurrencePatternDto FromAdmRecurrencePattern(
        IAdmRecurrencePattern admRecurrencePattern,
        TimeZoneInfo timeZone);

    /// <summary>
    /// Creates an instance of AdmRecurrencePattern object base on a RecurrencePatternDto object.
    /// </summary>
    /// <param name="recurrencePattern">An instance of RecurrencePatternDto object to convert.</param>
    /// <param name="timeZone">Time zone of the automation rule.</param>
    /// <returns>AdmRecurrencePattern object which represents the same recurrence pattern RecurrencePatternDto did.</returns>
    IAdmRecurrencePattern ToAdmRecurrencePattern(
        RecurrencePatternDto recurrencePattern,
        TimeZoneInfo timeZone);

    /// <summary>
    /// Converts a long? value returned in KB by ADM Exchange API to AdmByteQuantifiedSize.
    /// </summary>
    /// <param name="valueKb">A value in KB. Can be null.</param>
    /// <returns>AdmByteQuantifiedSize instance.</returns>
    AdmByteQuantifiedSize ToAdmByteQuantifiedSizeKb(
        long? valueKb);

    /// <summary>
    /// Checks if the group type value is used by a system object.
    /// </summary>
    /// <param name="groupTypeValue">Group type attribute value.</param>
    /// <returns>True or false.</returns>
    bool IsSystemGroupType(
        int groupTypeValue);

    /// <summary>
    /// Creates an instance of ColumnsDto from a column settings object.
    /// </summary>
    /// <param name="source">An object to convert.</param>
    /// <param name="calculateHash">True to calculate a hash for the result.</param>
    /// <returns>A result of conversion.</returns>
    ColumnsDto FromAdmColumnSettings(
        IAdmColumnSettings source,
        bool calculateHash);
}
