/*
 * Describes a remote object by its URI and, unless marked lightweight, by its TypeInfo, and
 * serializes itself through ISerializable. ToLightweight makes a copy that omits the type
 * information both when written and when read back. On deserialization, GetRealObject lets an
 * IMessageSerializationContext substitute the real object or proxy for this descriptor.
 */
using System;
using System.Runtime.Serialization;
using Daldalio.Remoting.Serialization;
using Daldalio.Remoting.Utils;

namespace Daldalio.Remoting
{
	[Serializable]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class ObjRef : IObjectReference, ISerializable
	{
		[Flags]
		private enum ObjRefOptions
		{
			None = 0,
			Lightweight = 0x1
		}

		#region Serialization fields

		private const string fieldNameUri = "Uri";
		private const string fieldNameOptions = "Options";
		private const string fieldNameTypeInfo = "TypeInfo";

		#endregion

		private readonly string uri;
		private readonly ObjRefOptions options;
		private readonly TypeInfo? typeInfo;

		public ObjRef(MarshalByRefObjectBase obj, string baseUri)
		{
			ExceptionHelper.ThrowIfNull(obj, nameof(obj));
			ExceptionHelper.ThrowIfNullOrEmpty(baseUri, nameof(baseUri));

			// ObjectId always begins with "/", so it supplies the separator between the base URI
			// and the id.
			uri = baseUri + obj.ObjectId;
			typeInfo = TypeInfo.GetForType(obj.GetType());
		}

		internal ObjRef(string uri, TypeInfo typeInfo)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(uri, nameof(uri));

			this.uri = uri;
			this.typeInfo = typeInfo;
		}

		#region Serialization

		protected ObjRef(SerializationInfo info, StreamingContext context)
		{
			ExceptionHelper.ThrowIfNull(info, nameof(info));
			uri = info.GetString(fieldNameUri)!;
			options = (ObjRefOptions)info.GetInt32(fieldNameOptions);
			// TypeInfo is read only when the Lightweight flag is clear, mirroring GetObjectData;
			// lightweight references come back with a null TypeInfo.
			if ((options & ObjRefOptions.Lightweight) == 0)
				typeInfo = (TypeInfo)info.GetValue(fieldNameTypeInfo, typeof(TypeInfo))!;
		}

		private ObjRef(string uri)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(uri, nameof(uri));
			this.uri = uri;
			options = ObjRefOptions.Lightweight;
		}

		public virtual object GetRealObject(StreamingContext context)
		{
			var serializationContext = context.Context as IMessageSerializationContext;
			// Without a messaging serialization context, the descriptor itself becomes the
			// deserialized result.
			if (serializationContext == null)
				return this;
			return serializationContext.GetRealObjectFor(this);
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			ExceptionHelper.ThrowIfNull(info, nameof(info));

			// SetType makes derived types deserialize as plain ObjRef.
			info.SetType(typeof(ObjRef));
			info.AddValue(fieldNameUri, uri);
			info.AddValue(fieldNameOptions, (int)options);

			if ((options & ObjRefOptions.Lightweight) == 0)
				info.AddValue(fieldNameTypeInfo, typeInfo);
		}

		#endregion

		public string Uri => uri;
		public TypeInfo? TypeInfo => typeInfo;

		public ObjRef ToLightweight()
		{
			return new ObjRef(uri);
		}
	}
}
