namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
    /// <summary>
    /// A combo box entry: the combo shows Text, the code reads Tag.
    /// </summary>
    internal class ComboBoxItem
    {
        public ComboBoxItem(object tag, string text)
        {
            Tag = tag;
            Text = text;
        }

        public object Tag { get; private set; }

        public string Text { get; private set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
