/*
 * Runs values that a client or user supplies through the same readers the web code uses and checks
 * that each comes back without an error and without gaining a value. One test resolves a time zone
 * id the server does not know, one saves and loads settings with XmlSerializer, and one
 * round-trips static address options through Json.NET with IPAddressConverter. Each test builds
 * its own input and asserts only on the value it reads back, so the tests share no state.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Web.Common.Directory.UserAdvancedParameters;
using Daldalio.Adaxes.Web.Common.UISettings;
using Daldalio.Adaxes.Web.Common.Utils.Localization;
using Newtonsoft.Json;
using Xunit;
using Core = Daldalio.Adaxes.Web.Core.Localization;

namespace Security.Tests.WebCommon
{
    /// <summary>
    /// Values that a user or client sends are read back without failing and without
    /// turning an unset value into a set one.
    /// </summary>
    public class UserSettingsReadBackTests
    {
        [Fact]
        public void UnknownClientZoneIdFallsBackToTheClientOffset()
        {
            // The asserts below hold only if the provider builds the zone from the 330-minute
            // offset once the id itself is not found.
            var clientInfo = new ClientTimeZoneInfo("Zone Not Installed Here", 330, null, 2026);

            TimeZoneInfo zone = new TimeZoneInfoProvider().GetTimeZoneInfo(clientInfo);
            // 014's provider, the one the web app registers, takes the same fallback.
            TimeZoneInfo coreZone = new Core.TimeZoneInfoProvider().GetTimeZoneInfo(
                new Core.ClientTimeZoneInfo("Zone Not Installed Here", 330, null, 2026));

            Assert.Equal(TimeSpan.FromMinutes(330), zone.BaseUtcOffset);
            Assert.Equal(TimeSpan.FromMinutes(330), coreZone.BaseUtcOffset);
        }

        [Fact]
        public void UnsetExpandModeStaysUnsetAfterSaveAndLoad()
        {
            var serializer = new XmlSerializer(typeof(AuthenticatedWebInterfaceSettings));
            var writer = new StringWriter();
            // The expand mode is passed as null, so if saving or loading filled in a default, the
            // null check below would fail.
            serializer.Serialize(writer, new AuthenticatedWebInterfaceSettings("en-US", AppState.Default, null));

            var loaded = (AuthenticatedWebInterfaceSettings)serializer.Deserialize(new StringReader(writer.ToString()));

            Assert.Null(loaded.ExpandMode);
        }

        [Fact]
        public void UnsetStaticAddressReadsBack()
        {
            // The same converter is given to both calls, so a null address goes out and comes back
            // through it.
            string json = JsonConvert.SerializeObject(new StaticIpAddressOptions(false, null), new IPAddressConverter());

            var options = JsonConvert.DeserializeObject<StaticIpAddressOptions>(json, new IPAddressConverter());

            Assert.Null(options.StaticIPAddress);
        }
    }
}
