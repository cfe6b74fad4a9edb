namespace Daldalio.Adaxes.Adsi
{
    using System;
    using Daldalio.Adaxes.Adsi.Resources;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Adsi.Utils;

    /// <summary>
    /// Builds ADSI exception copied from COM+ exceptions which means that 
    /// the parameter does not have the expected type.
    /// </summary>
    public class ParameterTypeExceptionBuilder : ComExceptionBuilder
    {
        #region Fields
        /// <summary>
        /// Every exception from this builder carries this HRESULT; only the message text depends on
        /// the types.
        /// </summary>
        private const int E_ADS_BAD_PARAMETER = unchecked((int)0x80005008);

        private readonly Type firstPossibleType;
        private readonly Type secondPossibleType;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterTypeExceptionBuilder"/> class.
        /// </summary>
        /// <param name="requiredType">The required type.</param>
        public ParameterTypeExceptionBuilder(Type requiredType) : base(E_ADS_BAD_PARAMETER, null)
        {
            if (requiredType == null)
            {
                throw new ArgumentNullException("requiredType");
            }

            this.firstPossibleType = requiredType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterTypeExceptionBuilder"/> class.
        /// </summary>
        /// <param name="firstPossibleType">The first possible type.</param>
        /// <param name="secondPossibleType">The second possible type.</param>
        public ParameterTypeExceptionBuilder(Type firstPossibleType, Type secondPossibleType) : base(E_ADS_BAD_PARAMETER, null)
        {
            if (firstPossibleType == null)
            {
                throw new ArgumentNullException("firstPossibleType");
            }

            if (secondPossibleType == null)
            {
                throw new ArgumentNullException("secondPossibleType");
            }

            this.firstPossibleType = firstPossibleType;
            this.secondPossibleType = secondPossibleType;
        }
        #endregion

        #region Protected overrides
        /// <summary>
        /// Forms the error message for the exception.
        /// </summary>
        /// <returns>The error message.</returns>
        protected override string GetErrorMessage()
        {
            // A null second type means the one-type constructor was used.
            if (this.secondPossibleType == null)
            {
                return ExceptionHelper.FormatMessage(
                    AdsiStrings.ErrorParameterMustBeTypeTemplate,
                    this.firstPossibleType.FullName);
            }

            return ExceptionHelper.FormatMessage(
                AdsiStrings.ErrorParameterMustBeTwoTypesTemplate,
                this.firstPossibleType.FullName,
                this.secondPossibleType.FullName);
        }
        #endregion
    }
}
