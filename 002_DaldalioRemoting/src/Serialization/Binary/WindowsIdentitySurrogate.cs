using System.Runtime.Serialization;
using System.Security.Principal;
using Daldalio.Remoting.Utils;
using ISerializationSurrogate = Daldalio.Serialization.ISerializationSurrogate;
using ISurrogateSelector = Daldalio.Serialization.ISurrogateSelector;

namespace Daldalio.Remoting.Serialization.Binary
{
	/// <summary>
	/// A <see cref="WindowsIdentity"/> carries a logon token handle, which means nothing in another
	/// process; reading one from the wire would hand the reader a handle number chosen by the
	/// sender. Serializing is left to the identity, reading it is refused.
	/// </summary>
	internal sealed class WindowsIdentitySurrogate : ISerializationSurrogate
	{
		public void GetObjectData(object? obj, SerializationInfo info, StreamingContext context)
		{
			ExceptionHelper.ThrowIfNull(obj, nameof(obj));

			((ISerializable)obj!).GetObjectData(info, context);
		}

		public object? SetObjectData(object? obj, SerializationInfo info, StreamingContext context, ISurrogateSelector? selector)
		{
			throw UnsafeDeserializationException.CreateFor(typeof(WindowsIdentity).FullName!);
		}
	}
}
