/*
 * Wraps a SurrogateSelector that registers surrogates for DataSet and WindowsIdentity, optionally
 * chained to another selector. Every ISurrogateSelector call is forwarded to that wrapped
 * selector.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Principal;
using Daldalio.Remoting.Utils;
using Daldalio.Serialization;
using ISurrogateSelector = Daldalio.Serialization.ISurrogateSelector;
using ISerializationSurrogate = Daldalio.Serialization.ISerializationSurrogate;
using SurrogateSelector = Daldalio.Serialization.SurrogateSelector;

namespace Daldalio.Remoting.Serialization.Binary
{
	internal sealed class SafeSurrogateSelector : ISurrogateSelector
	{
		private readonly SurrogateSelector surrogateSelector;

		public SafeSurrogateSelector(ISurrogateSelector? nextSelector = null)
		{
			this.surrogateSelector = new SurrogateSelector();
			if (nextSelector != null)
			{
				this.surrogateSelector.ChainSelector(nextSelector);
			}

			// Add surrogates for particular cases

			var context = new StreamingContext(StreamingContextStates.All);

			this.surrogateSelector.AddSurrogate(typeof(DataSet), context, new DataSetSurrogate());
			this.surrogateSelector.AddSurrogate(typeof(WindowsIdentity), context, new WindowsIdentitySurrogate());
		}

		public void ChainSelector(ISurrogateSelector selector)
		{
			// A null selector is ignored, which leaves any existing chain in place.
			if (selector != null)
				this.surrogateSelector.ChainSelector(selector);
		}

		public ISurrogateSelector? GetNextSelector()
		{
			return this.surrogateSelector.GetNextSelector();
		}

		public ISerializationSurrogate? GetSurrogate(Type type, StreamingContext context, out ISurrogateSelector? selector)
		{
			// The result and the out selector come unchanged from the wrapped SurrogateSelector.
			return this.surrogateSelector.GetSurrogate(type, context, out selector);
		}
	}
}
