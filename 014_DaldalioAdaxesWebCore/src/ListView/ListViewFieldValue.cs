/*
 * Pairs a field name with its value; the name must be non-empty, the value may be null or any
 * object, and neither can change after construction.
 */
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.ListView
{
	public class ListViewFieldValue
	{
		#region Fields (2) 

		private readonly string name;
		private readonly object value;

		#endregion Fields 

		#region Constructors (1) 

		public ListViewFieldValue(string name, object value)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, "column");

			this.name = name;
			this.value = value;
		}

		#endregion Constructors 

		#region Properties (2) 

		public string Name
		{
			get
			{
				return this.name;
			}
		}

		public object Value
		{
			get
			{
				return this.value;
			}
		}

		#endregion Properties 
	}
}
