using System;

namespace Daldalio.Remoting.Serialization;

/// <summary>
/// Provides methods to customize <see cref="IMessageSerializer "/> serializing behavior.
/// </summary>
public interface IMessageSerializationContext
{
    /// <summary>
    /// An <see cref="ITypeNameBinder"/> provider instance used to control serialization and deserialization of CLR types.
    /// </summary>
    ITypeNameBinder TypeNameBinder { get; }

    /// <summary>
    /// Indicates if the type object of certain type should be serialized/deserialized as <see cref="ObjRef"/>.
    /// </summary>
    bool IsMarshalByRefOrProxy(Type objType);

    /// <summary>
    /// Provides an object representation for the specified object.
    /// </summary>
    /// <param name="obj">An object which reference should be retrieved.</param>
    /// <exception cref="ArgumentNullException">If an object is null.</exception>
    /// <exception cref="ArgumentException">If an object is not of type <see cref="MarshalByRefObject"/> or <see cref="IServiceProxy"/>.</exception>
    ObjRef GetObjRefFor(object obj);

    /// <summary>
    /// Translates an object representation to a real object instance.
    /// </summary>
    /// <param name="objRef">An object which should be retrieved.</param>
    /// <exception cref="ArgumentNullException">If an object is null.</exception>
    /// <exception cref="RemotingException">If an object could not be retrieved.</exception>
    /// <exception cref="TransportException">If an object could not be retrieved from a remote source.</exception>
    /// <exception cref="UnknownRemoteObjectException">If an object could not be found.</exception>
    object GetRealObjectFor(ObjRef objRef);
}
