/*
 * Immutable carrier for a time zone id, a base offset, optional daylight information and the year
 * that information belongs to. The constructor does no validation, so any field may be null or
 * zero.
 */
namespace Daldalio.Adaxes.Web.Core.Localization
{
    public class ClientTimeZoneInfo
    {
        private readonly string id;
        private readonly int baseOffset;
        /// <summary>
        /// Not checked for null; a caller may build a zone that has no daylight rules.
        /// </summary>
        private readonly ClientTimeZoneDaylightInfo daylightInfo;
        private readonly int daylightInfoYear;

        public ClientTimeZoneInfo(string id, int baseOffset, ClientTimeZoneDaylightInfo daylightInfo, int daylightInfoYear)
        {
            this.id = id;
            this.baseOffset = baseOffset;
            this.daylightInfo = daylightInfo;
            this.daylightInfoYear = daylightInfoYear;
        }

        public string Id
        {
            get { return this.id; }
        }

        public int BaseOffset
        {
            get { return this.baseOffset; }
        }

        public ClientTimeZoneDaylightInfo DaylightInfo
        {
            get { return this.daylightInfo; }
        }

        public int DaylightInfoYear
        {
            get { return this.daylightInfoYear; }
        }
    }
}
