/*
 * Pairs a trustee, given as a directory object reference, with a calendar access right from the
 * interop enum, forming one entry of a calendar permission list. The constructor sets both values,
 * and the properties can replace them afterwards.
 */
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public class ExchangeCalendarPermission
    {
        #region private fields

        private DirectoryObjectReferenceDto trustee;
        /// <summary>
        /// The enum value is stored as is; nothing checks that it is a defined member.
        /// </summary>
        private ADM_EXCHANGE_CALENDAR_RIGHT_ENUM accessRight;

        #endregion private fields

        public ExchangeCalendarPermission(DirectoryObjectReferenceDto trustee, ADM_EXCHANGE_CALENDAR_RIGHT_ENUM accessRight)
        {
            this.trustee = trustee;
            this.accessRight = accessRight;
        }

        #region public properties

        public DirectoryObjectReferenceDto Trustee
        {
            get => trustee;
            set { trustee = value; }
        }

        public ADM_EXCHANGE_CALENDAR_RIGHT_ENUM AccessRight
        {
            get => accessRight;
            set { accessRight = value; }
        }

        #endregion public properties
    }
}
