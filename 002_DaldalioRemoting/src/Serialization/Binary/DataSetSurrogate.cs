using System;
using System.Data;
using System.Reflection;
using System.Runtime.Serialization;
using Daldalio.Remoting.Resources;
using Daldalio.Remoting.Utils;
using ISerializationSurrogate = Daldalio.Serialization.ISerializationSurrogate;
using ISurrogateSelector = Daldalio.Serialization.ISurrogateSelector;

namespace Daldalio.Remoting.Serialization.Binary
{
	/// <summary>
	/// Serializes a <see cref="DataSet"/> as it does itself, but refuses to read one written in
	/// the binary remoting format, which can carry arbitrary objects; only the XML format is read.
	/// </summary>
	internal sealed class DataSetSurrogate : ISerializationSurrogate
	{
		private const string fieldNameRemotingFormat = "DataSet.RemotingFormat";

		public void GetObjectData(object? obj, SerializationInfo info, StreamingContext context)
		{
			ExceptionHelper.ThrowIfNull(obj, nameof(obj));

			((ISerializable)obj!).GetObjectData(info, context);
		}

		public object? SetObjectData(object? obj, SerializationInfo info, StreamingContext context, ISurrogateSelector? selector)
		{
			ExceptionHelper.ThrowIfNull(info, nameof(info));

			foreach (SerializationEntry entry in info)
			{
				if (entry.Name == fieldNameRemotingFormat
					&& entry.Value != null
					&& (SerializationFormat)Convert.ToInt32(entry.Value, System.Globalization.CultureInfo.InvariantCulture) != SerializationFormat.Xml)
				{
					throw new SerializationException(Strings.ErrorDataSetContainsUnsafeData);
				}
			}

			// The data set's own serialization constructor reads the XML content.
			var type = obj?.GetType() ?? typeof(DataSet);
			return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
				null, new object[] { info, context }, null);
		}
	}
}
