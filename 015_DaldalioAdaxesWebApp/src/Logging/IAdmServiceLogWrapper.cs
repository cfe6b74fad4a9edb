/*
 * Service-log wrapper that returns one log record, looked up by its GUID.
 */
using Daldalio.Adaxes.Web.Common.Directory;
using System;
using System.Threading.Tasks;



namespace Daldalio.Adaxes.Web.App.Logging
{
    public interface IAdmServiceLogWrapper : IAdmTopWrapper
    {
        Task<LogRecordModel> GetLogRecord(Guid id);
    }
}
