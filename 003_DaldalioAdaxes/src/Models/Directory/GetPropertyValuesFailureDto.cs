/*
 * Pairs a list of property names with one error text.
 */
namespace Daldalio.Adaxes.Models.Directory;

[Serializable]
public class GetPropertyValuesFailureDto
{
    public string[] Properties { get; set; }


    public string Error { get; set; }
}
