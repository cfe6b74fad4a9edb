/*
 * Asks the wrapped directory object for the current user's aggregate allowed-operations info. It
 * wraps the raw result with an injected factory, so callers receive an IAggregateAllowedOperations
 * instead of the interop object.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory;

/// <summary>
/// Represents a wrapper for the <see cref="IAdmAggregateAllowedOperationsProvider"/>.
/// </summary>
[ServiceRegistration(typeof(IAggregateAllowedOperationsProvider))]
public class AggregateAllowedOperationsProvider
    : BaseAdmTopAdapter<IAdmAggregateAllowedOperationsProvider>, IAggregateAllowedOperationsProvider
{
    private readonly Func<IAdmAggregateAllowedOperationsInfo, IAggregateAllowedOperations> instanceCreator;

    public AggregateAllowedOperationsProvider(Interop.Adsi.IAdmTop adaptee, AdmTopAdapterContext context,
        Func<IAdmAggregateAllowedOperationsInfo, IAggregateAllowedOperations> instanceCreator)
        : base(adaptee, context)
    {
        // The factory is checked once here, so GetAggregateAllowedOperations can call it without a
        // null check.
        ArgumentNullException.ThrowIfNull(instanceCreator);
        this.instanceCreator = instanceCreator;
    }

    public IAggregateAllowedOperations GetAggregateAllowedOperations(string[]? allowedObjectTypes)
    {
        IAdmAggregateAllowedOperationsInfo rawAggregateAllowedOperations;
        try
        {
            // allowedObjectTypes is passed through unchanged, null included. Only this adaptee
            // call sits inside the exception normalization.
            rawAggregateAllowedOperations = Adaptee.GetCurrentUserAllowedOperationsInfo(allowedObjectTypes);
        }
        catch (Exception e)
        {
            throw Context.AdsiConvert.NormalizeException(e);
        }

        // Factory exceptions are not normalized, because they fall outside the try block.
        var adapter = instanceCreator(rawAggregateAllowedOperations);
        return adapter;
    }
}
