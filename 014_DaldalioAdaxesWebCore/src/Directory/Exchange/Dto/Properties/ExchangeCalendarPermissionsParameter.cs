/*
 * Wraps an array of ExchangeCalendarPermission entries with the shared warnings array. The array
 * reference is kept as given, so null or empty arrays pass through, and later edits to the
 * caller's array show up here too.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public class ExchangeCalendarPermissionsParameter : ExchangeBaseParameter
    {
        #region private fields

        private ExchangeCalendarPermission[] calendarPermissions;

        #endregion private fields

        public ExchangeCalendarPermissionsParameter(ExchangeCalendarPermission[] calendarPermissions, string[] warnings)
            : base(warnings)
        {
            this.calendarPermissions = calendarPermissions;
        }

        #region public properties

        public ExchangeCalendarPermission[] CalendarPermissions
        {
            get => calendarPermissions;
            set { calendarPermissions = value; }
        }

        #endregion public properties
    }
}
