namespace Daldalio.Adaxes.Models.Directory
{
    /// <summary>
    /// A binary property value: its bytes, or the ID under which the web app keeps them, with the
    /// size and MIME type for display.
    /// </summary>
    public class BinaryBlobDto
    {
        public string Id { get; set; }

        public byte[] Data { get; set; }

        public int Size { get; set; }

        public string Type { get; set; }
    }
}
