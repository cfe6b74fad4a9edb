using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Daldalio.Serialization
{
	/// <summary>
	/// Holds surrogates by exact type; a surrogate applies when its streaming context states
	/// share a flag with the states of the operation. Types it has no surrogate for are passed
	/// to the next selector.
	/// </summary>
	public class SurrogateSelector : ISurrogateSelector
	{
		private readonly Dictionary<Type, List<KeyValuePair<StreamingContextStates, ISerializationSurrogate>>> surrogates =
			new Dictionary<Type, List<KeyValuePair<StreamingContextStates, ISerializationSurrogate>>>();

		private ISurrogateSelector nextSelector;

		public virtual void AddSurrogate(Type type, StreamingContext context, ISerializationSurrogate surrogate)
		{
			if (type == null)
				throw new ArgumentNullException(nameof(type));
			if (surrogate == null)
				throw new ArgumentNullException(nameof(surrogate));

			lock (surrogates)
			{
				if (!surrogates.TryGetValue(type, out var list))
				{
					list = new List<KeyValuePair<StreamingContextStates, ISerializationSurrogate>>();
					surrogates.Add(type, list);
				}
				list.Add(new KeyValuePair<StreamingContextStates, ISerializationSurrogate>(context.State, surrogate));
			}
		}

		/// <summary>
		/// Sets the selector asked for types this one has no surrogate for.
		/// </summary>
		public virtual void ChainSelector(ISurrogateSelector selector)
		{
			if (selector == null)
				throw new ArgumentNullException(nameof(selector));

			nextSelector = selector;
		}

		public virtual ISurrogateSelector GetNextSelector()
		{
			return nextSelector;
		}

		public virtual ISerializationSurrogate GetSurrogate(Type type, StreamingContext context, out ISurrogateSelector selector)
		{
			if (type == null)
				throw new ArgumentNullException(nameof(type));

			lock (surrogates)
			{
				if (surrogates.TryGetValue(type, out var list))
				{
					foreach (var entry in list)
					{
						if ((entry.Key & context.State) != 0)
						{
							selector = this;
							return entry.Value;
						}
					}
				}
			}

			if (nextSelector != null)
				return nextSelector.GetSurrogate(type, context, out selector);

			selector = null;
			return null;
		}
	}
}
