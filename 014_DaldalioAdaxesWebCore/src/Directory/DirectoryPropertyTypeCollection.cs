/*
 * An ordered list of directory value types. The TypeConverter attribute supplies its conversion to
 * and from text, and the JsonConverter attribute sends JSON handling through the named adapter
 * type.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    [TypeConverter(typeof(CommaSeparatedEnumCollectionTypeConverter<DirectoryValueType, DirectoryPropertyTypeCollection>))]
    [JsonConverter(typeof(TypeDescriptorAdapterJsonConverter<DirectoryPropertyTypeCollection>))]
    public class DirectoryPropertyTypeCollection : Collection<DirectoryValueType>
    {
    }
}
