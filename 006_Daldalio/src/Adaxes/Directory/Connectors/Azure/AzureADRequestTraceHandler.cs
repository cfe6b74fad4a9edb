/*
 * HTTP pipeline handler that records each outgoing request and its outcome to a tracer.
 */
using System.Net.Http;
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Directory.Connectors.Azure;

internal class AzureADRequestTraceHandler : DelegatingHandler
{
    private readonly ITracer tracer;

    public AzureADRequestTraceHandler(ITracer tracer)
    {
        this.tracer = tracer;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        Utils.ExceptionHelper.ThrowIfNull(request, nameof(request));

        // The record is created before sending, so it exists even if the send fails.
        var responseTrace = new HttpRequestTraceRecord(request);
        try
        {
            var response = await base.SendAsync(request, cancellationToken);
            responseTrace.SetResult(response);
            return response;
        }
        catch (Exception ex)
        {
            responseTrace.SetResult(ex, messageOnly: false);
            throw;
        }
        finally
        {
            // This runs on success, failure and cancellation alike, so each request yields one
            // trace record; exceptions are recorded in full and rethrown unchanged.
            tracer.WriteRecord(responseTrace);
        }
    }
}
