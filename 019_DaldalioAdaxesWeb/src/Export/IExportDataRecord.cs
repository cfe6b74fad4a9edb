/*
 * Export record that returns an array of values for a named field.
 */
namespace Daldalio.Adaxes.Web.Export
{
    public interface IExportDataRecord
    {
        object[] GetFieldValues(string fieldName);
    }
}
