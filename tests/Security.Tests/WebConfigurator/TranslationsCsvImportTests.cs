/*
 * Feeds the configurator's CSV import a UTF-8 file that starts with a byte order mark, and checks
 * that the first row is still treated as the header.
 */
using System.Text;
using Daldalio.Adaxes.Web.Configurator.Utils.Translations;
using Xunit;

namespace Security.Tests.WebConfigurator
{
    /// <summary>
    /// The translations CSV import of the web configurator.
    /// </summary>
    public class TranslationsCsvImportTests
    {
        [Fact]
        public void Import_Utf8FileWithByteOrderMark_ReadsHeaderAsHeader()
        {
            byte[] csv = Encoding.UTF8.GetPreamble();
            csv = [.. csv, .. Encoding.UTF8.GetBytes("Key,Translation\r\nCommon.Yes,Ja\r\n")];

            // The mark comes right before "Key", and Assert.Single passes only if that row is
            // taken as the header and just the one data row is returned.
            var item = Assert.Single(CsvDocument.Import(csv));

            Assert.Equal("Common.Yes", item.Key);
            Assert.Equal("Ja", item.Value);
        }
    }
}
