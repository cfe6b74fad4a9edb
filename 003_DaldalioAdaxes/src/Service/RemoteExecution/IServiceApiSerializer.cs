/*
 * Converts an object to ServiceApiSerializedData and back, with the caller passing the Type in
 * both directions.
 */
using System;

namespace Daldalio.Adaxes.Service.RemoteExecution{

    public interface IServiceApiSerializer {

        ServiceApiSerializedData Serialize(
            object obj,
            Type objType);

        object Deserialize(
            ServiceApiSerializedData serializedData,
            Type objType);
    }//interface
}//ns
