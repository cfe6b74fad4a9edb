/*
 * Pairs a typed id with display text; ToString shows the text, else the id, else an empty string.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
    public class ListItem<T>
    {
        public ListItem()
        {
            Id = default(T);
            // ListItem<int> thus gets Text "0"; reference-type ids leave both null.
            Text = Id == null ? null : Id.ToString();
        }

        public ListItem(T id, string text)
        {
            Id = id;
            Text = text;
        }

        public override string ToString()
        {
            return this.Text ?? (this.Id == null ? string.Empty : this.Id.ToString());
        }

        public string Text { get; set; }
        public T Id { get; set; }
    }
}
