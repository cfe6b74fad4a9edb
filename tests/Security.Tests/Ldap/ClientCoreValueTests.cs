/*
 * Four separate facts check client-core values with no directory: a userParameters value turned
 * into its stored form and shown again, object references compared by DN regardless of case, the
 * Exchange mobile-device settings check, and a JSON read that must pick the right parameters
 * subtype. Each test builds its own input and none shares state with another.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using Daldalio.Adaxes.Utils;
using Newtonsoft.Json;
using Xunit;

namespace Security.Tests.Ldap
{
    /// <summary>
    /// Values the client core encodes and compares (userParameters, object references).
    /// </summary>
    public class ClientCoreValueTests
    {
        [Fact]
        public void UserParameters_NewValueFromSettings_ReadsBackAsEncodedValue()
        {
            Syntax syntax = Syntax.GetSyntax(SyntaxType.UserParameters);

            // FromAny turns the plain "name=value;" text into the syntax's stored string, and
            // ToString renders it back, so the assertion only asks that the original text appear
            // in what ToString renders.
            var encoded = (string)syntax.FromAny("InitialProgram=notepad.exe;", LocalizationContext.Current);

            Assert.Contains("InitialProgram=notepad.exe;", syntax.ToString(encoded, LocalizationContext.Current));
        }

        [Fact]
        public void DNComparer_DNsDifferingInCase_AreOneKey()
        {
            // Both DNs name one object with different letter case, so under DNComparer the second
            // element counts as a duplicate and the set keeps only one.
            var references = new HashSet<AdmObjectReference>(AdmObjectReferenceEqualityComparer.DNComparer)
            {
                new AdmObjectReference("dn:CN=John Smith,OU=Sales,DC=example,DC=com"),
                new AdmObjectReference("dn:cn=john smith,ou=sales,dc=example,dc=com"),
            };

            Assert.Single(references);
        }

        [Fact]
        public void ExchangeMobileDevicesSettingsDto_OnlyWipeEnabled_CountsAsEnabled()
        {
            var settings = new ExchangeMobileDevicesSettingsDto { WipeOperationEnabled = true };

            Assert.True(settings.IsAtLeastOneSettingsEnabled());
        }

        [Fact]
        public void DirectoryPropertyParametersDtoJsonConverter_DateTimeParams_ReadBackAsDateTime()
        {
            string json = JsonConvert.SerializeObject(new DirectoryPropertiesSectionItemDateTimeParamsDto { AllowChangeTime = true });

            // The JSON is read as the base params type, so the converter alone must choose the
            // DateTime subtype; the IsType check fails on any other type.
            var read = JsonConvert.DeserializeObject<DirectoryPropertiesSectionItemParamsDto>(json, new DirectoryPropertyParametersDtoJsonConverter());

            Assert.True(Assert.IsType<DirectoryPropertiesSectionItemDateTimeParamsDto>(read).AllowChangeTime);
        }
    }
}
