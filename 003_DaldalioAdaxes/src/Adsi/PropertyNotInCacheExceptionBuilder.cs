namespace Daldalio.Adaxes.Adsi
{
    using Resources;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Adsi.Utils;

    /// <summary>
    /// Builds exception copied from COM+ exceptions. 
    /// Used when the requested property is not in cache.
    /// </summary>
    public class PropertyNotInCacheExceptionBuilder : ComExceptionBuilder
    {
        #region Fields
        private const int E_ADS_PROPERTY_NOT_FOUND = unchecked((int)0x8000500D);

        /// <summary>
        /// Property name.
        /// </summary>
        private readonly string propertyName;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyNotInCacheExceptionBuilder"/> class.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        public PropertyNotInCacheExceptionBuilder(string propertyName)
            : base(E_ADS_PROPERTY_NOT_FOUND, null)
        {
            // Null or empty is allowed here; the message then omits the property name.
            this.propertyName = propertyName;
        }
        #endregion

        #region Protected overrides
        /// <summary>
        /// Forms the error message for the exception.
        /// </summary>
        /// <returns>The error message.</returns>
        protected override string GetErrorMessage()
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return AdsiStrings.ErrorPropertyNotFoundInCache;
            }

            return ExceptionHelper.FormatMessage(
                AdsiStrings.ErrorPropertyNotFoundInCacheTemplate,
                FormattedMessageUtils.EnclosePropertyName(propertyName, false));
        }
        #endregion
    }
}
