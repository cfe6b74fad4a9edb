/*
 * Wraps an array of parameter settings that is never null.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Base
{
    public class CustomCommandSettings
    {
        CustomCommandParameterSetting[] parameters;

        public CustomCommandSettings(CustomCommandParameterSetting[] parameters)
        {
            // A null argument becomes an empty array; a given array is kept by reference, not
            // copied.
            this.parameters = parameters != null ? parameters : new CustomCommandParameterSetting[0];
        }

        public CustomCommandParameterSetting[] Parameters
        {
            get { return this.parameters; }
        }
               
    }
}
