/*
 * Returns whether a value is valid and gives a format error through an out parameter.
 */
using Daldalio.Adaxes.Directory.EditValues;

namespace Daldalio.Adaxes.Adsi.PropertyPatterns
{
    public interface IValueValidator
    {
        bool Validate( object value, out DirectoryValueFormatErrorDto error );
    }
}
