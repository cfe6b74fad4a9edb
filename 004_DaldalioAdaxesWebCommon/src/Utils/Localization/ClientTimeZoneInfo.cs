/*
 * Plain holder for a client's time zone as sent to the server: an id, a base offset,
 * daylight-saving data and the year that data applies to. The constructor accepts every value as
 * given, including a null id or null daylight data.
 */
namespace Daldalio.Adaxes.Web.Common.Utils.Localization
{
    public class ClientTimeZoneInfo
    {
        private string id;

        private int baseOffset;

        private ClientTimeZoneDaylightInfo daylightInfo;

        private int daylightInfoYear;

        public ClientTimeZoneInfo(
            string id, int baseOffset, ClientTimeZoneDaylightInfo daylightInfo, int daylightInfoYear)
        {
            this.id = id;
            this.baseOffset = baseOffset;
            this.daylightInfo = daylightInfo;
            this.daylightInfoYear = daylightInfoYear;
        }

        public string Id
        {
            get { return id; }
        }

        public int BaseOffset
        {
            get { return baseOffset; }
        }

        public ClientTimeZoneDaylightInfo DaylightInfo
        {
            get { return daylightInfo; }
        }

        public int DaylightInfoYear
        {
            get { return daylightInfoYear; }
        }
    }
}
