/*
 * Holds object references, each paired with an ADS property operation. GetItem returns a reference
 * by index and hands back its operation through an out parameter, while GetOperation and
 * SetOperation read or replace the operation for a given reference. Inheriting IEnumerable lets
 * COM scripting clients walk the collection with for-each through the standard new-enum member.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    [Guid("0185F487-E33D-402B-BD9F-1DEE1F3C0103")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmObjectReferenceModificationCollection : IEnumerable
    {
        bool OverrideOldValues { get; set; }

        int Count { get; }

        void Add(
            Daldalio.Adaxes.Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM operationArg,
            IAdmObjectReference objectReferenceArg);

        void Clear();

        IAdmObjectReference GetItem(int indexArg, out Daldalio.Adaxes.Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM operationArg);

        Daldalio.Adaxes.Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM GetOperation(IAdmObjectReference objectReferenceArg);

        void SetOperation(
            IAdmObjectReference objectReferenceArg,
            Daldalio.Adaxes.Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM operationArg);

        void Remove(IAdmObjectReference objectReferenceArg);
    }
}
