/*
 * Reports the object's class from the search result's ObjectType rather than from the raw
 * multi-valued objectClass attribute, and returns a property even when that attribute is absent.
 */
using Daldalio.Adaxes.Adsi.Search;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    internal class ObjectClassValueProcessor : StringPropertyValueProcessor
    {
        public ObjectClassValueProcessor()
            : base("objectClass")
        {
        }

        public override ADProperty BuildADProperty(AdmSearchResult searchResult, AdsConnection connection)
        {
            return new ADProperty(PropertyDescriptor.PropertyName, searchResult.ObjectType);
        }
    }
}
