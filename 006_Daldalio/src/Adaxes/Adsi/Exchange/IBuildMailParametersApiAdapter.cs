/*
 * Declares an adapter exposing two reference converters, one for objects and one for principals.
 */
using Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    internal interface IBuildMailParametersApiAdapter
    {
        IAdmObjectReferenceConverter ObjectReferenceConverter { get; }
        IAdmObjectReferenceConverter PrincipalReferenceConverter { get; }
    }
}
