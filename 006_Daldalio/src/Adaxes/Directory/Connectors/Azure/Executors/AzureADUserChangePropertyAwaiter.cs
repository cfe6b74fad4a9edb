/*
 * Reads one user property from Microsoft Graph when constructed and keeps it as the baseline, then
 * polls the same property until a predicate says it differs from that baseline. Because the
 * baseline is read in the constructor, the awaiter has to be created before the change it waits
 * for. Each read fetches only the property named by the expression, and the compiled getter then
 * pulls its value from the returned user.
 */
using Microsoft.Graph.Beta.Models;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory.Connectors.Azure.Extensions;
using System.Linq.Expressions;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Executors;

internal class AzureADUserChangePropertyAwaiter<T>
{
    private readonly AzureADOperationData data;
    private readonly Expression<Func<User, object?>> property;
    private readonly Func<T?, T?, bool> valueChangePredicate;
    private readonly Func<User, object?> propertyGetter;
    private readonly T? prevValue;

    public AzureADUserChangePropertyAwaiter(AzureADOperationData data, Expression<Func<User, object?>> property, Func<T?, T?, bool>? valueChangePredicate)
    {
        this.data = data;
        this.property = property;
        // With no predicate given, a change means the two values are unequal under
        // EqualityComparer<T>.Default.
        this.valueChangePredicate = valueChangePredicate ?? ((x, y) => !EqualityComparer<T>.Default.Equals(x, y));
        propertyGetter = this.property.Compile();
        // This is the baseline that every later poll is compared against.
        prevValue = GetPropertyValue();
    }

    public bool WaitForValueChange(out T? newValue)
    {
        // The loop reads five times and waits 500, 1000, 2000, 4000 and 8000 ms. It also sleeps
        // after the last failed read, so a failure returns only after about 15.5 s of waiting.
        int delay = 500;
        for (int i = 0; i < 5; ++i)
        {
            T? currValue = GetPropertyValue();
            if (valueChangePredicate(prevValue, currValue))
            {
                newValue = currValue;
                return true;
            }

            Thread.Sleep(delay);
            delay *= 2;
        }

        newValue = default;
        return false;
    }

    private T? GetPropertyValue()
    {
        // The property name goes into the select query parameter, so Graph returns only this one
        // field of the user.
        string propName = property.ExtractPropertyName();
        User user = data.Client.Users[data.ObjectId].GetAsync(x => x.QueryParameters.Select = [propName])
            .ToComException()
            .ExecuteSync()!;

        // The cast throws if the getter returns a non-null value that is not a T.
        return (T?)propertyGetter(user);
    }
}
