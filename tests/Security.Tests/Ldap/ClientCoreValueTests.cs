using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Utils;
using Xunit;

namespace Security.Tests.Ldap
{
    /// <summary>
    /// Issue 42: values the client core encodes and compares (userParameters, object references).
    /// </summary>
    public class ClientCoreValueTests
    {
        [Fact]
        public void UserParameters_NewValueFromSettings_ReadsBackAsEncodedValue()
        {
            Syntax syntax = Syntax.GetSyntax(SyntaxType.UserParameters);

            var encoded = (string)syntax.FromAny("InitialProgram=notepad.exe;", LocalizationContext.Current);

            Assert.Contains("InitialProgram=notepad.exe;", syntax.ToString(encoded, LocalizationContext.Current));
        }
    }
}
