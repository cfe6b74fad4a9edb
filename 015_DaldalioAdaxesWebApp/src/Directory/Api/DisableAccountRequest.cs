using MediatR;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Api;

/// <summary>
/// Contains parameters for the <see cref="Mediator"/> request to
/// disable an account.
/// </summary>
public class DisableAccountRequest : DirectoryObjectRequestBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DisableAccountRequest"/> class.
    /// </summary>
    /// <param name="directoryObject">The identifier of an account to disable.</param>
    public DisableAccountRequest(DirectoryObjectKey directoryObject)
        : base(directoryObject)
    {
    }
}
