/*
 * Wraps a reference value; ToString returns an empty string when Value is null.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.MoveMailbox
{
	public class Item<T> where T : class
	{
		public override string ToString()
		{
			if (this.Value == null) return string.Empty;
			return this.Value.ToString();
		}

		public T Value { get; set; }

		public Item()
		{
			this.Value = null;
		}
	}
}
