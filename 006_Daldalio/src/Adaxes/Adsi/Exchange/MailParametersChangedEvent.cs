using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Utils.EventBus;

namespace Daldalio.Adaxes.Adsi.Exchange;

/// <summary>
/// Represents an event triggered when mail parameters change on some Exchange object.
/// </summary>
/// <seealso cref="IEvent"/>
internal class MailParametersChangedEvent : IEvent
{
    /// <summary>
    /// Initializes a new instance of the <see cref="MailParametersChangedEvent"/> class.
    /// </summary>
    /// <param name="objectInfo">Information about AD object on which mail parameters are changed.</param>
    /// <param name="organization">Object representing exchange organization to which mail belongs to.</param>
    /// <param name="parameters">Object that encompasses mail parameters that are changed.</param>
    public MailParametersChangedEvent(
        AdmObjectInfo objectInfo,
        ExchangeOrganization organization,
        AdmExchangeMailParameters parameters)
    {
        // The event only carries these values; it neither checks nor copies them.
        this.ObjectInfo = objectInfo;
        this.Organization = organization;
        this.Parameters = parameters;
    }

    /// <summary>
    /// Gets information about the object on which mail parameters are changed.
    /// </summary>
    public AdmObjectInfo ObjectInfo { get; }

    /// <summary>
    /// Gets the object representing exchange organization to which mail belongs to.
    /// </summary>
    public ExchangeOrganization Organization { get; }

    /// <summary>
    /// Gets the object that encompasses mail parameters that are changed.
    /// </summary>
    public AdmExchangeMailParameters Parameters { get; }
}
