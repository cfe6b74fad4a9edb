using System;

namespace Daldalio.Adaxes.Web.Common.Utils
{
    /// <summary>
    /// The class provides file format description. It is used with file upload control.
    /// </summary>
    public abstract class FileFormat
    {
        #region Public Constants

        static readonly JpgFileFormat jpg = new JpgFileFormat();
        static readonly GifFileFormat gif = new GifFileFormat();
        static readonly PngFileFormat png = new PngFileFormat();
        static readonly SvgFileFormat svg = new SvgFileFormat();

        /// <summary>
        /// JPEG File Interchange Format.
        /// </summary>
        public static FileFormat Jpg
        {
            get { return jpg; }
        }

        /// <summary>
        /// Graphics Interchange Format
        /// </summary>
        public static FileFormat Gif
        {
            get { return gif; }
        }

        /// <summary>
        /// Portable Network Graphics.
        /// </summary>
        public static FileFormat Png
        {
            get { return png; }
        }

        /// <summary>
        /// Scalable Vector Graphics.
        /// </summary>
        public static FileFormat Svg
        {
            get { return svg; }
        }
        #endregion

        #region public properties

        /// <summary>
        /// File's Mime Type.
        /// </summary>
        public abstract string MimeType { get; }

        #endregion // __________ public properties

        #region public methods

        /// <summary>
        /// Returns file format for specified bytes.
        /// </summary>
        /// <param name="fileBinary">File content.</param>
        /// <returns>File format if is supported, otherwise returns <c>null</c>.</returns>
        public static FileFormat GetFileFormat(byte[] fileBinary)
        {
            // SVG is tested first because its check scans the whole content for a signature, while
            // the others only compare leading bytes.
            if (Svg.CheckFormat(fileBinary))
            {
                return Svg;
            }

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

            // Null means the content matches none of the supported formats.
            return null;
        }

        #endregion // __________ public methods

        #region protected methods

        /// <summary>
        /// Checks file format.
        /// </summary>
        /// <param name="fileBinary">File content.</param>
        /// <returns><c>true</c> if specified file content may match file format definition; 
        /// otherwise <c>false</c></returns>
        protected abstract bool CheckFormat(byte[] fileBinary);

        #endregion // __________ protected methods

        #region private methods

        /// <summary>
        /// Determines whether the binary array starts with a prefix.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="prefix">The prefix.</param>
        /// <returns><c>true</c> if the specified binary array has the prefix; otherwise, false.</returns>
        private static bool StartWith(byte[] array, byte[] prefix)
        {
            // A prefix longer than the content can never match, so short or empty arrays return
            // false rather than read past the end.
            if (array.Length < prefix.Length)
            {
                return false;
            }

            for (int i = 0; i < prefix.Length; ++i)
            {
                if (array[i] != prefix[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Determines whether the binary array contains a signature.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="signature">The signature.</param>
        /// <returns><c>true</c> if the specified binary array has the signature; otherwise, <c>false</c>.</returns>
        private static bool Contain(byte[] array, byte[] signature)
        {
            if (array.Length < signature.Length)
            {
                return false;
            }

            // Counts how many signature bytes have matched in a row; a mismatch restarts the count
            // at zero.
            int j = 0;
            for (int i = 0; i < array.Length; ++i)
            {
                if (array[i] == signature[j])
                {
                    ++j;
                    if (j >= signature.Length)
                    {
                        return true;
                    }
                }
                else
                {
                    // After a mismatch the current byte is not retried as the start of a new
                    // match, so a signature that overlaps a partial match can be missed.
                    if (j != 0)
                    {
                        j = 0;
                    }
                }
            }

            return false;
        }
        #endregion // __________ private methods


        #region Derived Classes

        /// <summary>
        /// Recognised by the first two bytes only, so any content with that prefix is reported as
        /// JPEG.
        /// </summary>
        private class JpgFileFormat : FileFormat
        {
            #region public properties
            public override string MimeType
            {
                get { return "image/jpeg"; }
            }
            #endregion // __________ public properties

            #region protected methods
            /// <summary>
            /// Checks file format.
            /// </summary>
            /// <param name="fileBinary">File content.</param>
            /// <returns><c>true</c> if specified file content may match file format definition; 
            /// otherwise <c>false</c></returns>
            protected override bool CheckFormat(byte[] fileBinary)
            {
                if (fileBinary == null)
                {
                    throw new ArgumentNullException("fileBinary");
                }

                return StartWith(fileBinary, headerBytes);
            }
            #endregion // __________ protected methods

            private static readonly byte[] headerBytes = { 0xFF, 0xD8 };
        }

        /// <summary>
        /// Matches on the first three bytes, which do not distinguish between GIF variants.
        /// </summary>
        private class GifFileFormat : FileFormat
        {
            #region public properties
            public override string MimeType
            {
                get { return "image/gif"; }
            }
            #endregion // __________ public properties

            #region protected methods
            /// <summary>
            /// Checks file format.
            /// </summary>
            /// <param name="fileBinary">File content.</param>
            /// <returns><c>true</c> if specified file content may match file format definition; 
            /// otherwise <c>false</c></returns>
            protected override bool CheckFormat(byte[] fileBinary)
            {
                if (fileBinary == null)
                {
                    throw new ArgumentNullException("fileBinary");
                }

                return StartWith(fileBinary, headerBytes);
            }
            #endregion // __________ protected methods

            private static readonly byte[] headerBytes = { 0x47, 0x49, 0x46 };
        }

        /// <summary>
        /// Requires the full eight-byte header, so truncated content is rejected.
        /// </summary>
        private class PngFileFormat : FileFormat
        {
            #region public properties
            public override string MimeType
            {
                get { return "image/png"; }
            }
            #endregion // __________ public properties

            #region protected methods
            /// <summary>
            /// Checks file format.
            /// </summary>
            /// <param name="fileBinary">File content.</param>
            /// <returns><c>true</c> if specified file content may match file format definition; 
            /// otherwise <c>false</c></returns>
            protected override bool CheckFormat(byte[] fileBinary)
            {
                if (fileBinary == null)
                {
                    throw new ArgumentNullException("fileBinary");
                }

                return StartWith(fileBinary, headerBytes);
            }
            #endregion // __________ protected methods

            private static readonly byte[] headerBytes = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
        }

        /// <summary>
        /// Unlike the other formats, the signature may appear anywhere in the content, since markup
        /// can come before the root element.
        /// </summary>
        private class SvgFileFormat : FileFormat
        {
            #region public properties
            public override string MimeType
            {
                get { return "image/svg+xml"; }
            }
            #endregion // __________ public properties

            #region protected methods
            /// <summary>
            /// Checks file format.
            /// </summary>
            /// <param name="fileBinary">File content.</param>
            /// <returns><c>true</c> if specified file content may match file format definition; 
            /// otherwise <c>false</c></returns>
            protected override bool CheckFormat(byte[] fileBinary)
            {
                if (fileBinary == null)
                {
                    throw new ArgumentNullException("fileBinary");
                }

                return Contain(fileBinary, signatureBytes);
            }
            #endregion // __________ protected methods

            private static readonly byte[] signatureBytes = { 0x3C, 0x73, 0x76, 0x67 };
        }

        #endregion // _Derived Classe
    }
}
