/*
 * Adds page size and sort options to the log request filter for searches. The time arguments go
 * through the base setters.
 */
namespace Daldalio.Adaxes.Logging {

    using System;
    using Daldalio.Adaxes.Interop.Adsi.Logging;

    public class SearchParams : LogRequestParams {

        public SearchParams() { }

        public SearchParams(Guid targetObjectGuid, Guid initiatorGuid,
            DateTime fromTime, DateTime tillTime, String commandSender)
            : base(targetObjectGuid, initiatorGuid, fromTime, tillTime, commandSender) {
        }

        public int PageSize {
            get { return pageSize; }
            set { pageSize = value; }
        }

        public IAdmSortOptions Sort {
            // Creates default AdmSortOptions on first read, so callers can adjust sorting without
            // assigning one first.
            get {
                if (sort == null)
                    sort = new AdmSortOptions();
                return sort;
            }
            set { sort = value; }
        }

        private int pageSize;
        private IAdmSortOptions sort;
    }
}
