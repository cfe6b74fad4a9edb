using System;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Utils
{
    /// <summary>
    /// Represents information about objectPhoto attribute.
    /// </summary>
    internal sealed class FileInfo
    {
        #region Fields

        private string fileName;
        private string contentType;
        private byte[] content;

        #endregion Fields

        #region Methods

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="Daldalio.Adaxes.Web.Utils.FileInfo"/> class.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="contentType">The content type.</param>
        /// <param name="content">The content.</param>
        public FileInfo(string fileName, string contentType, byte[] content)
        {
            // Every argument is required, and empty strings are rejected as well as nulls. An
            // empty content array is allowed.
            ExceptionHelper.ThrowIfNullOrEmpty(fileName, "fileName");
            ExceptionHelper.ThrowIfNullOrEmpty(contentType, "contentType");
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }

            this.fileName = fileName;
            this.contentType = contentType;
            // The array is stored by reference, so later changes made by the caller show through
            // Content.
            this.content = content;
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        public string FileName
        {
            get
            {
                return this.fileName;
            }
        }

        /// <summary>
        /// Gets the mime type of the file.
        /// </summary>
        /// <value>The mime type of the file.</value>
        public string ContentType
        {
            get
            {
                return this.contentType;
            }
        }

        /// <summary>
        /// Gets the binary content of the file.
        /// </summary>
        public byte[] Content
        {
            get { return this.content; }
        }

        #endregion Properties
    }
}
