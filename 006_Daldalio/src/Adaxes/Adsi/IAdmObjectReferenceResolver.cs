/*
 * Declares resolving a collection of object references; the call returns nothing.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi
{
    interface IAdmObjectReferenceResolver
    {
        void ResolveObjectReferences(ICollection<AdmObjectReference> objectReferences);
    }
}
