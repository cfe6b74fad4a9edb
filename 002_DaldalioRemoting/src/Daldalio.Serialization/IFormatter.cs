using System.IO;

namespace Daldalio.Serialization
{
	/// <summary>
	/// Serializes an object graph to a stream and reads it back.
	/// </summary>
	public interface IFormatter
	{
		void Serialize(Stream serializationStream, object graph);

		object Deserialize(Stream serializationStream);
	}
}
