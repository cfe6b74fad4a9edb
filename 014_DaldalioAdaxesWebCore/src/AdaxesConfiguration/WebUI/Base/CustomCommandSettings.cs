/*
 * Holds the parameter settings of a custom command.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base
{
    public class CustomCommandSettings
    {
        private CustomCommandParameterSetting[] parameters;

        public CustomCommandSettings(CustomCommandParameterSetting[] parameters)
        {
            // A null argument becomes an empty array, so Parameters is never null.
            this.parameters = parameters ?? new CustomCommandParameterSetting[0];
        }

        public CustomCommandParameterSetting[] Parameters
        {
            // Returns the stored array itself, so its elements can be replaced through it.
            get { return this.parameters; }
        }
    }
}
