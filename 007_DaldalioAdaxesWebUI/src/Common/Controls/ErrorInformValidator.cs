namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// Used to get user know about error that been occurred during operation, 
    /// that forced by submit scenario.
    /// </summary>
    public class ErrorInformValidator : BaseValidator
    {
        /// <summary>
        /// Never fails on the server; whether an error is shown is decided on the client.
        /// </summary>
        protected override bool EvaluateIsValid()
        {
            return true;
        }

        protected override string ClientScriptValidationFunction
        {
            get { return "Daldalio.Adaxes.ErrorInformValidator._validate"; }
        }
    }
}
