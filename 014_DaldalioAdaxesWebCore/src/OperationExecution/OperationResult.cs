/*
 * Describes the outcome of an operation: its type, an optional exception, a list of messages, the
 * DN of the affected object, a no-changes flag, and extra info and data. The factories map each
 * source to one outcome. A COM E_PENDING error becomes Pending with no exception. An
 * OperationExecutionException becomes Error, with messages from its execution log and its DN. Any
 * other exception becomes Error. A SuccessResultDto becomes Success with its messages, NoChanges
 * flag and DN. CreateFailed builds the exception from the first error entry in an operation's log.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Models.OperationExecution;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.OperationExecution;

public class OperationResult
{
    private readonly OperationResultType resultType;
    private readonly Exception exception;
    private readonly List<OperationResultMessageDto> innerMessages;
    private string actualObjectDN;
    private bool noChanges;
    private Dictionary<string, string> extraInfo;
    private object extraData;

    /// <summary>
    /// One instance shared by every caller, so its settable properties and its ExtraInfo dictionary
    /// are shared too.
    /// </summary>
    public static readonly OperationResult Success = new OperationResult(OperationResultType.Success, null, null, null);

    public OperationResult(Exception exception)
        : this(OperationResultType.Error, exception, null, null)
    {
    }

    /// <summary>
    /// A result of the given type with no exception, messages or DN.
    /// </summary>
    public OperationResult(OperationResultType resultType)
        : this(resultType, null, null, null)
    {
    }

    public OperationResult(OperationResultType resultType, Exception exception,
        IList<OperationResultMessageDto> innerMessages, string actualObjectDN)
    {
        this.resultType = resultType;

        // The messages are copied into a list this object owns, so later changes to the caller's
        // list do not reach it; a null becomes an empty list.
        this.innerMessages = new List<OperationResultMessageDto>();
        if (innerMessages != null)
        {
            this.innerMessages.AddRange(innerMessages);
        }

        this.exception = exception;
        this.actualObjectDN = actualObjectDN;
    }

    public OperationResultType ResultType => this.resultType;

    public Exception Exception => this.exception;

    public IList<OperationResultMessageDto> InnerMessages => this.innerMessages;

    public string ActualObjectDN
    {
        get => this.actualObjectDN;
        set => this.actualObjectDN = value;
    }

    public bool NoChanges
    {
        get => this.noChanges;
        set => this.noChanges = value;
    }

    /// <summary>
    /// Created on first read, so the getter never returns null.
    /// </summary>
    public Dictionary<string, string> ExtraInfo
    {
        get
        {
            if (this.extraInfo == null)
            {
                this.extraInfo = new Dictionary<string, string>();
            }

            return this.extraInfo;
        }
    }

    /// <summary>
    /// Left out of the JSON output when it is null.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public object ExtraData
    {
        get => this.extraData;
        set => this.extraData = value;
    }

    public static OperationResult CreateFailed(IAdmOperationInfo operationInfo)
    {
        // Uses the first error in the execution log; with no error entry, it falls back to a
        // generic E_FAIL COM exception.
        var errEntry = operationInfo.ExecutionLog.FirstErrorEntry;
        var exception = errEntry != null
            ? new DirectoryComException(errEntry.Message, errEntry.HResult)
            : new ComExceptionBuilder(ComHresult.E_FAIL).CreateException();

        return new OperationResult(OperationResultType.Error, exception, null, null);
    }

    public static OperationResult Create(Exception source)
    {
        ExceptionHelper.ThrowIfNull(source, nameof(source));

        COMException comException = source as COMException;
        // A pending COM result is not treated as an error; the Pending result carries no
        // exception.
        if (comException != null && comException.HResult == ComHresult.E_PENDING)
        {
            return new OperationResult(OperationResultType.Pending, null, null, null);
        }

        var operationExecutionException = source as OperationExecutionException;
        if (operationExecutionException != null)
        {
            OperationResultMessageDto[] innerMessages = null;
            if (operationExecutionException.OperationInfo != null)
            {
                // Messages come from the log only when operation info is present; otherwise null
                // is passed, which gives an empty list.
                innerMessages = OperationResultMessageDto.Create(operationExecutionException.OperationInfo.ExecutionLog, true);
            }
            return new OperationResult(OperationResultType.Error, source, innerMessages,
                operationExecutionException.ActualObjectDN);
        }

        // Every other exception type becomes a plain error with no messages or DN.
        return new OperationResult(OperationResultType.Error, source, null, null);
    }

    public static OperationResult Create(SuccessResultDto source)
    {
        // Null messages in the source become an empty collection.
        return new OperationResult(OperationResultType.Success, null, new List<OperationResultMessageDto>(source.Messages ?? []), null)
        {
            NoChanges = source.NoChanges,
            ActualObjectDN = source.ActualObjectDN
        };
    }
}
