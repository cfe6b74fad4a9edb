/*
 * Base for the Exchange parameter DTOs here: it holds a string array of warnings that each derived
 * constructor passes through. The array is stored by reference, and null is allowed.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public class ExchangeBaseParameter
    {
        #region private fields

        private string[] warnings;

        #endregion private fields

        public ExchangeBaseParameter(string[] warnings)
        {
            this.warnings = warnings;
        }

        #region public properties

        public string[] Warnings
        {
            get => warnings;
            set { warnings = value; }
        }

        #endregion public properties
    }
}
