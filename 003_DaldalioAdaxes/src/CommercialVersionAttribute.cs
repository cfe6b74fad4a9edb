using System;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes
{
    /// <summary>
    /// Defines a commercial product version attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public sealed class CommercialVersionAttribute : Attribute
    {
        #region Private members

        private readonly string version;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the CommercialVersionAttribute class.
        /// </summary>
        /// <param name="version">Version description string.</param>
        public CommercialVersionAttribute(string version)
        {
            // Null or empty version text is rejected, so Version is never empty for a constructed
            // attribute.
            ExceptionHelper.ThrowIfNullOrEmpty(version, "version");
            this.version = version;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// The version description string.
        /// </summary>
        public string Version
        {
            get { return version; }
        }

        #endregion
    }
}
