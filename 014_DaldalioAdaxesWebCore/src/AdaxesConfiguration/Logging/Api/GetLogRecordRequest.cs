using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Logging.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Logging.Api;

/// <summary>
/// Represents a request to get a log record.
/// </summary>
public class GetLogRecordRequest : IRequest<LogRecordDto>
{
    /// <summary>
    /// Gets or sets the GUID of the record to retrieve.
    /// </summary>
    [FromRoute]
    public Guid Id { get; set; }
}

/// <summary>
/// Handles requests to getting a single or multiple log records.
/// </summary>
[ServiceRegistration(typeof(IRequestHandler<GetLogRecordRequest, LogRecordDto>))]
[ServiceRegistration(typeof(IRequestHandler<GetLogRecordsRequest, LogRecordDto[]>))]
public class GetLogRecordRequestsHandler : IRequestHandler<GetLogRecordRequest, LogRecordDto>,
    IRequestHandler<GetLogRecordsRequest, LogRecordDto[]>
{
    /// <summary>
    /// Each request gets the log object fresh from the provider instead of holding it in a field.
    /// </summary>
    private readonly IDirectoryObjectProvider objectProvider;
    private readonly Common.Dto.CreateDirectoryObjectDtoParametersFactory createObjectParamsFactory;

    /// <summary>
    /// Initializes a new instance of the <see cref="GetLogRecordRequestsHandler"/> class with the specified dependencies.
    /// </summary>
    /// <param name="objectProvider">The object provider to use.</param>
    /// <param name="createObjectParamsFactory">Factory for creating object DTO parameters.</param>
    public GetLogRecordRequestsHandler(
        IDirectoryObjectProvider objectProvider,
        Common.Dto.CreateDirectoryObjectDtoParametersFactory createObjectParamsFactory)
    {
        this.objectProvider = objectProvider;
        this.createObjectParamsFactory = createObjectParamsFactory;
    }

    /// <summary>
    /// Handles a request to get a single log record.
    /// </summary>
    /// <param name="request">The request parameters.</param>
    /// <param name="cancellationToken">Token to cancel an asynchronous operation.</param>
    /// <returns>A task object representing an asynchronous operation. Returns a log record with the specified GUID.</returns>
    public async Task<LogRecordDto> Handle(GetLogRecordRequest request, CancellationToken cancellationToken)
    {
        if (request == null)
        {
            throw new ArgumentNullException(nameof(request));
        }

        IAdaxesServiceLog logObject = await objectProvider.GetWellKnownObjectAsync<IAdaxesServiceLog>(
            Models.WellKnownDirectoryObject.ServiceLog);

        // Both handlers call the factory with the same arguments, so single and multiple lookups
        // shape their object references the same way.
        var createObjectParams = createObjectParamsFactory(null, true);
        // The lookup itself is synchronous; only getting the log object awaits. The cancellation
        // token is not passed on, so cancelling does not stop the lookup.
        return logObject.GetLogRecord(request.Id, createObjectParams);
    }

    /// <summary>
    /// Handles a request to get multiple log records.
    /// </summary>
    /// <param name="request">The request parameters.</param>
    /// <param name="cancellationToken">Token to cancel an asynchronous operation.</param>
    /// <returns>A task object representing an asynchronous operation. Returns an array of log records requested.</returns>
    public async Task<LogRecordDto[]> Handle(GetLogRecordsRequest request, CancellationToken cancellationToken)
    {
        if (request == null)
        {
            throw new ArgumentNullException(nameof(request));
        }

        IAdaxesServiceLog logObject = await objectProvider.GetWellKnownObjectAsync<IAdaxesServiceLog>(
            Models.WellKnownDirectoryObject.ServiceLog);

        var createObjectParams = createObjectParamsFactory(null, true);
        // Ids is marked Required for model validation. This handler does not check it again, so a
        // null reaching here goes straight to GetLogRecords.
        return logObject.GetLogRecords(request.Ids, createObjectParams);
    }
}
