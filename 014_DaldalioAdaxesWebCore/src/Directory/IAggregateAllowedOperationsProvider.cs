/*
 * Builds the aggregate operation checks for a given array of allowed object types.
 */
namespace Daldalio.Adaxes.Web.Core.Directory
{
    public interface IAggregateAllowedOperationsProvider
    {
        IAggregateAllowedOperations GetAggregateAllowedOperations(string[] allowedObjectTypes);
    }
}
