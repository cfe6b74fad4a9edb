using System;
using System.IO;
using System.Runtime.Serialization;

namespace Daldalio.Serialization.Formatters.Binary
{
	/// <summary>
	/// Binary formatter of the suite. The work is done by the platform's binary formatter; this
	/// class hands it the suite's binder and surrogate selectors. On .NET 9 and later the
	/// application must reference the System.Runtime.Serialization.Formatters package and set
	/// EnableUnsafeBinaryFormatterSerialization, or the platform formatter throws.
	/// </summary>
	public sealed class BinaryFormatter : IFormatter
	{
		public BinaryFormatter()
		{
			Context = new StreamingContext(StreamingContextStates.All);
		}

		public BinaryFormatter(ISurrogateSelector selector, StreamingContext context)
		{
			SurrogateSelector = selector;
			Context = context;
		}

		public SerializationBinder Binder { get; set; }

		public ISurrogateSelector SurrogateSelector { get; set; }

		public StreamingContext Context { get; set; }

		public void Serialize(Stream serializationStream, object graph)
		{
			CreatePlatformFormatter().Serialize(serializationStream, graph);
		}

		public object Deserialize(Stream serializationStream)
		{
			return CreatePlatformFormatter().Deserialize(serializationStream);
		}

		private System.Runtime.Serialization.Formatters.Binary.BinaryFormatter CreatePlatformFormatter()
		{
			return new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter
			{
				Binder = Binder == null ? null : new BinderAdapter(Binder),
				SurrogateSelector = SurrogateSelector == null ? null : new SurrogateSelectorAdapter(SurrogateSelector),
				Context = Context
			};
		}

		/// <summary>
		/// Presents a suite binder to the platform formatter.
		/// </summary>
		private sealed class BinderAdapter : System.Runtime.Serialization.SerializationBinder
		{
			private readonly SerializationBinder binder;

			public BinderAdapter(SerializationBinder binder)
			{
				this.binder = binder;
			}

			public override Type BindToType(string assemblyName, string typeName)
			{
				return binder.BindToType(assemblyName, typeName);
			}
		}

		/// <summary>
		/// Presents a suite surrogate selector (and the chain behind it) to the platform formatter.
		/// </summary>
		private sealed class SurrogateSelectorAdapter : System.Runtime.Serialization.ISurrogateSelector
		{
			private readonly ISurrogateSelector selector;

			public SurrogateSelectorAdapter(ISurrogateSelector selector)
			{
				this.selector = selector;
			}

			public void ChainSelector(System.Runtime.Serialization.ISurrogateSelector selector)
			{
				throw new NotSupportedException();
			}

			public System.Runtime.Serialization.ISurrogateSelector GetNextSelector()
			{
				var next = selector.GetNextSelector();
				return next == null ? null : new SurrogateSelectorAdapter(next);
			}

			public System.Runtime.Serialization.ISerializationSurrogate GetSurrogate(Type type, StreamingContext context,
				out System.Runtime.Serialization.ISurrogateSelector selector)
			{
				var surrogate = this.selector.GetSurrogate(type, context, out var foundIn);
				if (surrogate == null)
				{
					selector = null;
					return null;
				}
				selector = foundIn == this.selector || foundIn == null ? this : new SurrogateSelectorAdapter(foundIn);
				return new SurrogateAdapter(surrogate, foundIn);
			}
		}

		/// <summary>
		/// Presents a suite surrogate to the platform formatter.
		/// </summary>
		private sealed class SurrogateAdapter : System.Runtime.Serialization.ISerializationSurrogate
		{
			private readonly ISerializationSurrogate surrogate;
			private readonly ISurrogateSelector selector;

			public SurrogateAdapter(ISerializationSurrogate surrogate, ISurrogateSelector selector)
			{
				this.surrogate = surrogate;
				this.selector = selector;
			}

			public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
			{
				surrogate.GetObjectData(obj, info, context);
			}

			public object SetObjectData(object obj, SerializationInfo info, StreamingContext context,
				System.Runtime.Serialization.ISurrogateSelector selector)
			{
				return surrogate.SetObjectData(obj, info, context, this.selector);
			}
		}
	}
}
