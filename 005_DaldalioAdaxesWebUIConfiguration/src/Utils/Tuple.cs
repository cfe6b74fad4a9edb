/*
 * A two-item pair whose items are set once in the constructor; Create infers both type arguments
 * from its arguments.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
	#region Tuple API

	internal static class Tuple
	{
		public static Tuple<T1, T2> Create<T1, T2>(T1 item1, T2 item2)
		{
			var tuple = new Tuple<T1, T2>(item1, item2);
			return tuple;
		}
	}

	internal class Tuple<T1, T2>
	{
		internal Tuple(T1 item1, T2 item2)
		{
			Item1 = item1;
			Item2 = item2;
		}

		public T1 Item1 { get; private set; }
		public T2 Item2 { get; private set; }
	}

	#endregion
}
