/*
 * Turns the execution log of the last operation run through a directory object adapter into
 * indented text and writes it to the PowerShell verbose stream. WriteLastOperationExecutionLog is
 * the entry point: it fetches the operation info, skips logs judged empty and passes the rest to
 * Format. Format writes a header with the result and operation name, then a title line, then walks
 * the entry tree recursively. Titles come from the localized Strings resources, so the output
 * language follows the resource culture.
 */
using System;
using System.Globalization;
using System.Text;
using Resources = Daldalio.Adaxes.PowerShellModule.Resources;

namespace Daldalio.Adaxes.PowerShellModule.Utils
{
    using Daldalio.Adaxes.Interop;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.PowerShellModule.Core;
    using Daldalio.Adaxes.PowerShellModule.Directory;
    using PowerShellModule.Resources;

    /// <summary>
    /// A utility class for working with an Adsi execution log.
    /// </summary>
    internal static class ExecutionLogWriter
    {
        public static void WriteLastOperationExecutionLog(AdsObjectAdapter adsObjectAdapter, IPowerShellObject psObject)
        {
            // Adapters that do not expose the last-operation interface have no log, so the method
            // returns without writing anything.
            IAdmLastOperationOps lastOperation = adsObjectAdapter as IAdmLastOperationOps;
            if (lastOperation == null)
            {
                return;
            }

            IAdmOperationInfo operationInfo = lastOperation.GetLastOperationInfo();
            // A log holding only a single error entry is treated as empty here, so it is not
            // written.
            if (operationInfo == null
                || IsExecutionLogEmpty(operationInfo))
            {
                return;
            }

            string executionLog = Format(operationInfo);
            psObject.WriteVerbose(executionLog);
        }

        private static string Format(IAdmOperationInfo info)
        {
            if (IsExecutionLogEmpty(info))
            {
                return string.Empty;
            }

            StringBuilder resultBuilder = new StringBuilder();

            string operationResult = GetOperationResult(info);
            resultBuilder.AppendFormat(CultureInfo.CurrentCulture, "{0} {1}", operationResult, info.OperationName);
            resultBuilder.AppendLine();
            resultBuilder.AppendLine(Strings.ExecutionLog);

            AppendLogEntries(info.ExecutionLog, resultBuilder, 1);

            return resultBuilder.ToString();
        }

        /// <summary>
        /// Returns true for null info, an empty log, or a log whose only entry is an error. A log
        /// with two or more entries, or with one non-error entry, counts as non-empty.
        /// </summary>
        private static bool IsExecutionLogEmpty(IAdmOperationInfo info)
        {
            if (info == null)
            {
                return true;
            }

            int entryCount = info.ExecutionLog.Count;
            if (entryCount == 0)
            {
                return true;
            }

            if (entryCount > 1)
            {
                return false;
            }

            if (info.ExecutionLog[0].Type == MessageType.Error)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each entry is indented by two spaces per padding level. Top-level entries (padding 1)
        /// start after 2 spaces and their sub-entries after 4, with the depth following the
        /// SubEntries tree.
        /// </summary>
        private static void AppendLogEntries(IAdmExecutionLogEntryCollection entries, StringBuilder resultBuilder, int padding)
        {
            int entryCount = entries.Count;
            for (int i = 0; i < entryCount; ++i)
            {
                IAdmExecutionLogEntry entry = entries[i];

                string entryResult = GetEntryResult(entry);
                // Line breaks are flattened so that each entry stays on one output line and keeps
                // its indentation.
                string message = entry.Message.Replace('\n', ' ').Replace("\r", "");

                string resultEntry;
                if (string.IsNullOrEmpty(entry.Source))
                {
                    resultEntry = string.Format(CultureInfo.CurrentCulture, "{0} {1}", entryResult, message);
                }
                else
                {
                    // For example, a Warning entry with source X and message m becomes "Warning X:
                    // m", with the title localized.
                    resultEntry = string.Format(CultureInfo.CurrentCulture, "{0} {1}: {2}", entryResult, entry.Source, message);
                }

                resultBuilder.Append(' ', padding * 2);
                resultBuilder.AppendLine(resultEntry.PadRight(padding));

                AppendLogEntries(entry.SubEntries, resultBuilder, padding + 1);
            }
        }

        /// <summary>
        /// Determins an operation result by log entries
        /// </summary>
        private static string GetOperationResult(IAdmOperationInfo info)
        {
            if (info.OperationSucceeded)
            {
                // On success, any error entry, or failing that any warning entry, changes the
                // header title to Warning. The count is only tested for zero.
                int warningsCount = info.ExecutionLog.GetEntryCount(MessageType.Error);
                if (warningsCount == 0)
                {
                    warningsCount = info.ExecutionLog.GetEntryCount(MessageType.Warning);
                }

                if (warningsCount != 0)
                {
                    return Strings.TitleWarning;
                }

                return Strings.TitleSuccess;
            }

            // A failed operation is reported as Suspended when the log holds suspended operations,
            // and as Error otherwise.
            if (info.ExecutionLog.HasSuspendedOperations)
            {
                return Strings.TitleSuspended;
            }

            return Strings.TitleError;
        }

        private static string GetEntryResult(IAdmExecutionLogEntry entry)
        {
            switch (entry.Type)
            {
                case (MessageType.Error):
                    return Strings.TitleError;

                case (MessageType.Warning):
                    return Strings.TitleWarning;

                case (MessageType.Information):
                    return Strings.TitleInformation;

                case (MessageType.TriggeredOperation):
                    return Strings.TitleTriggeredOperation;

                // Approval-required entries share the Suspended title with suspended operations.
                case (MessageType.ApprovalRequired):
                    return Strings.TitleSuspended;

                default:
                    // Any other message type throws here, and the exception leaves
                    // WriteLastOperationExecutionLog before anything is written.
                    throw new ArgumentOutOfRangeException("entry");
            }
        }
    }
}
