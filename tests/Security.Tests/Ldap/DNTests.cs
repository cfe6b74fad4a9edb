/*
 * Checks distinguished-name parsing and attribute-value conversion. DNTests builds DN and Rdn
 * values from strings and checks escaping, the parent, the leaf and containment.
 * AttributeValueTests checks what the property converter, the UserParameters syntax and the ADs
 * type helper produce from typed-in values.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Xunit;

namespace Security.Tests.Ldap
{
    /// <summary>
    /// The client core reads distinguished names (escaped values, parent, leaf, containment).
    /// </summary>
    public class DNTests
    {
        [Fact]
        public void Parse_EscapedComma_KeepsOneRdnAndFindsItsContainer()
        {
            var dn = new DN(@"CN=Smith\, John,OU=Sales,DC=example,DC=com");

            // The escaped comma stays inside the first value, so four RDNs remain and the leaf
            // comes back without the backslash.
            Assert.Equal(4, dn.Rdns.Count);
            Assert.Equal("Smith, John", dn.Leaf.Value);
            // Equals accepts the lower-case spelling, so DN equality here ignores letter case.
            Assert.True(dn.Parent.Equals(new DN("ou=sales,dc=example,dc=com")));
            Assert.True(dn.IsDescendantOf(new DN("DC=example,DC=com")));
            // The same OU under a different domain is not an ancestor; every RDN of the ancestor
            // has to match.
            Assert.False(dn.IsDescendantOf(new DN("OU=Sales,DC=other,DC=com")));
        }

        [Fact]
        public void Parse_OidTypeWithOneDigitFirstComponent_IsAccepted()
        {
            var dn = new DN("OID.2.5.4.3=John,DC=example,DC=com");

            Assert.Equal(3, dn.Rdns.Count);
            // The OID. prefix is dropped from the type, leaving only the dotted number.
            Assert.Equal("2.5.4.3", dn.Leaf.Type);
            Assert.Equal("John", dn.Leaf.Value);
        }

        [Fact]
        public void EscapeAttributeValue_ControlCharacterBeforeComma_EscapesTheComma()
        {
            string escaped = Rdn.EscapeAttributeValue("a\n,b");

            Assert.EndsWith("\\,b", escaped);
            // Parsing the escaped value inside a DN must give back the original text, newline
            // included.
            Assert.Equal("a\n,b", new DN("CN=" + escaped + ",DC=example,DC=com").Leaf.Value);
        }
    }

    /// <summary>
    /// The client core turns typed-in attribute values into what it writes.
    /// </summary>
    public class AttributeValueTests
    {
        [Fact]
        public void UserParameters_LastPairWithoutSemicolonIsKept_PlainTextIsStoredVerbatim()
        {
            var converter = PropertyValueConverter.GetConverter("userParameters", NtdsSyntax.DirectoryString);

            var encoded = converter.ConvertFromOtherAdsType("HomeDrive=H:");
            // The last pair had no trailing semicolon; the string read back carries that pair with
            // a semicolon.
            Assert.Contains("HomeDrive=H:;", converter.ConvertToString(encoded));

            // A value with no name=value pair is returned unchanged by FromAny.
            Assert.Equal("H:", Syntax.GetSyntax(SyntaxType.UserParameters).FromAny("H:", LocalizationContext.Current));
        }

        [Fact]
        public void AdsType_ShortValue_IsSerialized()
        {
            short value = 5;

            Assert.Equal("5", AdsType.GetAdsType(value).Serialize(value));
        }
    }
}
