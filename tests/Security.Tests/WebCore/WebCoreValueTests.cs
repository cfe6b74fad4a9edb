/*
 * Each test builds its object directly, without a host. The tests check that vCard folding
 * round-trips, that advanced parameters read numbers Newtonsoft produced, that filters and proxy
 * addresses compare and hash consistently, that the blob handler picks inline or attachment by
 * detected MIME type, and that a restrictor built with both flags set allows any command id.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.Utils.Mime;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;
using Daldalio.Adaxes.Web.Core.ListView.Filter;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Binary;
using Daldalio.Adaxes.Web.Core.Utils.Binary.Api;
using Newtonsoft.Json;
using Xunit;

namespace Security.Tests.WebCore
{
    /// <summary>
    /// 014's vCard folding, advanced parameters read from JSON, the
    /// forbidden-ids list view filter, the disposition of published blobs, the custom command
    /// restrictor and plain proxy address hashing.
    /// </summary>
    public class WebCoreValueTests
    {
        [Fact]
        public void FoldLine_UnfoldsBackToTheSameLine()
        {
            // NOTE: plus 200 letters cycling a to z gives a 205-character line, long enough to
            // need several folds.
            string line = "NOTE:" + string.Concat(Enumerable.Range(0, 200).Select(i => (char)('a' + i % 26)));

            // Removing each CRLF followed by one space undoes folding, so the result equals the
            // input only if folding inserted nothing else and dropped nothing.
            string unfolded = VCard.FoldLine(line).Replace("\r\n ", string.Empty);

            Assert.Equal(line, unfolded);
        }

        [Fact]
        public void AdvancedParameters_ReadLifetimesDeserializedFromJson()
        {
            // JsonConvert yields boxed Int64 values for 45 and 20, not Int32, so the lifetimes
            // must be read from the types deserialization really produces.
            var parameters = new AdvancedParameters(new[]
            {
                new AdvancedParameter("Security.AuthTicketLifeTime", JsonConvert.DeserializeObject<object[]>("[45]")),
                new AdvancedParameter("Security.SignInSessionLifeTime", JsonConvert.DeserializeObject<object[]>("[20]")),
            });

            Assert.Equal(45, parameters.AuthTicketLifeTime);
            Assert.Equal(20, parameters.SignInSessionLifeTime);
        }

        [Fact]
        public void ForbiddenIdsFilters_WithTheSameIds_HashTheSame()
        {
            // Eight distinct GUIDs differing only in their first field; the reversed copy holds
            // the same ids in another order, so equality and hash must not depend on order.
            var ids = Enumerable.Range(1, 8).Select(i => new Guid(i, 0, 0, new byte[8])).ToArray();
            var filter = new ForbiddenIdsListViewItemFilter(ids);
            var reordered = new ForbiddenIdsListViewItemFilter(ids.Reverse());

            Assert.Equal(filter, reordered);
            Assert.Equal(filter.GetHashCode(), reordered.GetHashCode());
        }

        [Fact]
        public async Task GetBlob_AskedInline_ShowsAnImageInlineButSendsSvgAsAttachment()
        {
            // The fake MIME parser captures detected, so changing it between the two calls
            // switches what the handler sees from PNG to SVG.
            MimeTypeEnum detected = MimeTypeEnum.Png;
            var handler = new BlobRequestsHandler(
                PinnedReportsTests.Fake.Of<IBlobPublisher>((m, _) => new byte[] { 1 }),
                PinnedReportsTests.Fake.Of<IMimeParser>((m, _) => detected),
                PinnedReportsTests.Fake.Of<IDelayer>((m, _) => Task.CompletedTask));

            var png = await handler.Handle(new GetBlobRequest { Id = "b1", FileName = "photo.png", AsInline = true }, CancellationToken.None);
            detected = MimeTypeEnum.Svg;
            var svg = await handler.Handle(new GetBlobRequest { Id = "b2", AsInline = true }, CancellationToken.None);

            // The PNG, asked inline, gets no download name, while the SVG gets its id b2 as its
            // download name.
            Assert.Empty(png.FileDownloadName);
            Assert.Equal("b2", svg.FileDownloadName);
        }

        [Fact]
        public void CustomCommandOperation_AllowedAll_AllowsAnyCommand()
        {
            var operation = new ConfigurationRestrictorCustomCommandOperation(true, true);

            Assert.True(operation.IsAllowedFor(Guid.NewGuid()));
        }

        [Fact]
        public void PlainProxyAddresses_EqualButOfOtherType_HashTheSame()
        {
            var smtp = new ExchangePlainProxyAddress { Address = "a@example.com", AddressType = ExchangeEmailAddressType.Smtp };
            var x400 = new ExchangePlainProxyAddress { Address = "a@example.com", AddressType = ExchangeEmailAddressType.X400 };

            Assert.Equal(smtp, x400);
            Assert.Equal(smtp.GetHashCode(), x400.GetHashCode());
        }
    }
}
