using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.SpmlWebService.Common;
using Daldalio.Spml2Library.Profiles.Dsml;
using Xunit;

namespace Security.Tests.SpmlWebService
{
    /// <summary>
    /// The SPML web service reads DSML values typed xsd:long (accountExpires, pwdLastSet, ...)
    /// into directory large integers and writes them back as text.
    /// </summary>
    [Collection(SpmlWebService.SpmlWebServiceStartTests.SharedRegistrations)]
    public class AdsiTypesValueConverterTests
    {
        [Fact]
        public void LongValue_BecomesLargeInteger_AndWritesBackAsSameText()
        {
            DsmlValueConverter.RegisterConverter(new AdsiTypesValueConverter());
            try
            {
                object value = DsmlValueConverter.ConvertValueToObject("133485408000000000", "xsd:long");

                var largeInteger = Assert.IsType<AdsLargeInteger>(value);
                Assert.Equal(133485408000000000L, AdsLargeInteger.ToInt64(largeInteger));
                Assert.Equal("133485408000000000", DsmlValueConverter.ConvertValueToString(largeInteger, "xsd:long"));
            }
            finally
            {
                DsmlValueConverter.UnregisterConverters(typeof(AdsiTypesValueConverter));
            }
        }
    }
}
