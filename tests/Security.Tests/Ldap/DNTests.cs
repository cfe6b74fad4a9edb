using Daldalio.Adaxes.Ldap;
using Xunit;

namespace Security.Tests.Ldap
{
    /// <summary>
    /// Issue 6: the client core reads distinguished names (escaped values, parent, leaf, containment).
    /// </summary>
    public class DNTests
    {
        [Fact]
        public void Parse_EscapedComma_KeepsOneRdnAndFindsItsContainer()
        {
            var dn = new DN(@"CN=Smith\, John,OU=Sales,DC=example,DC=com");

            Assert.Equal(4, dn.Rdns.Count);
            Assert.Equal("Smith, John", dn.Leaf.Value);
            Assert.True(dn.Parent.Equals(new DN("ou=sales,dc=example,dc=com")));
            Assert.True(dn.IsDescendantOf(new DN("DC=example,DC=com")));
            Assert.False(dn.IsDescendantOf(new DN("OU=Sales,DC=other,DC=com")));
        }
    }
}
