/*
 * Looks up a variable's value by name and returns it untyped.
 */
namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser
{
    public interface IVariableValueResolver
    {
        object GetValue( string variableName );
    }
}
