/*
 * Describes one entry of an image combo box: text, image index, tag object and id. Shorter
 * constructors chain down, defaulting to empty text, image index -1 and a null tag.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.ImageComboBox
{
    internal class ImageComboBoxItem
    {
        public ImageComboBoxItem()
            : this("")
        {
        }

        public ImageComboBoxItem(string text)
            : this(text, -1)
        {
        }

        public ImageComboBoxItem(string text, int imageIndex)
            : this(text, imageIndex, null)
        {
        }

        /// <summary>
        /// The id defaults to the text, so ("Disk", 2) yields Id "Disk"; ToString also returns the
        /// text.
        /// </summary>
        public ImageComboBoxItem(string text, int imageIndex, object tag)
            : this(text, imageIndex, tag, text)
        {
        }

        public ImageComboBoxItem(string text, int imageIndex, object tag, string id)
        {
            Text = text;
            ImageIndex = imageIndex;
            Tag = tag;
            Id = id;
        }

        public override string ToString()
        {
            return Text;
        }

        public string Text { get; set; }
        public int ImageIndex { get; set; }
        public object Tag { get; set; }
        public string Id { get; set; }
    }
}
