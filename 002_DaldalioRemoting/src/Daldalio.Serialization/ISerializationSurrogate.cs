using System.Runtime.Serialization;

namespace Daldalio.Serialization
{
	/// <summary>
	/// Serializes and deserializes objects of a type in place of the type itself.
	/// </summary>
	public interface ISerializationSurrogate
	{
		void GetObjectData(object obj, SerializationInfo info, StreamingContext context);

		/// <summary>
		/// Fills <paramref name="obj"/> or returns the object to use instead of it.
		/// </summary>
		object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector);
	}
}
