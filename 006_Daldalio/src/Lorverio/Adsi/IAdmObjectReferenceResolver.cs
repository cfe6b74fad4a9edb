using System.Collections.Generic;

namespace Daldalio.Lorverio.Adsi
{
    interface IAdmObjectReferenceResolver
    {
        /// <summary>
        /// Takes the whole collection so all references can be resolved in one call.
        /// </summary>
        void ResolveObjectReferences(ICollection<AdmObjectReference> objectReferences);
    }
}
