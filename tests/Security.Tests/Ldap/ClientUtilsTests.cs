/*
 * Checks three client-core utilities. An LDIF modify record holding a replace and a delete is
 * written to a memory stream and read back, so its values, operations and names must survive the
 * round trip. The RFC 2254 hex-escape parser must reject a non-hex digit and accept a valid pair.
 * The CSV analyzer must tell quoted prose apart from rows of quoted fields.
 */
using System.DirectoryServices.Protocols;
using System.IO;
using System.Text;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Ldif;
using Daldalio.Adaxes.Utils.Mime;
using Xunit;

namespace Security.Tests.Ldap
{
    /// <summary>
    /// The client core's LDIF writer, LDAP filter hex parsing and CSV detection.
    /// </summary>
    public class ClientUtilsTests
    {
        [Fact]
        public void LdifWriter_ModifyRecord_ReadsBackEachModification()
        {
            var replace = new DirectoryAttributeModification { Name = "description", Operation = DirectoryAttributeOperation.Replace };
            replace.Add("Sales");
            var delete = new DirectoryAttributeModification { Name = "telephoneNumber", Operation = DirectoryAttributeOperation.Delete };
            var content = new LdifModifyContent();
            content.Modifications.Add(replace);
            content.Modifications.Add(delete);

            var stream = new MemoryStream();
            using (var writer = new LdifWriter(stream))
            {
                writer.WriteRecord(new LdifRecord("CN=John,DC=example,DC=com", content));
            }
            // The writer's using block has ended, so its output is in the stream; rewinding to 0
            // lets the reader start at the first record instead of at the end.
            stream.Position = 0;
            LdifRecord record;
            using (var reader = new LdifReader(stream))
            {
                record = reader.ReadRecord();
            }

            var modifications = ((LdifModifyContent)record.Content).Modifications;
            Assert.Equal(2, modifications.Count);
            Assert.Equal(new object[] { "Sales" }, modifications[0].GetValues(typeof(string)));
            Assert.Equal(DirectoryAttributeOperation.Delete, modifications[1].Operation);
            Assert.Equal("telephoneNumber", modifications[1].Name);
            // A delete that names no values removes the whole attribute, so the read-back
            // modification must carry no values at all.
            Assert.Empty(modifications[1]);
        }

        [Fact]
        public void TryParseRfc2254HexString_NonHexDigits_ReturnsFalse()
        {
            // In \4G the second character is not a hex digit, so parsing fails; \4a with a
            // lower-case digit yields the single byte 0x4A.
            Assert.False(Transform.TryParseRfc2254HexString(@"\4G", out _));
            Assert.True(Transform.TryParseRfc2254HexString(@"\4a", out var bytes));
            Assert.Equal(new byte[] { 0x4A }, bytes);
        }

        [Fact]
        public void CsvFileAnalyzer_ProseWithQuotedWord_IsNotCsv()
        {
            // The first text has quotes and a newline but no quoted fields separated by
            // delimiters, so Detect returns null; the second has two rows of two quoted fields
            // each.
            Assert.Null(new CsvFileAnalyzer().Detect(Encoding.UTF8.GetBytes("He said \"hello\" to me.\nThen he left.")));
            Assert.NotNull(new CsvFileAnalyzer().Detect(Encoding.UTF8.GetBytes("\"a\",\"b\"\n\"1\",\"2\"")));
        }
    }
}
