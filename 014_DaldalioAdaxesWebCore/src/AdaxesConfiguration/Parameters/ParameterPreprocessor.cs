/*
 * Replaces encrypted secret parameter values with their decrypted text before use and leaves every
 * other parameter as it is. Decryption goes through the injected crypto manager's
 * TryDecryptFromJson.
 */
using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Parameters
{
    [ServiceRegistration(typeof(IParameterPreprocessor))]
    public class ParameterPreprocessor : IParameterPreprocessor
    {
        private readonly ICryptoManager cryptoManager;

        public ParameterPreprocessor(
            ICryptoManager cryptoManager)
        {
            this.cryptoManager = cryptoManager;
        }

        public ParameterValueDtoBase[] Preprocess(ParameterValueDtoBase[] values)
        {
            if (values == null)
            {
                return null;
            }

            // ConvertAll returns a new array of the same length, and items that are not changed
            // are the same instances as in the input.
            return Array.ConvertAll(
                values, x =>
                {
                    // The empty check must come before the decrypt call, because
                    // TryDecryptFromJson throws on a null or empty string.
                    if (x.Type == global::Daldalio.Adaxes.Models.Parameters.ParameterType.Secret &&
                        x is ParameterValueDto<string> valueDto &&
                        !string.IsNullOrEmpty(valueDto.Value) &&
                        cryptoManager.TryDecryptFromJson(valueDto.Value, out string decryptedValue))
                    {
                        // The decrypted value is wrapped in a new object DTO that keeps the Secret
                        // type and the name; a value that is not encrypted JSON stays as the
                        // original DTO.
                        return new ParameterValueObjectDto(
                            global::Daldalio.Adaxes.Models.Parameters.ParameterType.Secret, x.Name, decryptedValue);
                    }

                    return x;
                });
        }
    }
}
