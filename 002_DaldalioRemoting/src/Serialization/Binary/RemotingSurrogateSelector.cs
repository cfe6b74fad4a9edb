/*
 * Chooses serialization surrogates for remoting when the streaming context holds an
 * IMessageSerializationContext. Marshal-by-reference objects, proxies and COM objects are written
 * as ObjRef data obtained from that context, and Type instances are written as a TypeHolder
 * holding the type and assembly names. Any other type, or any other kind of context, falls through
 * to the chained selector. Both surrogates only write. On reading, the TypeHolder data rebuilds
 * itself and resolves the Type through the context's TypeNameBinder.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Daldalio.Remoting.Utils;
using Daldalio.Serialization;
using ISerializationSurrogate = Daldalio.Serialization.ISerializationSurrogate;
using ISurrogateSelector = Daldalio.Serialization.ISurrogateSelector;

namespace Daldalio.Remoting.Serialization.Binary
{
	internal class RemotingSurrogateSelector : ISurrogateSelector
	{
		private readonly ObjRefSurrogate objRefSurrogate = new ObjRefSurrogate();
		private readonly TypeSurrogate typeSurrogate = new TypeSurrogate();

		/// <summary>
		/// Set by ChainSelector; while null, an unmatched type makes GetSurrogate return null with
		/// a null selector.
		/// </summary>
		private ISurrogateSelector? next;

		public void ChainSelector(ISurrogateSelector selector)
		{
			this.next = selector;
		}

		public ISurrogateSelector? GetNextSelector()
		{
			return this.next;
		}

		public ISerializationSurrogate? GetSurrogate(Type type, StreamingContext context, out ISurrogateSelector? selector)
		{
			var remotingContext = context.Context as IMessageSerializationContext;
			if (remotingContext != null)
			{
				if (remotingContext.IsMarshalByRefOrProxy(type))
				{
					selector = this;
					return this.objRefSurrogate;
				}

				if (type.IsCOMObject)
				{
					selector = this;
					return this.objRefSurrogate;
				}

				// IsAssignableFrom also matches subclasses of Type, which matters because a Type
				// instance's runtime class is a derived class.
				if (typeof(Type).IsAssignableFrom(type))
				{
					selector = this;
					return this.typeSurrogate;
				}
			}

			if (this.next!=null)
			{
				return this.next.GetSurrogate(type, context, out selector);
			}

			selector = null;
			return null;
		}
		
		private class ObjRefSurrogate : ISerializationSurrogate
		{
			public void GetObjectData(object? obj, SerializationInfo info, StreamingContext context)
			{
				// The null-forgiving cast holds because GetSurrogate hands out this surrogate only
				// when Context is an IMessageSerializationContext.
				var remotingContext = (IMessageSerializationContext)context.Context!;
				ObjRef objRef = remotingContext.GetObjRefFor(obj);

				objRef.GetObjectData(info, context);
			}

			public object? SetObjectData(object? obj, SerializationInfo info, StreamingContext context, ISurrogateSelector? selector)
			{
				throw new NotSupportedException();
			}
		}

		private class TypeSurrogate : ISerializationSurrogate
		{
			public void GetObjectData(object? obj, SerializationInfo info, StreamingContext context)
			{
				var holder = new TypeHolder((Type)obj!);
				holder.GetObjectData(info, context);
			}

			public object? SetObjectData(object? obj, SerializationInfo info, StreamingContext context, ISurrogateSelector? selector)
			{
				throw new NotSupportedException();
			}
		}

		[Serializable]
		private class TypeHolder : IObjectReference, ISerializable
		{
			private const string fieldTypeName = "Type";
			private const string fieldAssemblyName = "Assembly";

			private readonly string typeName;
			private readonly string assemblyName;

			public TypeHolder(Type type)
			{
				this.typeName = type.FullName!;
				this.assemblyName = type.Assembly.GetName().FullName!;
			}

			protected TypeHolder(SerializationInfo info, StreamingContext context)
			{
				ExceptionHelper.ThrowIfNull(info, nameof(info));

				this.typeName = info.GetString(fieldTypeName)!;
				this.assemblyName = info.GetString(fieldAssemblyName)!;
			}

			/// <summary>
			/// Runs after the deserialization constructor has read both names. Binding runs with
			/// exceptions enabled, so a disallowed assembly throws UnsafeDeserializationException
			/// instead of yielding a null Type.
			/// </summary>
			public object GetRealObject(StreamingContext context)
			{
				var remotingContext = (IMessageSerializationContext)context.Context!;
				return remotingContext.TypeNameBinder.BindToType(
					this.typeName!,
					this.assemblyName == null
					? null
					: new AssemblyName(this.assemblyName),
					false)!;
			}

			public void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				ExceptionHelper.ThrowIfNull(info, nameof(info));

				// SetType records TypeHolder as the stored type, so the reader constructs a
				// TypeHolder and then asks it for the real Type through IObjectReference.
				info.SetType(typeof(TypeHolder));
				info.AddValue(fieldTypeName, this.typeName);
				info.AddValue(fieldAssemblyName, this.assemblyName);
			}
		}
	}
}
