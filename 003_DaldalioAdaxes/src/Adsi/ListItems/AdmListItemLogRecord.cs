/*
 * A list item that wraps a log record given at construction, exposes it read-only and reports
 * ADM_LISTITEMTYPE_LOGRECORD. AdmListItemBase.Clone passes the record on when copying.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Logging;

namespace Daldalio.Adaxes.Adsi.ListItems
{
    [Guid("0E7ACC82-76B3-4721-80F1-8918BF9EA30E"), ComVisible(true)]
    [Serializable]
    public class AdmListItemLogRecord : AdmListItemBase, IAdmListItemLogRecord
    {
        public AdmListItemLogRecord(IAdmLogRecord logRecord)
        {
            this.logRecord = logRecord;
        }

        public IAdmLogRecord LogRecord
        {
            get { return logRecord; }
        }

        public override ADM_LISTITEMTYPE_ENUM Type
        {
            get
            {
                return ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_LOGRECORD;
            }
        }

        private IAdmLogRecord logRecord;
    }
}
