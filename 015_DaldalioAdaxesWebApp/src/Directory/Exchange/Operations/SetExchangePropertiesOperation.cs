using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Exchange.Operations;

/// <summary>
/// Wraps a single property update of a mail recipient so it can run through the operation executor.
/// </summary>
public class SetExchangePropertiesOperation : IDirectoryOperation
{
    public void PrepareResultForClient(OperationResult result)
    {
    }

    private readonly          IExchangeRecipientOps                recipientOps;
    private readonly          IExchangeProperties                  properties;

    public SetExchangePropertiesOperation(
        IExchangeRecipientOps                 recipientOps,
        IExchangeProperties                   properties)
    {
        this.recipientOps                                                          = recipientOps;
        this.properties                                                            = properties;
    }

    public Task<OperationResult> ExecuteAsync()
    {
        // Passes on the recipient task without awaiting, so its result or failure reaches the
        // caller unchanged.
        return recipientOps.SetPropertiesAsync(properties);
    }
}
