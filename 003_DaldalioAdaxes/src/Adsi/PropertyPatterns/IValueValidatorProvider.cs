/*
 * Returns the validator for a property, looked up by its name.
 */
namespace Daldalio.Adaxes.Adsi.PropertyPatterns
{
    public interface IValueValidatorProvider
    {
        IValueValidator    GetValidator( string propertyName );
    }
}
