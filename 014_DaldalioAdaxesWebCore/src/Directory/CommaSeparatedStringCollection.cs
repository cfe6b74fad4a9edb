/*
 * String collection that is bound from comma-separated text through its type converter and read or
 * written as JSON through its JSON converter. The second constructor copies the given sequence
 * into a new list, so later changes to the source do not show here.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    [TypeConverter(typeof(CommaSeparatedStringCollectionTypeConverter))]
    [JsonConverter(typeof(CommaSeparatedStringCollectionJsonConverter))]
    public class CommaSeparatedStringCollection : Collection<string>
    {
        public CommaSeparatedStringCollection()
        {
        }

        public CommaSeparatedStringCollection(IEnumerable<string> collection)
            : base(new List<string>(collection))
        {
        }
    }
}
