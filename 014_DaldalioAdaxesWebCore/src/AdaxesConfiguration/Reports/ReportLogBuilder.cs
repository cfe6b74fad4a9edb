/*
 * Accumulates operation result messages for a report log, either as given or as a titled group
 * that wraps inner messages. A group becomes a Warning when any nested message, at any depth, is
 * an Error or Warning; otherwise it is Information. GetResult copies the list, so later additions
 * do not alter an array already returned.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Models.OperationExecution;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;

public class ReportLogBuilder
{
    private readonly List<OperationResultMessageDto> resultLog = new();

    public void AddMessage(string title, IList<OperationResultMessageDto> innerMessages)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(title, nameof(title));

        if (innerMessages == null)
        {
            throw new ArgumentNullException(nameof(innerMessages));
        }

        // An inner Error is reported as Warning at group level, for example inner messages
        // [Information, Error] produce a Warning group.
        var resultMessage = new OperationResultMessageDto(
            HasErrorOrWarning(innerMessages) ? OperationResultMessageType.Warning : OperationResultMessageType.Information,
            title,
            null,
            innerMessages);

        AddMessage(resultMessage);
    }

    public void AddMessage(OperationResultMessageDto message)
    {
        resultLog.Add(message);
    }

    public OperationResultMessageDto[] GetResult()
    {
        return resultLog.ToArray();
    }

    /// <summary>
    /// Depth-first search that stops at the first match; a message whose InnerMessages is null is
    /// treated as a leaf.
    /// </summary>
    private static bool HasErrorOrWarning(IList<OperationResultMessageDto> log)
    {
        foreach (OperationResultMessageDto message in log)
        {
            if (message.MessageType == OperationResultMessageType.Error || message.MessageType == OperationResultMessageType.Warning)
            {
                return true;
            }

            if (message.InnerMessages != null && HasErrorOrWarning(message.InnerMessages))
            {
                return true;
            }
        }

        return false;
    }
}
