/*
 * Serializable values for one named column, with their directory value type; Partial is left out
 * of JSON output when it is false.
 */
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.ListView.Dto;

public class ListViewColumnValuesDto
{
    public string Name { get; set; }
    public DirectoryValueType Type { get; set; }
    public object[] Values { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)] 
    public bool Partial { get; set; }
}
