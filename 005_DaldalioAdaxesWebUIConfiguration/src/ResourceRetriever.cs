using System.Drawing;
using System.IO;
using System.Reflection;

namespace Daldalio.Adaxes.Web.UI.Configuration
{
    /// <summary>
    /// Provides methods for retrieving embedded resources.
    /// </summary>
    public static class ResourceRetriever
    {
        /// <summary>
        /// Manifest resource names follow the pattern "namespace + folder path + file name". For
        /// example, "x.png" resolves to this namespace followed by ".Resources.Images.x.png".
        /// </summary>
        private const string imageResourcePath = ".Resources.Images.";

        private const string htmlResourcePath = ".Resources.Html.";

        /// <summary>
        /// Gets the image resource.
        /// </summary>
        /// <param name="resourceName">Name of the resource.</param>
        /// <returns>Image resource with the specified name.</returns>
        public static Image GetImageResource(string resourceName)
        {
            string resourceNameFull = typeof(ResourceRetriever).Namespace + imageResourcePath + resourceName;
            Assembly assembly = Assembly.GetExecutingAssembly();
            
            // If the name is not found, GetManifestResourceStream returns null and the constructor
            // throws instead of returning null. The Bitmap keeps reading from the stream, so the
            // stream is not disposed here.
            return new Bitmap(assembly.GetManifestResourceStream(resourceNameFull));
        }

        /// <summary>
        /// Gets the icon resource.
        /// </summary>
        /// <param name="resourceName">Name of the resource.</param>
        /// <returns>Icon resource with the specified name.</returns>
        public static Icon GetIconResource(string resourceName)
        {
            // Icons are looked up in the same Images folder as bitmaps.
            string resourceNameFull = typeof(ResourceRetriever).Namespace + imageResourcePath + resourceName;
            Assembly assembly = Assembly.GetExecutingAssembly();

            return new Icon(assembly.GetManifestResourceStream(resourceNameFull));
        }

        /// <summary>
        /// Gets the HTML resource.
        /// </summary>
        /// <param name="resourceName">Name of the resource file.</param>
        /// <returns>Content of the HTML resource with the specified name.</returns>
        public static string GetHtmlResource(string resourceName)
        {
            string resourceNameFull = typeof(ResourceRetriever).Namespace + htmlResourcePath + resourceName;
            Assembly assembly = Assembly.GetExecutingAssembly();
            
            // Disposing the reader also closes the resource stream.
            using (StreamReader sr = new StreamReader(assembly.GetManifestResourceStream(resourceNameFull)))
            {
                return sr.ReadToEnd();
            }
        }
    }
}
