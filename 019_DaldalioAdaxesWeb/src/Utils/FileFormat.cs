/*
 * Recognizes JPEG, GIF and PNG content by its leading bytes and reports the matching MIME type.
 * Each private nested subclass holds its own header prefix and checks it through the shared
 * StartWith helper. One static instance of each is exposed through Jpg, Gif and Png. GetFileFormat
 * tries these in that fixed order and returns the first match, or null when none matches.
 */
using System;

namespace Daldalio.Adaxes.Web.Utils
{
    /// <summary>
    /// Specifies format of the binary data.
    /// </summary>
    public abstract class FileFormat
    {
        /// <summary>
        /// JPEG recognizer; being private and nested, it can only be created here, and its single
        /// instance is the jpg field.
        /// </summary>
        private class JpgFileFormat : FileFormat
        {
            public override string MimeType
            {
                get
                {
                    return "image/jpeg";
                }
            }

            /// <summary>
            /// Prefix compared against the start of the content; the array is shared by every
            /// check, so changing its contents would change all later results.
            /// </summary>
            private static readonly byte[] headerBytes = new byte[] { 0xFF, 0xD8 };

            protected override bool CheckFormat(byte[] fileBinary)
            {
                if (fileBinary == null)
                {
                    throw new ArgumentNullException("fileBinary");
                }

                return StartWith(fileBinary, headerBytes);
            }
        }

        private class GifFileFormat : FileFormat
        {
            public override string MimeType
            {
                get
                {
                    return "image/gif";
                }
            }

            private static readonly byte[] headerBytes = new byte[] { 0x47, 0x49, 0x46 };

            protected override bool CheckFormat(byte[] fileBinary)
            {
                if (fileBinary == null)
                {
                    throw new ArgumentNullException("fileBinary");
                }

                return StartWith(fileBinary, headerBytes);
            }
        }

        private class PngFileFormat : FileFormat
        {
            /// <summary>
            /// The PNG prefix is eight bytes long, so content shorter than that never matches PNG.
            /// </summary>
            private static readonly byte[] headerBytes = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

            public override string MimeType
            {
                get
                {
                    return "image/png";
                }
            }

            protected override bool CheckFormat(byte[] fileBinary)
            {
                if (fileBinary == null)
                {
                    throw new ArgumentNullException("fileBinary");
                }

                return StartWith(fileBinary, headerBytes);
            }
        }

        #region Fields

        /// <summary>
        /// Stateless single instances; the public Jpg, Gif and Png properties return these same
        /// objects, so results can be compared by reference.
        /// </summary>
        private static readonly JpgFileFormat jpg = new JpgFileFormat();
        private static readonly GifFileFormat gif = new GifFileFormat();
        private static readonly PngFileFormat png = new PngFileFormat();

        #endregion Fields

        #region Methods

        /// <summary>
        /// Determines whether file has correct format.
        /// </summary>
        /// <param name="fileBinary">Binary file.</param>
        protected abstract bool CheckFormat(byte[] fileBinary);

        /// <summary>
        /// Gets file format of the file.
        /// </summary>
        /// <param name="fileBinary">Binary file.</param>
        public static FileFormat GetFileFormat(byte[] fileBinary)
        {
            // The first matching check wins. Null input throws ArgumentNullException from this
            // JPEG check before any other format is tried, and an empty array matches nothing and
            // yields null.
            if (Jpg.CheckFormat(fileBinary))
            {
                return Jpg;
            }
            if (Gif.CheckFormat(fileBinary))
            {
                return Gif;
            }
            if (Png.CheckFormat(fileBinary))
            {
                return Png;
            }
            return null;
        }

        /// <summary>
        /// Returns false at once when the array is shorter than the prefix, which keeps the loop
        /// from indexing past the end; otherwise it compares byte by byte and stops at the first
        /// difference. For example, a one-byte array against a two-byte prefix is false without any
        /// comparison, and an empty prefix would match anything.
        /// </summary>
        private static bool StartWith(byte[] array, byte[] prefix)
        {
            if (array.Length < prefix.Length)
            {
                return false;
            }

            for (int i = 0; i < prefix.Length; i++)
            {
                if (array[i] != prefix[i])
                {
                    return false;
                }
            }
            return true;
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets mime type for the format.
        /// </summary>
        public abstract string MimeType { get; }

        /// <summary>
        /// Gets file format for JPG file.
        /// </summary>
        public static FileFormat Jpg { get { return jpg; } }

        /// <summary>
        /// Gets file format for GIF file.
        /// </summary>
        public static FileFormat Gif { get { return gif; } }

        /// <summary>
        /// Gets file format for PNG file.
        /// </summary>
        public static FileFormat Png { get { return png; } }

        #endregion Properties
    }
}
