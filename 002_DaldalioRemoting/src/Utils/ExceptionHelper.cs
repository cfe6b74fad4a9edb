using System;
using Daldalio.Remoting.Resources;

namespace Daldalio.Remoting.Utils
{
	/// <summary>
	/// Argument checks shared by the remoting classes.
	/// </summary>
	public static class ExceptionHelper
	{
		/// <summary>
		/// Throws <see cref="ArgumentNullException"/> if <paramref name="value"/> is <c>null</c>.
		/// </summary>
		public static void ThrowIfNull(object value, string valueName)
		{
			if (value == null)
				throw new ArgumentNullException(valueName);
		}

		/// <summary>
		/// Throws <see cref="ArgumentNullException"/> for a <c>null</c> string and
		/// <see cref="ArgumentException"/> for an empty one.
		/// </summary>
		public static void ThrowIfNullOrEmpty(string value, string valueName)
		{
			if (value == null)
				throw new ArgumentNullException(valueName);
			if (value.Length == 0)
				throw new ArgumentException(Strings.ErrorParamStringCannotBeEmpty, valueName);
		}
	}
}
