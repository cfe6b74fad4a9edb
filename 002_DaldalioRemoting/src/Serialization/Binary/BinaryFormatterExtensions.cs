/*
 * Reconfigures a BinaryFormatter in place by wrapping its existing binder and surrogate selector,
 * then returns the same instance so calls can be chained.
 */
using System.Runtime.CompilerServices;
using Daldalio.Remoting.Utils;
using Daldalio.Serialization;
using Daldalio.Serialization.Formatters.Binary;

namespace Daldalio.Remoting.Serialization.Binary
{
	public static class BinaryFormatterExtensions
	{
		public static BinaryFormatter Safe(this BinaryFormatter formatter, ITypeNameBinder? typeNameBinder = null)
		{
			ExceptionHelper.ThrowIfNull(formatter, nameof(formatter));

			// Each wrapper is skipped if it is already present, so repeated calls change nothing.
			if (!(formatter.Binder is SafeSerializationBinder))
			{
				// A binder built from empty parameters allows all assemblies and filters only its
				// built-in blacklist.
				formatter.Binder = new SafeSerializationBinder(typeNameBinder ?? new TypeNameBinder(new TypeNameBinderParams()), formatter.Binder);
			}

			if (!(formatter.SurrogateSelector is SafeSurrogateSelector))
			{
				formatter.SurrogateSelector = new SafeSurrogateSelector(formatter.SurrogateSelector);
			}

			return formatter;
		}
	}
}
