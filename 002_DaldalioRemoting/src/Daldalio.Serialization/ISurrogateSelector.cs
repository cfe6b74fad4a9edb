using System;
using System.Runtime.Serialization;

namespace Daldalio.Serialization
{
	/// <summary>
	/// Finds the surrogate for a type. Selectors form a chain that is asked in order.
	/// </summary>
	public interface ISurrogateSelector
	{
		void ChainSelector(ISurrogateSelector selector);

		ISurrogateSelector GetNextSelector();

		/// <summary>
		/// Returns the surrogate for <paramref name="type"/>, or <c>null</c>;
		/// <paramref name="selector"/> is the selector in the chain that found it.
		/// </summary>
		ISerializationSurrogate GetSurrogate(Type type, StreamingContext context, out ISurrogateSelector selector);
	}
}
