/*
 * Registers objects under Guid ids and later fetches them back by id and Type.
 */
using System;

namespace Daldalio.Adaxes.Service.RemoteExecution.Json {

    interface IJsonSerializationContext {

        Guid RegisterRemoteObject(object obj, Type objectType);

        object GetRegisteredObject(Guid id, Type objectType);
    }//interface
}//ns
